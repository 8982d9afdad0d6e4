using UnityEngine;
using UnityEngine.UI;

namespace Lanretor.Coin
{
	// A banner that shows the coins just earned at a point, then goes away
	public class CoinBanner : MonoBehaviour
	{
		public Text amountText;
		public float lifeTime = 1f;

		public void EarnBigAt(Transform parent, Vector3 position, Quaternion rotation, Vector3 scale, int amount)
		{
			transform.SetParent(parent, false);
			transform.position = position;
			transform.rotation = rotation;
			transform.localScale = scale;
			amountText.text = "+" + amount;
			Destroy(gameObject, lifeTime);
		}
	}
}
