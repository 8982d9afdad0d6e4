using System.Collections.Generic;
using UnityEngine;

// The prize wall's collections, in shelf order: each a prefab holding the collection's prizes (WallItems)
[CreateAssetMenu]
public class WallListData : ScriptableObject {
	/// <summary>
	/// The list's order sets the order of the wall's shelves.
	/// </summary>
	public List<GameObject> collections;
}
