/*
 * Serializable pair of transforms, minSpawn and maxSpawn, kept together as one spawn setting.
 */
using UnityEngine;

[System.Serializable]
public class SpawnArea
{
	public Transform minSpawn;
	public Transform maxSpawn;
}
