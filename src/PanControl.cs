using UnityEngine;

public interface IPanControl
{
	void DidMove(Vector3 direction);
	void DidFlick(Vector3 direction);
	void DidStopGesture();
	void DidPress(Vector3 position);
}

// Turns a finger on the screen into pan gestures: a drag moves (in world units), a quick release after a drag flicks
// (in pixels), every release stops the gesture, and a touch that never moved is a press (at its screen position)
public class PanControl : MonoBehaviour
{
	public IPanControl iDelegate;
	public float dragScale = 0.02f;
	public float flickTime = 0.25f;
	public float pressDistance = 10f;

	private Vector2 startPosition;
	private float startTime;
	private bool moved;

	void Update()
	{
		if (iDelegate == null || Input.touchCount == 0) {
			return;
		}
		Touch touch = Input.GetTouch(0);
		switch (touch.phase) {
		case TouchPhase.Began:
			startPosition = touch.position;
			startTime = Time.time;
			moved = false;
			break;
		case TouchPhase.Moved:
			if (moved || Vector3.Distance(touch.position, startPosition) > pressDistance) {
				moved = true;
				iDelegate.DidMove(touch.deltaPosition * dragScale);
			}
			break;
		case TouchPhase.Ended:
			if (!moved) {
				iDelegate.DidPress(touch.position);
			} else if (Time.time - startTime < flickTime) {
				iDelegate.DidFlick(touch.position - startPosition);
			}
			iDelegate.DidStopGesture();
			break;
		}
	}
}
