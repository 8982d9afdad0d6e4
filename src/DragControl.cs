/*
 * Tracks a mouse press on this object's collider, recording the screen position and press time. On
 * each drag frame it maps the previous and current pointer positions to world points through the
 * main camera. A release within 0.2 seconds of the press takes the quick-release branch.
 */
using UnityEngine;

public interface IDragControl
{
    void OnMouseDragFinish ();
    void OnClick ();
}

public class DragControl : MonoBehaviour
{
	private Vector2 lastSwipePosition;
	/// <summary>
	/// Seconds between press and release below which OnMouseUp converts positions; pressed at 3.0 s
	/// and released at 3.15 s gives 0.15 &lt; 0.2.
	/// </summary>
	private float tossThreshold = 0.2f;
	private float touchStart;
	
	public IDragControl swipeDelegate;

	private void OnMouseDown()
	{
		lastSwipePosition = Input.mousePosition;
        touchStart = Time.time;
	}
	
	private void OnMouseUp()
	{
        if (Time.time - touchStart < tossThreshold)
        {
            Vector2 mousePosition = Input.mousePosition;
            Vector3 currPoint = Camera.main.ScreenToWorldPoint(mousePosition);
            Vector3 lastPoint = Camera.main.ScreenToWorldPoint(lastSwipePosition);
            Vector3 delta = currPoint - lastPoint;
        }
    }
	
	private void OnMouseDrag()
	{	
		Vector2 mousePosition = Input.mousePosition;
		Vector3 currPoint = Camera.main.ScreenToWorldPoint(mousePosition);
		Vector3 lastPoint = Camera.main.ScreenToWorldPoint(lastSwipePosition);
		Vector3 delta = currPoint - lastPoint;
		
		// Storing the position after the delta makes the next drag frame measure movement since
		// this frame, not since the press.
		lastSwipePosition = Input.mousePosition;
	}
}
