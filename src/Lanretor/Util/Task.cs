/*
 * Wraps a coroutine with the behaviour that runs it. The constructor starts it at once when
 * autoStart is true; otherwise it waits for Start, which hands the enumerator to the owner's
 * StartCoroutine.
 */
using System.Collections;
using UnityEngine;

namespace Lanretor.Util
{
    /// <summary>
    /// Runs a coroutine on its owner
    /// </summary>
    public class Task
    {
        private MonoBehaviour owner;
        private IEnumerator coroutine;

        public Task(MonoBehaviour owner, IEnumerator coroutine, bool autoStart)
        {
            this.owner = owner;
            this.coroutine = coroutine;
            if(autoStart) {
                Start();
            }
        }

        public void Start()
        {
            owner.StartCoroutine(coroutine);
        }
    }
}
