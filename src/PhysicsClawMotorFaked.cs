/*
 * Extends the moving claw with hinge-motor closing and opening of the fingers, magnet and laser
 * effects, a curve-eased height routine, a raycast that chooses the lowering height, and
 * highlighting of prizes under the claw. Awake creates one collider set per grab collider. Start
 * then gives each collider's CollisionForwarder its list index and this object as delegate before
 * calling Initialize, so trigger callbacks can index colliderSets by that position. Opening the
 * claw frees any magnet-held body and destroys its joint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhysicsClawMotorFaked : MovingClaw, ICollisionForwarder {

  public float fastOpenDuration;
  public List<Collider> grabColliders;
  /// <summary>
  /// colliderSets[i] holds the colliders currently inside grabColliders[i], kept by the trigger
  /// enter and exit callbacks.
  /// </summary>
  public List<HashSet<Collider>> colliderSets;

  public Transform rayStart;
  public GameObject magnetParent;
  FixedJoint magnetJoint;
  public Transform itemParent;

  public float grabTriggerDuration = 1.0f;

  public AnimationCurve upCurve;
  public AnimationCurve downCurve;

  public ParticleSystem pickUpParticle;

  public UFO ufo;

  public AudioSource grabAudio;
  public AudioSource magnetAudio;
  public AudioSource openAudio;
  public AudioSource laserAudio;

  public CraneGrabPlayer grabPlayer;

  /// <summary>
  /// Added to the prize hit height in DetermineHeight so the lowered claw stops above the prize.
  /// </summary>
  [SerializeField] protected float grabOffset = 0.5f;

  /// <summary>
  /// The UFO turns red while the magnet is on and green when it is off. The base implementation
  /// runs last.
  /// </summary>
  public override void ActivateMagnet(bool enabled) {
    if(enabled) {
      if(ufo != null) {
        ufo.AnimateColor(Color.red, 0.1f);
      }

      Grid.soundManager.PlaySingle(magnetAudio, "uc_magnet", 0.5f, true);
    } else {
      if(ufo != null) {
        ufo.AnimateColor(Color.green, 0.2f);
      }
      magnetAudio.Stop();
    }

    base.ActivateMagnet(enabled);
  }

  public override void ActivateRays(bool isEnabled) {
    // Without a particle system the laser sound is skipped as well.
    if(!pickUpParticle) { return; }
    if(isEnabled) {
      pickUpParticle.Play();
      Grid.soundManager.PlaySingle(laserAudio, "uc_laser", 0.5f, true);
    } else {
      pickUpParticle.Stop();
      laserAudio.Stop();
    }
  }

  public HingeJoint[] clawHinges;

  public float closeTargetVelocity = 500.0f;
  public float closeForce = 2000.0f;
  public float closeDuration = 1.0f;

  public float openTargetVelocity = 100.0f;
  public float openForce = 200.0f;
  public float openDuration = 1.0f;

  public bool useLock = true;
  public float breakForce = 200.0f;

  void Awake() {
    // Built in Awake so every set exists before Start wires the forwarders that index into it.
    colliderSets = new List<HashSet<Collider>>();

    for(int index = 0; index < grabColliders.Count; index++) {

      colliderSets.Add(new HashSet<Collider>());
    }
  }

  void Start() {
    foreach(Collider collider in grabColliders) {

      CollisionForwarder forwarder = collider.GetComponent<CollisionForwarder>();

      // IndexOf returns the first match, so a collider listed twice gets its first index.
      forwarder.index = grabColliders.IndexOf(collider);
      forwarder.collisionDelegate = this;
    }

    Initialize();
  }

  /// <summary>
  /// Restores gravity on the joined body and moves it under itemParent. OpenClawCoroutine destroys
  /// the joint afterwards.
  /// </summary>
  public void ReleaseGrab() {
    if(magnetJoint != null) {
      magnetJoint.connectedBody.useGravity = true;
      magnetJoint.connectedBody.transform.SetParent(itemParent);
    }
  }

  /// <summary>
  /// The isOpen guard stops repeated calls from restarting the close. The coroutine handle is not
  /// kept, so StopMovement does not cancel it.
  /// </summary>
  public override void CloseClaw(Action onComplete = null) {
    if(isOpen) {
      isOpen = false;

      StartCoroutine(CloseClawCoroutine(onComplete));
    }
  }

  protected IEnumerator CloseClawCoroutine(Action onComplete = null) {
    Grid.soundManager.PlaySingle(openAudio, "uc_claw_open", 1.0f);

    foreach(HingeJoint joint in clawHinges) {
      // JointMotor is a struct, so the copy is edited and then assigned back to the joint.
      JointMotor motor = joint.motor;
      motor.targetVelocity = closeTargetVelocity;
      motor.force = closeForce;

      joint.motor = motor;
      joint.useLimits = true;
    }

    // onComplete fires after the fixed closeDuration, whether or not the fingers have actually
    // closed.
    yield return new WaitForSeconds(closeDuration);

    if(onComplete != null) { onComplete(); }
  }

  public override void OpenClaw(Action onComplete = null, bool useFast = false) {

    if(!isOpen) {

      isOpen = true;

      if(useFast) {
        StartCoroutine(OpenClawCoroutine(onComplete, fastOpenDuration));
      } else {
        StartCoroutine(OpenClawCoroutine(onComplete, openDuration));
      }
    }
  }

  /// <summary>
  /// The parameter hides the field of the same name, so the fast duration passed by OpenClaw is the
  /// one used. The sound and motors start after a 0.5 s delay.
  /// </summary>
  protected IEnumerator OpenClawCoroutine(Action onComplete, float openDuration) {
    yield return new WaitForSeconds(0.5f);

    Grid.soundManager.PlaySingle(openAudio, "uc_claw_open", 1.0f);

    foreach(HingeJoint joint in clawHinges) {
      JointMotor motor = joint.motor;
      motor.targetVelocity = openTargetVelocity;
      motor.force = openForce;

      joint.motor = motor;
      joint.useLimits = true;
    }

    ReleaseGrab();

    if(magnetJoint != null) {
      Destroy(magnetJoint);
    }

    yield return new WaitForSeconds(openDuration);

    if(onComplete != null) { onComplete(); }
  }

  /// <summary>
  /// The third parameter is a duration here. Progress rises by fixedDeltaTime / duration each step
  /// and is eased by upCurve or downCurve. For example, 2 s with a 0.02 step gives 0.01 per step,
  /// about 100 steps. When going up, grabPlayer.DidBeginRoute fires once, after grabTriggerDuration
  /// seconds.
  /// </summary>
  protected override IEnumerator GrabRoutine(float startValue, float targetValue, float duration, Action callback) {
    Grid.soundManager.PlaySingle(grabAudio, "uc_claw_grab", 1.0f, true);

    bool hasTriggered = false;
    bool isGoingUp = startValue < targetValue;
    float waitTime = grabTriggerDuration;

    float currentValue = startValue;

    Vector3 startVector = armObj.transform.position;
    startVector.y = startValue;

    Vector3 endVector = armObj.transform.position;
    endVector.y = targetValue;

    float speedMult = 1.0f / duration;

    float progress = 0;
    // The last eased value may fall short of 1, so the y target is set exactly after the loop.
    while(progress <= 1.0f) {
      float smoothedProgress;
      if(isGoingUp) {
        smoothedProgress = upCurve.Evaluate(progress);
      } else {
        smoothedProgress = downCurve.Evaluate(progress);
      }

      armObj.transform.position = Vector3.Lerp(startVector, endVector, smoothedProgress);

      waitTime -= Time.fixedDeltaTime;
      if(isGoingUp && waitTime < 0 && !hasTriggered) {
        hasTriggered = true;
        grabPlayer.DidBeginRoute();
      }

      yield return new WaitForFixedUpdate();
      progress += (speedMult * Time.fixedDeltaTime);
    }

    Vector3 currentPosition = armObj.transform.position;
    currentPosition.y = targetValue;
    armObj.transform.position = currentPosition;

    grabAudio.Stop();
    grabRoutine = null;

    if(callback != null) { callback(); }
  }

  /// <summary>
  /// Casts down from rayStart for up to 100 units against the Prize layer. A CraneFloor hit or a
  /// miss gives the base height. Any other hit gives the higher of the base height and hit y plus
  /// grabOffset: with a base of 1, a hit at 1.2 and an offset of 0.5, the result is 1.7.
  /// </summary>
  protected override float DetermineHeight() {
    RaycastHit rayhit;
    Ray downRay = new Ray(rayStart.transform.position, Vector3.down);
    float superHeight = base.DetermineHeight();

    if(Physics.Raycast(downRay, out rayhit, 100f, LayerMask.GetMask("Prize"))) {

      if(rayhit.collider.tag == "CraneFloor") {
        Debug.DrawRay(downRay.origin, downRay.direction * 1000.0f, Color.red, 5.0f);
        return superHeight;
      }

      Debug.DrawRay(downRay.origin, downRay.direction * rayhit.distance, Color.blue, 10.0f);
      return Mathf.Max(superHeight, rayhit.point.y + grabOffset);

    }

    return base.DetermineHeight();
  }

  public void OnColliderTriggerEnter(CollisionPair pair) {
    // pair.index is the list position that Start assigned to that collider's forwarder.
    colliderSets[pair.index].Add(pair.target);
  }

  public void OnColliderTriggerExit(CollisionPair pair) {
    colliderSets[pair.index].Remove(pair.target);
  }

  public void OnColliderTriggerStay(CollisionPair pair) {
  }

  public MeshRenderer previousObject;

  public void Highlight(MeshRenderer renderer) {
    if(renderer != null) {
      foreach(Material mat in renderer.materials) {
        mat.EnableKeyword("_EMISSION");
        mat.SetColor("_EmissionColor", Color.blue);
      }
    }
  }

  public void RemoveHighlight(MeshRenderer renderer) {
    if(renderer != null) {
      foreach(Material mat in renderer.materials) {
        mat.DisableKeyword("_EMISSION");
        mat.SetColor("_EmissionColor", Color.black);
      }
    }
  }

  /// <summary>
  /// Every frame, sphere-casts with radius 0.5 down onto the Prize and Coin layers. When the
  /// renderer hit changes, it moves the blue emission to the new one. With no hit, or a hit object
  /// without a MeshRenderer, the previous object is unhighlighted.
  /// </summary>
  public IEnumerator Highlight() {
    while(true) {
      Ray ray = new Ray(rayStart.transform.position, Vector3.down);
      RaycastHit rayhit;

      if(Physics.SphereCast(ray, 0.5f, out rayhit, 100.0f, LayerMask.GetMask("Prize", "Coin"))) {
        MeshRenderer newRenderObject = rayhit.collider.gameObject.GetComponent<MeshRenderer>();

        if(previousObject != newRenderObject) {
          RemoveHighlight(previousObject);

          previousObject = null;
          previousObject = newRenderObject;

          Highlight(previousObject);
        }
      } else {
        RemoveHighlight(previousObject);
        previousObject = null;
      }

      yield return null;
    }
  }

  public Coroutine highlightRoutine;

  /// <summary>
  /// The null check stops a second highlight coroutine from starting. Disabling stops it and clears
  /// the current highlight.
  /// </summary>
  public virtual void EnableHighlight(bool enabled) {
    if(enabled) {
      if(highlightRoutine == null) {
        highlightRoutine = StartCoroutine(Highlight());
      }
    } else {
      StopCoroutine(highlightRoutine);
      highlightRoutine = null;

      RemoveHighlight(previousObject);
      previousObject = null;
    }
  }
}
