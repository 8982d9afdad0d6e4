using UnityEngine;
using UnityEngine.UI;

// A machine's coin slot: shows the coins left as a game's cost is put in
public class CoinPanel : MonoBehaviour
{
    public Text coinText;

    public void SpendCoin(int amount)
    {
        coinText.text = (Grid.coinManager.Coins - amount).ToString();
    }
}
