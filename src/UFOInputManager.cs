/*
 * Runs a three-step button sequence. The first hold from Idle starts the claw sweeping along z,
 * the next starts x, and the third switches to Grab and reports CraneMachinePhase.Open to the
 * handler. Releasing the button during either sweep stops the claw. GetCraneButtonState maps each
 * phase to a button state.
 */
using UnityEngine;

public class UFOInputManager : CraneInputManager {

	public enum InputPhase {
  	Idle,
  	MoveX,
  	MoveZ,
  	Grab
  }

  InputPhase cranePhase;
  public Claw claw;


	protected override void Initialize() {
    ResetState();
	}

  public override void ResetState() {
    cranePhase = InputPhase.Idle;
  }

  public override void DidHoldButton() {
    if(cranePhase == InputPhase.Idle) {
      cranePhase = InputPhase.MoveZ;
      claw.AnimateZAxis();
    } else if(cranePhase == InputPhase.MoveZ) {
      cranePhase = InputPhase.MoveX;
      claw.AnimateXAxis();
    } else if(cranePhase == InputPhase.MoveX) {
      cranePhase = InputPhase.Grab;
      if(_onHandleInput != null) { _onHandleInput(CraneMachinePhase.Open); }
    }
  }

  public override void DidReleaseButton() {
    if(cranePhase == InputPhase.MoveX || cranePhase == InputPhase.MoveZ) {
  		claw.StopMovement();
  	}

  	if(_onHandleInput != null) {

    }
  }

  public override CraneButton.CraneButtonState GetCraneButtonState() {
    // Idle and Grab both fall to the default and return Forward.
    switch(cranePhase) {
      case InputPhase.MoveZ:
        return CraneButton.CraneButtonState.Right;
      case InputPhase.MoveX:
        return CraneButton.CraneButtonState.Grab;
      default:
        return CraneButton.CraneButtonState.Forward;
    }
  }
}
