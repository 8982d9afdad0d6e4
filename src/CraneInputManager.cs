using System;
using UnityEngine;

public enum CraneMachinePhase {
  Open
}

// Turns the player's input into the claw's moves; tells the machine when to run a phase
public abstract class CraneInputManager : MonoBehaviour {
  protected Action<CraneMachinePhase> _onHandleInput;

  public event Action<CraneMachinePhase> OnHandleInput {
    add {
      _onHandleInput -= value;
      _onHandleInput += value;
    }
    remove {
      _onHandleInput -= value;
    }
  }

  void Start() {
    Initialize();
  }

  protected abstract void Initialize();
  public abstract void ResetState();
  public abstract void DidHoldButton();
  public abstract void DidReleaseButton();
  public abstract CraneButton.CraneButtonState GetCraneButtonState();
}
