/*
 * Raises a wall through the Animator's isRaisedWall flag and records that it cannot be raised
 * again until Deactivate. With autoReturn, the flag is cleared after returnDuration seconds.
 */
using UnityEngine;
using System.Collections;

namespace CoinDozer
{
	public class MovableWall : MonoBehaviour
	{
		public bool autoReturn = true;
		public float returnDuration = 20f;
		private bool isWallLowered = true;

		public Animator anim;

		public void Activate()
		{
			isWallLowered = false;

			if (autoReturn)
			{
				StartCoroutine(ActivateWall(returnDuration));
			}
			else
			{
				anim.SetBool("isRaisedWall", true);
			}
		}

		public void Deactivate()
		{
			// Only re-allows activation; the animator flag is left unchanged.
			isWallLowered = true;
		}

		public bool CanActivate()
		{
			return isWallLowered;
		}

		IEnumerator ActivateWall(float time)
		{
			anim.SetBool("isRaisedWall", true);

			yield return new WaitForSeconds(time);

			anim.SetBool("isRaisedWall", false);
		}
	}
}
