using System.Collections.Generic;
using UnityEngine;

// The prizes in a crane machine: those laid out in the scene, or those spawned from a saved layout
public class CraneSpawner : MonoBehaviour {
  public List<CraneItem> prefabs;
  public Transform itemParent;
  public List<GameObject> items = new List<GameObject>();

  public void SpawnInitial(List<ItemSpawnData> spawns) {
    foreach(GameObject item in items) {
      if(item != null) { Destroy(item); }
    }
    items.Clear();

    foreach(ItemSpawnData spawn in spawns) {
      CraneItem prefab = prefabs.Find(p => p.key == spawn.key);
      if(prefab != null) {
        items.Add(Instantiate(prefab.gameObject, spawn.position, spawn.rotation, itemParent));
      }
    }
  }
}
