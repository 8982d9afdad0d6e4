/*
 * Copies store prices from the in-app purchase catalogue onto the shop's items. Start caches the
 * item list, passes InitProducts to PurchaseManager.Init as its callback and sets PlayFabManager
 * as the purchase validator; when the callback runs, each item whose store code matches a product
 * id takes that product's localized price and price string.
 */
using Lanretor.Monetization;
using Lanretor.PlayFab;
using Lanretor.Util;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopDataManager : MonoBehaviour
{
    /// <summary>
    /// Stores info on each item in the shop
    /// </summary>
    public ShopItemListData shopItemData;

    private System.Collections.Generic.List<ShopItem> shopItemList;
    
    void Start()
    {
        shopItemList = shopItemData.shopItemList;
        
        SingletonBehaviour<Lanretor.Monetization.PurchaseManager>.Instance.Init(InitProducts);
        SingletonBehaviour<Lanretor.Monetization.PurchaseManager>.Instance.Validator = SingletonBehaviour<Lanretor.PlayFab.PlayFabManager>.Instance;
    }
    
    /// <summary>
    /// Setup the local in-app prices from the Unity IAP catalogue
    /// </summary>
    private void InitProducts(PurchaseManager purchaseManager)
    {
        // Reads products from the singleton rather than the passed manager, copying them into a
        // list so Find can be used.
        var allProducts = SingletonBehaviour<PurchaseManager>.Instance.Products.ToList();

        foreach (var shopItem in shopItemList)
        {
            var matchingProduct = allProducts.Find(x => x.definition.id == 
                shopItem.itemStoreCode);

            // Items with no matching product keep their existing cost and price string.
            if (matchingProduct != null)
            {
                    print("Initializing " + shopItem.itemStoreCode + " with cost of " + matchingProduct.metadata.localizedPriceString);
                    shopItem.cost = (float)matchingProduct.metadata.localizedPrice;
                    shopItem.localizedPriceString = matchingProduct.metadata.localizedPriceString;

                    // A price of exactly 0.01 keeps its numeric cost but displays "---".
                    if (shopItem.cost == 0.01f)
                        shopItem.localizedPriceString = "---";
            }
        }
    }

    
}
