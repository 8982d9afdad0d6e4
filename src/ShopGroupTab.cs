/*
 * Switches a tab between its selected and normal looks by changing which of two GameObjects is
 * active and recoloring the title.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopGroupTab : MonoBehaviour
{
	public Text title;
	public Color selectedColor;
	public Color normalColor;
	public GameObject selectedGameObject;
	public GameObject normalGameObject;

	public void Select() {
		this.selectedGameObject.SetActive (true);
		this.normalGameObject.SetActive (false);

		this.title.color = this.selectedColor;
	}

	public void Deselect() {
		this.selectedGameObject.SetActive (false);
		this.normalGameObject.SetActive (true);

		this.title.color = this.normalColor;
	}
}
