/*
 * Picks the prize for a bonus round from weighted single-coin, coin-bundle and general prize odds.
 * It chooses each weight from an array indexed by how many bonus intervals the current round has
 * passed. The resulting category maps to entries of the configured item list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WhackamolePrizeManager : MonoBehaviour {
    public PrizeItemData prizeItemData;
    public RoundManager roundManager;

    /// <summary>
    /// These three arrays hold relative weights per bonus-round step; the index is clamped against
    /// prizeChance, so the other two need at least as many entries.
    /// </summary>
    public float[] prizeChance;                                    // Chance of getting a prize
    public float[] coinBundleChance;
    public float[] singleCoinChance;
    
    List<PrizeItem> prizeList;
    
    void Start()
    {
        prizeList = prizeItemData.itemList;
    }

    public PrizeItem SelectPrize()
    {
        // Get chance
        int index = Mathf.RoundToInt((float)(roundManager.Round / roundManager.bonusRoundInterval)) - 1;
        index = Mathf.Clamp(index, 0, prizeChance.Length-1);
        
        float singleCoinThreshold = singleCoinChance[index];
        float coinBundleThreshold = coinBundleChance[index];
        float prizeThreshold = prizeChance[index];
        
        // The weights need not sum to 100, because the roll is scaled by their total.
        float totalChance = singleCoinThreshold + coinBundleThreshold + prizeThreshold;
        float value = UnityEngine.Random.value * totalChance;
        
        // Example: weights 50, 30 and 20 make a total of 100; a roll of 65 exceeds 50, drops to 15
        // and falls within 30, so a coin bundle is returned.
        if (value <= singleCoinThreshold) {
            return GetSingleCoinPrize();
        }
        
        value -= singleCoinThreshold;
        if (value <= coinBundleThreshold){
            return GetCoinStackPrize();
        }
        
        return GetPrize();
        
    }
    
    // Get single coins
    private PrizeItem GetSingleCoinPrize()
    {
        // List.Find returns null when no item has this key.
        return prizeList.Find(x => x.key == "Coin");
    }
    
    // Get coin stacks
    private PrizeItem GetCoinStackPrize()
    {
        return prizeList.Find(x => x.key == "CoinStack");
    }
    
    // Get prize
    private PrizeItem GetPrize()
    {
        // Any item in the list can come back here, including the coin entries.
        return prizeList[UnityEngine.Random.Range(0, prizeList.Count)];
    }
}
