/*
 * SelectPrize draws a prize, then adds its coins or records its key as collected. It shows the
 * prize for showTime and ends the round at once, without waiting for the display. StopPrize
 * cancels a running display and hides the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Awards the prize a bonus round's hit selects, shows it for a while and ends the round
public class PrizeHandler : MonoBehaviour
{
	public WhackamolePrizeManager prizeManager;
	public RoundManager roundManager;
	public WhackamoleManager manager;
	public Text prizeText;
	public float showTime = 1.5f;

	public void SelectPrize()
	{
		PrizeItem prize = prizeManager.SelectPrize();
		if (prize.coins > 0)
		{
			Grid.coinManager.AddCoin(prize.coins);
			manager.EarnCoin(prize.coins);
		}
		else
		{
			Grid.prizeManager.CollectPrize(prize.key, "alien_whack");
			manager.CollectPrize();
		}

		// Cancels an earlier display so that its timer can't hide this one early.
		StopPrize();
		StartCoroutine(ShowPrize(prize));
		roundManager.EndRound();
	}

	public void StopPrize()
	{
		StopAllCoroutines();
		if (prizeText != null)
		{
			prizeText.gameObject.SetActive(false);
		}
	}

	IEnumerator ShowPrize(PrizeItem prize)
	{
		if (prizeText != null)
		{
			// A prize worth 50 coins shows as "+50"; any other prize shows its key.
			prizeText.text = prize.coins > 0 ? "+" + prize.coins : prize.key;
			prizeText.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(showTime);
		StopPrize();
	}
}
