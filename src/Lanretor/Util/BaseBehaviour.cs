/*
 * Base MonoBehaviour that adds a verbose-gated logger, a child lookup helper and an input
 * pipeline. ObserveInput schedules PollInput, which calls UpdateInput once per frame; UpdateInput
 * turns touches or a named mouse button into touch-style phases, and HandleInput sends each phase
 * to one of five empty virtual hooks that subclasses override. The mouse path keeps the last
 * pointer position between frames in previousInputPosition to compute movement deltas.
 */
using System.Collections;
using UnityEngine;

namespace Lanretor.Util
{
    public class BaseBehaviour : MonoBehaviour
    {
        public bool verbose = true;

        /// <summary>
        /// Pointer position at the last mouse Began or Moved event; the Moved delta is measured
        /// from it, so a move from (100, 200) to (110, 195) reports a delta of (10, -5).
        /// </summary>
        protected Vector3 previousInputPosition;

        /// <summary>
        /// Returns game object of child "name" and creates it if not found
        /// </summary>
        public GameObject CreateChildIfNotExists(string name)
        {
            // transform.Find matches direct children by name or a slash-separated path, so a
            // deeper descendant with the same plain name is not found and a new child is created.
            Transform child = transform.Find(name);
            if (child == null)
            {
                GameObject newChild = new GameObject(name);
                // Setting transform.parent keeps the world position, so the new child sits at the
                // world origin rather than at the parent's local origin.
                newChild.transform.parent = transform;
                return newChild;
            }
            else
            {
                return child.gameObject;
            }
        }

        /// <summary>
        /// The polling loop never ends on its own; it runs each frame for as long as the scheduled
        /// Task keeps running it.
        /// </summary>
        public void ObserveInput(string input)
        {
            this.ScheduleTask(this.PollInput(input));
        }

        public IEnumerator PollInput(string input)
        {
            while(true) {

                this.UpdateInput(input);

                yield return null;
            }
        }

        public void UpdateInput(string input)
        {
            // In the editor, live touches take priority and the mouse button is read only in
            // frames without touches; on iPhone and Android only touches are read; every other
            // platform reads only the mouse button. Touch events carry the name "Touch" and the
            // finger id, mouse events the given input name and touch id -1.
            if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if(Input.touchCount > 0) {
                    foreach(Touch touch in Input.touches) {
                        HandleInput("Touch", touch.fingerId, touch.phase, touch.position, touch.deltaPosition, touch.deltaTime);
                    }
                }
                else if(Input.GetButtonDown(input))
                {
                    // The press frame reports only Began, because GetButtonDown is tested before
                    // GetButton, which is also true in that frame.
                    previousInputPosition = Input.mousePosition;
                    HandleInput(input, -1, TouchPhase.Began, Input.mousePosition, Vector3.zero, Time.deltaTime);
                }
                else if(Input.GetButton(input))
                {
                    // Movement is judged from the raw mouse axes; when both are zero, a held
                    // button reports Stationary with a zero delta every frame.
                    if(Input.GetAxisRaw("Mouse X") != 0 || Input.GetAxisRaw("Mouse Y") != 0)
                    {
                        HandleInput(input, -1, TouchPhase.Moved, Input.mousePosition, Input.mousePosition-previousInputPosition, Time.deltaTime);
                        previousInputPosition = Input.mousePosition;
                    }
                    else
                    {
                        HandleInput(input, -1, TouchPhase.Stationary, Input.mousePosition, Vector3.zero, Time.deltaTime);
                    }
                }
                else if(Input.GetButtonUp(input))
                {
                    HandleInput(input, -1, TouchPhase.Ended, Input.mousePosition, Vector3.zero, Time.deltaTime);
                }
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if(Input.touchCount > 0) {
                    foreach(Touch touch in Input.touches) {
                        HandleInput("Touch", touch.fingerId, touch.phase, touch.position, touch.deltaPosition, touch.deltaTime);
                    }
                }
            }
            else
            {
                if(Input.GetButtonDown(input))
                {
                    previousInputPosition = Input.mousePosition;
                    HandleInput(input, -1, TouchPhase.Began, Input.mousePosition, Vector3.zero, Time.deltaTime);
                }
                else if(Input.GetButton(input))
                {
                    if(Input.GetAxisRaw("Mouse X") != 0 || Input.GetAxisRaw("Mouse Y") != 0)
                    {
                        HandleInput(input, -1, TouchPhase.Moved, Input.mousePosition, Input.mousePosition-previousInputPosition, Time.deltaTime);
                        previousInputPosition = Input.mousePosition;
                    }
                    else
                    {
                        HandleInput(input, -1, TouchPhase.Stationary, Input.mousePosition, Vector3.zero, Time.deltaTime);
                    }
                }
                else if(Input.GetButtonUp(input))
                {
                    HandleInput(input, -1, TouchPhase.Ended, Input.mousePosition, Vector3.zero, Time.deltaTime);
                }
            }
        }
        
        /// <summary>
        /// Canceled is the only phase whose hook does not receive the input name.
        /// </summary>
        private void HandleInput(string input, int touchID, TouchPhase phase, Vector3 position, Vector3 deltaPosition, float deltaTime)
        {
            switch (phase) 
            {
                case TouchPhase.Began:
                    this.InputBegan(input, touchID, position);
                    break;
                case TouchPhase.Moved:
                    this.InputMoved(input, touchID, position, deltaPosition);
                    break;
                case TouchPhase.Ended:
                    this.InputEnded(input, touchID, position, deltaTime);
                    break;
                case TouchPhase.Canceled:
                    this.InputCanceled(touchID, position, deltaTime);
                    break;
                case TouchPhase.Stationary:
                    this.InputStationary(input, touchID, position, deltaTime);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Empty by default; subclasses override only the phases they need.
        /// </summary>
        protected virtual void InputBegan(string input, int touchID, Vector3 position)
        {
        }

        protected virtual void InputMoved(string input, int touchID, Vector3 position, Vector3 deltaPosition)
        {
        }

        protected virtual void InputEnded(string input, int touchID, Vector3 position, float deltaTime)
        {
        }

        protected virtual void InputCanceled(int touchID, Vector3 position, float deltaTime)
        {
        }

        protected virtual void InputStationary(string input, int touchID, Vector3 position, float deltaTime)
        {
        }

        public void ScheduleTask(IEnumerator coroutine)
        {
            new Task(this, coroutine, true);
        }
        
        public void Print(string message)
        {
            if(verbose) {
                // Messages read "TypeName(ObjectName): message"; with verbose false nothing is
                // logged.
                Debug.Log(this.GetType() + "(" + this.gameObject.name + "): " + message);
            }
        }
    }
}
