/*
 * Header cell that copies the row's header name into its label and then calls ChangeLanguage,
 * which is empty.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using UnityEngine;

public class SpecialPromoHeaderCellView : EnhancedScrollerCellView
{
    public Text headerText;

    public void SetData(HeaderShopRow rowData)
    {
        headerText.text = rowData.headerName;
        ChangeLanguage();
    }

    void ChangeLanguage()
    {
    }
}
