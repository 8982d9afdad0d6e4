/*
 * Asset holding the hoop movement patterns, returned as stored.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class MovementList : ScriptableObject
{
    [SerializeField] private List<HoopMovement> hoopPatterns;

	public List<HoopMovement> GetPatterns()
	{
		return hoopPatterns;
	}
}
