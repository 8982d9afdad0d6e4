using System.Collections;
using UnityEngine;

// The machine's camera; shakes when the player loses a life or swings the mighty mallet
public class GameCamera : MonoBehaviour
{
	private Vector3 _origin;
	private bool _isShaking;

	public void ShakeCamera(float duration, float magnitude)
	{
		if (!_isShaking)
		{
			_origin = transform.localPosition;
		}
		StopAllCoroutines();
		StartCoroutine(Shake(duration, magnitude));
	}

	IEnumerator Shake(float duration, float magnitude)
	{
		_isShaking = true;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			transform.localPosition = _origin + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * magnitude;
			yield return null;
		}
		transform.localPosition = _origin;
		_isShaking = false;
	}
}
