using UnityEngine;

// A prize on the prize wall, known by its prize key; only an unlocked (collected) one can be looked at
public class WallItem : BaseItem
{
	public bool unlocked = false;
	public string description;
	public Vector3 startPosition;
	public Quaternion startRotation;
}
