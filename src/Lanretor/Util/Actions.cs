/*
 * Coroutine helpers that move, swap or just wait on Unity components over a given duration, then
 * call an optional completion handler with the same components. Each one adds Time.deltaTime
 * divided by the duration to a progress value every frame and clamps it at 1. The moves and swaps
 * apply that value, linearly or eased through SmoothStep, to fixed positions. Every helper yields
 * once per frame until progress reaches 1, and does nothing until the returned enumerator is run,
 * for example with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using Lanretor;

namespace Lanretor.Util
{
	public static class Actions
    {
        public static IEnumerator SwapObjects<T1,T2>(T1 objectA, T2 objectB, float time, Action<T1,T2> completionHandler = null) where T1 : Component where T2 : Component
        {
            // Both start positions are captured before the loop, so each object travels a straight
            // line to where the other began, even though both transforms are rewritten every
            // frame.
            var posA = objectA.transform.position;
            var posB = objectB.transform.position;
            float i = 0.0f;
            // The rate is the fraction of the move done per second. A time of 0.5 gives 2, so at
            // 60 fps i grows by about 0.033 per frame and finishes in about 30 frames.
            var rate = 1.0f/time;
            while( i < 1.0f )
            {
                i += Time.deltaTime * rate;
                // The clamp makes the last frame land exactly on the target instead of
                // overshooting it.
                i = Mathf.Min(i, 1.0f);
                objectA.transform.position = Vector3.Lerp(posA, posB, i);
                objectB.transform.position = Vector3.Lerp(posB, posA, i);
                yield return null;
            }
            
            // The handler runs on the frame after the objects reach their final positions, because
            // the loop yields once more after the last move.
            if(completionHandler != null)
                completionHandler(objectA, objectB);
        }

        public static IEnumerator SmoothSwapObjects<T1,T2>(T1 objectA, T2 objectB, float time, Action<T1,T2> completionHandler = null) where T1 : Component where T2 : Component
        {
        	var posA = objectA.transform.position;
            var posB = objectB.transform.position;

            float i = 0.0f;
            var rate = 1.0f/time;
            while( i < 1.0f )
            {
                i += Time.deltaTime * rate;
                i = Mathf.Min(i, 1.0f);
                // SmoothStep eases the start and end of the move. At i = 0.25, j is 0.15625, while
                // i = 0.5 still gives 0.5.
                var j = Mathf.SmoothStep (0.0f, 1.0f, i);
                objectA.transform.position = Vector3.Lerp(posA, posB, j);
                objectB.transform.position = Vector3.Lerp(posB, posA, j);
                yield return null;
            }
            
            if(completionHandler != null)
                completionHandler(objectA, objectB);
            yield break;
        }

        /// <summary>
        /// The positions come from the caller rather than the transform, so an object that is away
        /// from startPos snaps near it on the first frame.
        /// </summary>
        public static IEnumerator MoveObject<T>(T anObject, Vector3 startPos, Vector3 endPos, float time, Action<T> completionHandler = null) where T : Component
        {
            float i = 0.0f;
            var rate = 1.0f/time;
            while( i < 1.0f )
            {
                i += Time.deltaTime * rate;
                i = Mathf.Min(i, 1.0f);
                anObject.transform.position = Vector3.Lerp(startPos, endPos, i);
                yield return null;
            }
            
            if(completionHandler != null)
            	completionHandler(anObject);
        }

        public static IEnumerator SmoothMoveObject<T>(T anObject, Vector3 startPos, Vector3 endPos, float time, Action<T> completionHandler = null) where T : Component
        {
            float i = 0.0f;
            var rate = 1.0f/time;
            while( i < 1.0f )
            {
                i += Time.deltaTime * rate;
                i = Mathf.Min(i, 1.0f);
                var j = Mathf.SmoothStep (0.0f, 1.0f, i);

                anObject.transform.position = Vector3.Lerp(startPos, endPos, j);
                yield return null;
            }
            
            if(completionHandler != null)
            	completionHandler(anObject);
        }

        /// <summary>
        /// Runs the same timer without moving the object, so the handler fires after about time
        /// seconds of scaled game time.
        /// </summary>
        public static IEnumerator WaitObject<T>(T anObject, float time, Action<T> completionHandler = null) where T : Component
        {
            float i = 0.0f;
            var rate = 1.0f/time;
            while( i < 1.0f )
            {
                i += Time.deltaTime * rate;
                i = Mathf.Min(i, 1.0f);
                yield return null;
            }
            
            if(completionHandler != null)
            	completionHandler(anObject);
        }
    }
}
