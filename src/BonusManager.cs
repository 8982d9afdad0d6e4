/*
 * Runs a level's bonus round. ActivateBonusRound turns it on; each Update then checks whether it
 * has begun and the balls are gone, and if so it ends and sets HasFinished. Each ball scored
 * during the round calls AwardPrize, which picks coins or a prize with the level's weights.
 */
using UnityEngine;

// A level's bonus round: each ball scored wins a coin, a coin bundle or a prize; it ends when its balls are spent
public class BonusManager : MonoBehaviour
{
	public HoopGameManager gameManager;
	public BallManager ballManager;
	public int coinBundle = 10;
	public string[] prizes;

	public bool IsActivated { get; private set; }
	public bool HasFinished { get; set; }
	public bool IsStarted { get; set; }

	public void ActivateBonusRound()
	{
		IsActivated = true;
		IsStarted = false;
	}

	public void CheckBonus()
	{
		// The round ends only after IsStarted has been set and every ball is gone, so activation
		// by itself never ends it.
		if (IsStarted && ballManager.IsEmpty)
		{
			IsActivated = false;
			IsStarted = false;
			HasFinished = true;
		}
	}

	void Update()
	{
		if (IsActivated)
			CheckBonus();
	}

	public void AwardPrize()
	{
		LevelData data = gameManager.GetCurrentLevelData;
		// The weights need not sum to one. For example, chances 0.5, 0.3 and 0.2: a roll of 0.6 is
		// at least 0.5 but below 0.8, so it wins a coin bundle.
		float roll = Random.value * (data.singleCoinChance + data.coinBundleChance + data.prizeChance);

		if (roll < data.singleCoinChance)
		{
			EarnCoins(1);
		}
		else if (roll < data.singleCoinChance + data.coinBundleChance)
		{
			EarnCoins(coinBundle);
		}
		else
		{
			// One prize key is picked uniformly from prizes. An empty array would throw here.
			Grid.prizeManager.CollectPrize(prizes[Random.Range(0, prizes.Length)], "hoop_hero");
			gameManager.CollectPrize();
		}
	}

	void EarnCoins(int amount)
	{
		Grid.coinManager.AddCoin(amount);
		gameManager.EarnCoin(amount);
	}
}
