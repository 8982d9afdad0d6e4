using UnityEngine;

// Keeps the camera turned to its target
public class CameraLookAt : MonoBehaviour {
  public Transform targetTransform;

  void LateUpdate() {
    if(targetTransform != null) {
      transform.LookAt(targetTransform);
    }
  }
}
