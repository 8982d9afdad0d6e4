/*
 * Pairs a bundle's header and sale row with its rotation priority.
 */
using Lanretor.Util;
using System;
using UnityEngine;

[Serializable]
public class ShopBundle
{
    public HeaderShopRow bundleHeader;
    public SpecialPromoRow bundleShopItem;
    public int priority;
}
