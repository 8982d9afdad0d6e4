/*
 * Shop layout asset: a flat row list, plus tabs made of groups, where each group pairs a header
 * row with its rows.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class ShopRowData : ScriptableObject
{
    // flat list
    public List<ShopRow> rowList;

    public List<ShopTab> tabs;
}

[System.Serializable]
public class ShopTab
{
    public List<ShopGroup> groups;
}

[System.Serializable]
public class ShopGroup
{
    public ShopRow headerRow;
    public List<ShopRow> rows;
}
