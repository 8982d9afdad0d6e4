using UnityEngine;

// Spins its object around the up axis, to show a prize from every side
public class ObjectRotator : MonoBehaviour
{
	public float speed = 45f;

	void Update()
	{
		transform.Rotate(Vector3.up, speed * Time.deltaTime);
	}
}
