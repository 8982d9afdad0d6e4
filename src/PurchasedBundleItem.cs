/*
 * Pairs a bought bundle item with the time it was bought.
 */
using Lanretor.Util;
using System;
using UnityEngine;

[Serializable]
public class PurchasedBundleItem
{
    public BundleItem bundleItem;
    public DateTime purchaseDate;
}
