using System;

// The shop bundle last shown, and when
[Serializable]
public class BundleItem
{
	public string itemId;
	/// <summary>
	/// Defaults to DateTime.MinValue until a showing is recorded.
	/// </summary>
	public DateTime dateShown;
}
