/*
 * Raises and lowers a divider between its starting local height and targetY; Toggle starts a move
 * and Update advances it each frame. Start spreads the left and right pieces to mirrored world x
 * positions set by the difficulty width. The colliders flip when a rise begins and flip back once
 * the divider has settled down again.
 */
using UnityEngine;

namespace CoinDozer
{
	public class MovableDivider : MonoBehaviour
	{
		private DividerState state;

		public Transform dividerLeft;
		public Transform dividerRight;
		public DividerLevel dividerLevel = DividerLevel.Hard;
		public float targetY;
		private float fromY;
		public float easyWidth;
		public float mediumWidth;
		public float hardWidth;

		public Collider[] colliders;
		[Range(0.1f, 3f)]
		public float speed = 1f;

		// Use this for initialization
		void Start ()
		{
			// The resting height that lowering returns to and is clamped at.
			fromY = transform.localPosition.y;

			dividerLeft.position = new Vector3(-this.GetDividerDistance(dividerLevel), dividerLeft.position.y, dividerLeft.position.z);
			dividerRight.position = new Vector3(this.GetDividerDistance(dividerLevel), dividerLeft.position.y, dividerLeft.position.z);
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (state == DividerState.GoingUp)
			{
				// Translate moves along the object's own up axis at speed units per second, so
				// with speed 1 a 0.02 s frame moves 0.02.
				transform.Translate(Vector3.up * Time.deltaTime * speed);

				if (transform.localPosition.y >= targetY)
				{
					// Snap to targetY so that a frame's overshoot is not kept.
					transform.localPosition = new Vector3(transform.localPosition.x, targetY, transform.localPosition.z);
					state = DividerState.Up;
				}
			}
			else if (state == DividerState.GoingDown)
			{
				transform.Translate(Vector3.down * Time.deltaTime * speed);

				if (transform.localPosition.y <= fromY)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, fromY, transform.localPosition.z);
					state = DividerState.Down;

					this.ToggleColliders();
				}
			}
		}

		public void Toggle()
		{
			if (state == DividerState.Down)
			{
				state = DividerState.GoingUp;
				this.ToggleColliders();
			}
			else if (state == DividerState.Up)
			{
				state = DividerState.GoingDown;
			}
		}

		private void ToggleColliders()
		{
			foreach (Collider collider in colliders)
			{
				collider.enabled = !collider.enabled;
			}
		}

		private float GetDividerDistance(DividerLevel dividerLevel)
		{
			switch (dividerLevel)
			{
				case DividerLevel.Easy:
					return easyWidth;
				case DividerLevel.Medium:
					return mediumWidth;
				case DividerLevel.Hard:
					return hardWidth;
				default:
					return 0f;
			}
		}
	}
}
