/*
 * Turns this object every frame so it keeps facing the target's position.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour {
	public Transform target;
	
	void Update () {
		transform.LookAt(target.position);
	}
}
