/*
 * Base asset for a shop row, tagged with a ShopRowType; the subclasses add the row content.
 */
using UnityEngine;

[System.Serializable]
public class ShopRow : ScriptableObject
{
    public ShopRowType rowType;
}
