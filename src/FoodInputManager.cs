/*
 * Routes joystick and button input for a claw that moves freely in x and z. In the Moving phase,
 * using the joystick steers the claw and releasing the joystick stops it. Releasing the button
 * stops the claw, switches to Grab and reports CraneMachinePhase.Open to the registered handler.
 * ResetState returns to Moving and points the camera at the claw centre.
 */
using UnityEngine;

public class FoodInputManager : CraneInputManager {

  public enum InputPhase {
    Moving,
    Grab
  }

  public Joystick joystick;
  public Claw claw;
  public CameraLookAt lookAt;
  InputPhase cranePhase;

  protected override void Initialize() {
    joystick.OnUseJoystick += DidSteerClaw;
    joystick.OnReleaseJoystick += DidReleaseClaw;

    ResetState();
  }

  public override void ResetState() {
    cranePhase = InputPhase.Moving;
    lookAt.targetTransform = claw.clawCenter;
  }

  public override void DidHoldButton() {

  }

  public override void DidReleaseButton() {
    // After the switch to Grab, later button and joystick events do nothing until ResetState runs.
    if(cranePhase == InputPhase.Moving) {
      claw.StopMovement();
      cranePhase = InputPhase.Grab;
      if(_onHandleInput != null) { _onHandleInput(CraneMachinePhase.Open); }
    }
  }

  public void DidSteerClaw() {
    if(cranePhase == InputPhase.Moving) {
      claw.AnimateFreeAxis(joystick.Horizontal, joystick.Vertical, 3f);
    }
  }

  public void DidReleaseClaw() {
    if(cranePhase == InputPhase.Moving) {
      claw.StopMovement();
    }
  }

  public override CraneButton.CraneButtonState GetCraneButtonState() {
    return CraneButton.CraneButtonState.Grab;
  }
}
