/*
 * Asset that stores item spawn records. Add copies an item's key, position and rotation at the
 * time of the call, so later moves are not recorded. Clear empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class GameSpawnList : ScriptableObject {
	public List<ItemSpawnData> spawns;

	public void Clear ()
	{
		this.spawns.Clear();
	}

	public void Add ( BaseItem item ){
		ItemSpawnData newSpawnData = new ItemSpawnData( item.key, item.transform.position, item.transform.rotation );
		this.spawns.Add( newSpawnData );
	}
}
