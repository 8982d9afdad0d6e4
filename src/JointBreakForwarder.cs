/*
 * Passes Unity's OnJointBreak message on as an inspector-assignable UnityEvent, with a null Joint
 * argument and the break force.
 */
using UnityEngine;
using UnityEngine.Events;

public class JointBreakForwarder : MonoBehaviour {

  [System.Serializable]
  public class JoinBreakEvent : UnityEvent<Joint, float> { };

  public JoinBreakEvent jointDidBreak;

  void OnJointBreak(float breakForce) {
    if(jointDidBreak != null) { jointDidBreak.Invoke(null, breakForce); }
  }
}
