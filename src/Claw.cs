using System;
using UnityEngine;

// The claw of a crane machine: where it starts, drops and may go, and the moves each kind of claw makes
public abstract class Claw : MonoBehaviour {
  public GameObject armObj;
  public Transform clawCenter;

  public Transform startMarker;
  public Transform dropMarker;

  public Transform minBounds;
  public Transform maxBounds;

  public Transform minHeight;
  public Transform maxHeight;

  public float movingSpeed = 2.0f;
  public float fastMovingSpeed = 4.0f;

  public float lowerDuration = 1.0f;
  public float raiseDuration = 1.0f;

  protected bool isUp = true;
  protected bool isOpen;
  protected float pickHeight;

  public virtual void Initialize() {
  }

  public virtual void AnimateZAxis() {
  }

  public virtual void AnimateXAxis() {
  }

  public virtual void AnimateFreeAxis(float xFactor, float zFactor, float moveSpeed) {
  }

  public virtual void StopMovement() {
  }

  public virtual void GoToDrop(Action onComplete) {
  }

  public virtual void ReturnToStart(Action onComplete, bool useFast = false) {
  }

  public virtual void Lower(Action onComplete = null) {
  }

  public virtual void Raise(Action onComplete = null) {
  }

  public virtual void OpenClaw(Action onComplete = null, bool useFast = false) {
  }

  public virtual void CloseClaw(Action onComplete = null) {
  }

  public virtual void ActivateMagnet(bool enabled) {
  }

  public virtual void ActivateRays(bool isEnabled) {
  }

  // The lowest the claw goes: the machine's floor
  protected virtual float DetermineHeight() {
    return minHeight.position.y;
  }
}
