/*
 * Confirms a shop purchase and plays its reward. SetItem stores the item and shows its sprite and
 * name. Confirm looks up reward data for the item's key. When data exists, the particle rewarder
 * animates the quantity from the current coin balance and its completion hides the modal;
 * otherwise the modal hides straight away. The close event is raised at the end of the hide
 * animation, so listeners react only after the modal has gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseSuccessModal : RewardModal 
{
    public Image itemSprite;
    public Text itemDescription;

    private ShopItem item;

    void Start()
    {
        // Uses the first ParticleRewarder found in the scene, overwriting any assigned one, and
        // subscribes to its completion once for the modal's lifetime.
        particleRewarder = FindObjectOfType<ParticleRewarder>();
        particleRewarder.spawnPoint = particleRewarderOrigin;
        particleRewarder.didCompleteAnim.AddListener(RewardFinished);
    }

    public void SetItem(ShopItem shopItem)
    {
        item = shopItem;
        itemSprite.sprite = shopItem.GetItemSprite();
        itemSprite.SetNativeSize();
        // For example, an itemName of "Shield" gives "You now have a\nShield".
        string description = "You now have a\n" + shopItem.itemName;
        itemDescription.text = description;
    }

    public override void Confirm()
    {
        base.Confirm();
        ShowReward();
    }

    private void ShowReward()
    {
        var gameRewardData = Grid.rewardsManager.GetGameRewardDataForKey(item.key);

        if(gameRewardData != null)
        {
            particleRewarder.SetStartingCoins(Grid.coinManager.Coins);
            GameRewardDataPair dataPair = new GameRewardDataPair(gameRewardData, item.qty);
            particleRewarder.SetReward(dataPair);
            particleRewarder.TriggerReward();
        }
        else
        {
            RewardFinished();
        }
    }

    private void RewardFinished()
    {
        Hide();
    }

    protected override void OnHideAnimation ()
    {
        base.OnHideAnimation ();

        if(_onClose != null)
        {
            _onClose.Invoke();
        }
    }
}
