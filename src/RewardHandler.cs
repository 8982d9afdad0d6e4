/*
 * Steps one reward modal through each entry of a reward table, showing one entry at a time.
 * SetRewards captures the table's keys and resets the index, multiplier and ad flag. SetModal
 * hooks the modal so that confirming advances the index and closing shows the next entry. When the
 * keys run out, OnFinishRewards fires with the reward data. SetRewards and SetModal must both run
 * before ShowRewards, which reads the key array and the modal.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RewardHandler : MonoBehaviour 
{
    private RewardModal _rewardModal;
    private RewardData _rewardData;
    private int _rewardsIndex;
    private string[] keys;
    private int _rewardMultiplier;
    private bool _hasWatchedAd;
    private Action<RewardData> _onFinishRewards;
    private bool _willAwardRewards;
    private int _startingCoins;

    public event Action<RewardData> OnFinishRewards
    {
        add 
        { 
            _onFinishRewards -= value;
            _onFinishRewards += value; 
        }
        remove { _onFinishRewards -= value; }
    }

    public void SetRewards(RewardData rewardData, bool willAwardRewards = true)
    {
        _willAwardRewards = willAwardRewards;

        if(rewardData != null)
        {
            _rewardData = rewardData;   
            // Snapshots the keys into an array so entries are shown in a fixed order by index.
            keys = new string[rewardData.rewardTable.Keys.Count];
            rewardData.rewardTable.Keys.CopyTo(keys, 0);
            _rewardsIndex = 0;
        }

        _rewardMultiplier = 1;
        _hasWatchedAd = false;

        // A null rewardData keeps the previous table and starting coins but still resets the
        // multiplier and ad flag.
        if(rewardData != null)
        {
            _startingCoins = rewardData.startingCoins;
        }
    }

    public void ShowRewards()
    {
        if(_rewardsIndex == 0)
        {
            _rewardModal.SetParticleStartingCoins(_startingCoins);
        }

        if(_rewardsIndex < keys.Length)
        {           
            // The watch-ad option appears only on the first entry, and only until an ad has been
            // watched.
            _rewardModal.ToggleWatchAdGroup(!_hasWatchedAd && _rewardsIndex == 0 );
            GameRewardDataPair rewardData = _rewardData.rewardTable[keys[_rewardsIndex]];
            ShowReward(rewardData);
        }
        else if(_onFinishRewards != null)
        {
            _onFinishRewards.Invoke(_rewardData);
        }
    }

    private void ShowReward(GameRewardDataPair rewardPair)
    {
        _rewardModal.SetData(rewardPair);
        _rewardModal.Show();
    }

    public void SetModal(RewardModal rewardModal)
    {
        _rewardModal = rewardModal;
        // Closing drives the loop: each close calls ShowRewards, which shows the next entry or
        // finishes.
        _rewardModal.OnClose += ShowRewards;
        _rewardModal.OnConfirm += OnConfirmReward;
    }

    private void OnConfirmReward()
    {
        // Awards the whole table at once on the first confirm. With willAwardRewards false, the
        // entries are only displayed.
        if(_rewardsIndex == 0 && _willAwardRewards)
        {
            Grid.rewardsManager.AwardRewards(_rewardData);
        }

        _rewardsIndex++;
    }

    public void SetMultiplier(int rewardMultiplier)
    {
        _rewardMultiplier = rewardMultiplier;
        // Steps back one entry so the just-confirmed entry is shown again with multiplied amounts.
        // For example, index 1 after the first confirm becomes 0, and the floor keeps it from
        // going below 0.
        _rewardsIndex = Mathf.Max(0, _rewardsIndex - 1);
        _hasWatchedAd = true;
        Grid.rewardsManager.MultiplyRewards(ref _rewardData, _rewardMultiplier);
    }
}
