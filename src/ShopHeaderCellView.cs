/*
 * Scroller cell that shows a header row's title.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Lanretor.Util;

public class ShopHeaderCellView : EnhancedScrollerCellView
{
	public Text headerText;

	public void SetData (HeaderShopRow rowData)
	{
		this.headerText.text = rowData.headerName;

		// The localized text replaces the raw header name when the key resolves; a null result
		// keeps the raw name.
		string localized = Grid.languageController.GetText (rowData.localizationKey);
		if (localized != null) {
			this.headerText.text = localized;
		}
	}
}
