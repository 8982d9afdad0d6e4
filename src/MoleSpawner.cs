using System.Collections.Generic;
using UnityEngine;

// Puts aliens and items in the selected poppers, or a bonus round's prizes
public class MoleSpawner : MonoBehaviour
{
	public GameObject[] alienPrefabs;		// to be hit
	public GameObject[] itemPrefabs;		// must not be hit
	public GameObject prizePrefab;
	public GameObject lifeUpPrefab;
	public float lifeUpChance = 0.1f;

	public void SpawnMoles(List<Popper> poppers, int alienCount)
	{
		for (int i = 0; i < poppers.Count; i++)
		{
			GameObject[] prefabs = i < alienCount ? alienPrefabs : itemPrefabs;
			Spawn(poppers[i], prefabs[Random.Range(0, prefabs.Length)]);
		}
	}

	public void SpawnBonus(List<Popper> poppers)
	{
		foreach (Popper popper in poppers)
		{
			Spawn(popper, Random.value < lifeUpChance ? lifeUpPrefab : prizePrefab);
		}
	}

	void Spawn(Popper popper, GameObject prefab)
	{
		foreach (Mole old in popper.GetComponentsInChildren<Mole>())
		{
			old.transform.SetParent(null);
			Destroy(old.gameObject);
		}
		Instantiate(prefab, popper.transform);
	}
}
