/*
 * SetMax grows or shrinks the dot list to the page count without colouring the dots, so call
 * Select after it; Select paints every dot, and an index out of range leaves all normal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Page dots: one per page, copied from pagePrefab, the selected one lit
public class Pager : MonoBehaviour
{
	public Image pagePrefab;
	public Color selectedColor = Color.white;
	public Color normalColor = Color.gray;

	private List<Image> pages = new List<Image>();

	public void SetMax(int max)
	{
		while (pages.Count < max) {
			pages.Add(Instantiate(pagePrefab, transform));
		}
		while (pages.Count > max) {
			// Each removal shifts later dots down, so with 5 dots and max 3, index 3 goes twice.
			Destroy(pages[max].gameObject);
			pages.RemoveAt(max);
		}
	}

	public void Select(int index)
	{
		for (int i = 0; i < pages.Count; i++) {
			pages[i].color = (i == index) ? selectedColor : normalColor;
		}
	}
}
