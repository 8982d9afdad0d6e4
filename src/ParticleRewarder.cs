/*
 * SetStartingCoins shows the balance before the reward. TriggerReward waits animTime, and
 * CompleteAnim then shows the new total, but only for a reward whose key contains "coins".
 * didCompleteAnim fires in every case.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Flies a reward from its spawn point to the coin counter, counting the coins up, then tells didCompleteAnim
public class ParticleRewarder : MonoBehaviour
{
    public Transform spawnPoint;
    public Text coinText;
    public float animTime = 1f;
    public UnityEvent didCompleteAnim = new UnityEvent();

    private GameRewardDataPair _reward;
    private int _startingCoins;

    public void SetReward(GameRewardDataPair reward)
    {
        _reward = reward;
    }

    public void SetStartingCoins(int coins)
    {
        _startingCoins = coins;
        if (coinText != null)
        {
            coinText.text = coins.ToString("N0");
        }
    }

    public void TriggerReward()
    {
        // Invoke finds the method by its name string, so renaming CompleteAnim stops it from being
        // called.
        Invoke("CompleteAnim", animTime);
    }

    void CompleteAnim()
    {
        if (coinText != null && _reward != null && _reward.gameReward.key.Contains("coins"))
        {
            // With 1200 starting coins and 300 awarded, this shows "1,500" (N0 adds group
            // separators).
            coinText.text = (_startingCoins + _reward.amount).ToString("N0");
        }
        didCompleteAnim.Invoke();
    }
}
