/*
 * Holds a quantity text and add and subtract buttons, and exposes the private quantity as
 * read-only.
 */
using UnityEngine;
using UnityEngine.UI;

public class QtyShopItem : MonoBehaviour {
	public Text itemQty;
	private int qty;

	public Button addButton;
	public Button subtractButton;

	public int Qty {
		get {return this.qty;}
	}

	void Start () {
	
	}

	void Update () {
	
	}
}
