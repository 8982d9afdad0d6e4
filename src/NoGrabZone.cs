/*
 * Serializable pair of transforms, minArea and maxArea, kept together as one zone setting.
 */
using UnityEngine;

[System.Serializable]
public class NoGrabZone
{
	public Transform minArea;
	public Transform maxArea;
}
