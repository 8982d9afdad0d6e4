using System;

// A prize the player has won, and how many
[Serializable]
public class CollectedPrize
{
	public string Key;
	public int Qty;

	public CollectedPrize(string key)
	{
		Key = key;
	}
}
