/*
 * Moves the claw arm in several ways. Joystick steering stores a direction and a flag, and
 * FixedUpdate moves clawBody along it with MovePosition, clamped to limits that Initialize copies
 * from minBounds and maxBounds. AnimateMovement glides armObj to the drop or start marker, and
 * AnimateAxis sweeps armObj along one axis. GrabRoutine changes its height. StopMovement clears
 * the steering flag and cancels the marker and sweep coroutines through their stored handles.
 * Initialize must run before steering, or every limit is 0 and the claw is clamped to the origin
 * in x and z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingClaw : Claw {
  System.Action lastCallback;

  protected bool animateMovement;
  protected bool animateHeight;

  public AudioSource movingAudio;

  /// <summary>
  /// The stored handles let StopMovement cancel marker travel (movementRoutine) and an axis sweep
  /// (animationRoutine).
  /// </summary>
  Coroutine movementRoutine;
  Coroutine animationRoutine;

  /// <summary>
  /// Read by Update to keep the move sound looping and by FixedUpdate to apply steering.
  /// </summary>
  bool isMoving = false;

  Vector2 horizontalBounds;
  Vector2 verticalBounds;

  float xMin, xMax, zMin, zMax;
  float xFactor;
  float zFactor;

  float moveSpeed;

  public Rigidbody clawBody;
  public Collider clawBounds;

  protected Coroutine grabRoutine;

  /// <summary>
  /// Each physics step moves armObj by fixedDeltaTime times the speed, clamped to the remaining
  /// distance so it never overshoots. It finishes once the squared distance is at most 0.005 and
  /// then snaps to the target. For example, speed 2 with a 0.02 step moves 0.04 per step, so 1 unit
  /// takes about 25 steps.
  /// </summary>
  IEnumerator AnimateMovement(Vector3 targetVector, System.Action onComplete, float movingSpeed) {
    Grid.soundManager.PlaySingle(movingAudio, "uc_claw_move", 1.0f, true);

    Vector3 delta = targetVector - armObj.transform.position;

    while(Vector3.SqrMagnitude(delta) > 0.005f) {
      Vector3 vectorToTarget = delta.normalized * Time.fixedDeltaTime * movingSpeed;
      armObj.transform.position += Vector3.ClampMagnitude(vectorToTarget, delta.magnitude);

      yield return new WaitForFixedUpdate();
      delta = targetVector - armObj.transform.position;
    }

    armObj.transform.position = targetVector;


    movingAudio.Stop();
    if(onComplete != null) { onComplete(); }
    movementRoutine = null;
  }

  /// <summary>
  /// StopMovement runs first so that only one coroutine drives armObj at a time.
  /// </summary>
  public override void GoToDrop(System.Action onComplete) {
    base.GoToDrop(onComplete);
    StopMovement();
    movementRoutine = StartCoroutine(AnimateMovement(dropMarker.position, onComplete, movingSpeed));
  }

  public override void ReturnToStart(System.Action onComplete, bool useFast = false) {
    base.GoToDrop(onComplete);
    StopMovement();
    // useFast picks fastMovingSpeed in place of movingSpeed.
    if(useFast) {
      movementRoutine = StartCoroutine(AnimateMovement(startMarker.position, onComplete, fastMovingSpeed));
    } else {
      movementRoutine = StartCoroutine(AnimateMovement(startMarker.position, onComplete, movingSpeed));
    }
  }

  /// <summary>
  /// Only stores the direction and speed. FixedUpdate applies them on every physics step until
  /// StopMovement clears isMoving.
  /// </summary>
  public override void AnimateFreeAxis(float xFactor, float zFactor, float moveSpeed) {
    this.xFactor = xFactor;
    this.zFactor = zFactor;
    this.moveSpeed = moveSpeed;
    isMoving = true;
  }

  public override void AnimateZAxis() {
    StopMovement();
    // Axis index 0 sweeps z between the bounds' z values, and index 1 sweeps x.
    animationRoutine = StartCoroutine(AnimateAxis(0, movingSpeed, new Vector2(minBounds.position.z, maxBounds.position.z)));
  }

  public override void AnimateXAxis() {
    StopMovement();
    animationRoutine = StartCoroutine(AnimateAxis(1, movingSpeed, new Vector2(minBounds.position.x, maxBounds.position.x)));
  }

  /// <summary>
  /// grabRoutine is left running, so a height change in progress continues.
  /// </summary>
  public override void StopMovement() {
    isMoving = false;
    movingAudio.Stop();
    if(animationRoutine != null) {
      movingAudio.Stop();
      StopCoroutine(animationRoutine);
      animationRoutine = null;
    }

    if(movementRoutine != null) {
      StopCoroutine(movementRoutine);
      movementRoutine = null;
    };
  }

  public override void Initialize() {
    horizontalBounds = new Vector2(minBounds.position.x, maxBounds.position.x);
    verticalBounds = new Vector2(minBounds.position.z, maxBounds.position.z);

    xMin = horizontalBounds.x;
    xMax = horizontalBounds.y;

    zMin = verticalBounds.x;
    zMax = verticalBounds.y;
  }

  /// <summary>
  /// Restarts the looping move sound whenever steering is active and the sound has stopped.
  /// </summary>
  void Update() {
    if(isMoving && !movingAudio.isPlaying) {
      Grid.soundManager.PlaySingle(movingAudio, "uc_claw_move", 1.0f, true);
    }
  }

  void FixedUpdate() {
    if(isMoving) {
      Vector3 vectorToTarget = new Vector3(xFactor, 0, zFactor);
      // Normalising makes a diagonal no faster than a straight push. Input (1, 1) at speed 3 moves
      // 3 × 0.02 = 0.06 per 0.02 s step, because Time.deltaTime inside FixedUpdate returns the
      // fixed step. Zero input gives a zero vector and no movement.
      vectorToTarget = vectorToTarget.normalized * moveSpeed * Time.deltaTime;

      if(clawBody != null) {
        Vector3 targetPosition = clawBody.transform.position + vectorToTarget;

        // Only x and z are limited. y keeps the body's current height.
        targetPosition.x = Mathf.Clamp(targetPosition.x, xMin, xMax);
        targetPosition.z = Mathf.Clamp(targetPosition.z, zMin, zMax);

        clawBody.MovePosition(targetPosition);
      }
    }
  }

  /// <summary>
  /// Moves armObj each physics step by fixedDeltaTime × speed × factor on x and z, clamped to the
  /// given bounds. The loop never ends on its own.
  /// </summary>
  IEnumerator AnimateFreeAxis(float xFactor, float zFactor, float speed, Vector2 horizontalBounds, Vector2 verticalBounds) {

    float xMin = horizontalBounds.x;
    float xMax = horizontalBounds.y;
    
    float zMin = verticalBounds.x;
    float zMax = verticalBounds.y;

    while(true) {
      Vector3 currentPosition = armObj.transform.position;
      float currentX = currentPosition.x;
      float currentZ = currentPosition.z;

      currentX = Mathf.Clamp(currentX + Time.fixedDeltaTime * speed * xFactor, xMin, xMax);
      currentZ = Mathf.Clamp(currentZ + Time.fixedDeltaTime * speed * zFactor, zMin, zMax);


      currentPosition.x = currentX;
      currentPosition.z = currentZ;
      armObj.transform.position = currentPosition;

      yield return new WaitForFixedUpdate();
    }
  }

  /// <summary>
  /// Advances the chosen axis only toward max, by fixedDeltaTime × speed per step. At speed 2 with
  /// a 0.02 step, a 4-unit span takes 100 steps. At max the sound stops, but the loop keeps running
  /// until StopMovement cancels it.
  /// </summary>
  IEnumerator AnimateAxis(int axis, float speed, Vector2 bounds) {
    Grid.soundManager.PlaySingle(movingAudio, "uc_claw_move", 1.0f, true);

    float min = bounds.x;
    float max = bounds.y;

    while(true) {
      Vector3 currentPosition = armObj.transform.position;
      float current = axis == 0 ? currentPosition.z : currentPosition.x;

      current = Mathf.Clamp(current + Time.fixedDeltaTime * speed, min, max);

      // Exact equality works because Clamp returns max itself once the sum passes it.
      if(current == max) {
        movingAudio.Stop();
      }
      if(axis == 0) {
        currentPosition.z = current;
      } else {
        currentPosition.x = current;
      }
      armObj.transform.position = currentPosition;

      yield return new WaitForFixedUpdate();
    }
  }

  /// <summary>
  /// Acts only while up. Any height routine already running is cancelled so two routines never
  /// fight over y. The target comes from DetermineHeight, and lowerDuration goes into GrabRoutine's
  /// third parameter.
  /// </summary>
  public override void Lower(System.Action onComplete = null) {
    if(isUp) {
      if(grabRoutine != null) {
        StopCoroutine(grabRoutine);
        grabRoutine = null;
      }

      isUp = false;
      pickHeight = DetermineHeight();
      grabRoutine = StartCoroutine(GrabRoutine(armObj.transform.position.y, pickHeight, lowerDuration, onComplete));
    }
  }

  public override void Raise(System.Action onComplete = null) {
    if(!isUp) {
      if(grabRoutine != null) {
        StopCoroutine(grabRoutine);
        grabRoutine = null;
      }

      isUp = true;
      grabRoutine = StartCoroutine(GrabRoutine(armObj.transform.position.y, maxHeight.transform.position.y, raiseDuration, onComplete));
    }
  }

  /// <summary>
  /// Writes the current y before stepping, so the first step only sets the start height. Each step
  /// then moves y by speed × fixedDeltaTime through MoveTowards, stops once within 0.05 of the
  /// target, and snaps to it. The handle is cleared before the callback runs.
  /// </summary>
  protected virtual IEnumerator GrabRoutine(float startValue, float targetValue, float speed, Action callback = null) {

    float currentValue = startValue;
    float delta = targetValue - currentValue;

    while(Mathf.Abs(delta) > 0.05f) {
      Vector3 currentPosition = armObj.transform.position;
      currentPosition.y = currentValue;
      armObj.transform.position = currentPosition;

      currentValue = Mathf.MoveTowards(currentValue, targetValue, speed * Time.fixedDeltaTime);

      delta = targetValue - currentValue;
      yield return new WaitForFixedUpdate();
    }

    Vector3 finalPosition = armObj.transform.position;
    finalPosition.y = targetValue;

    armObj.transform.position = finalPosition;

    grabRoutine = null;
    if(callback != null) { callback(); }
  }
}
