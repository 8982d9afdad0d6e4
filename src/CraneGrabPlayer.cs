using System;
using UnityEngine;

// Told by the claw when, on its way up, the grabbed prize begins its route to the drop
public class CraneGrabPlayer : MonoBehaviour {
  Action _onBeginRoute;

  public event Action OnBeginRoute {
    add {
      _onBeginRoute -= value;
      _onBeginRoute += value;
    }
    remove {
      _onBeginRoute -= value;
    }
  }

  public void DidBeginRoute() {
    if(_onBeginRoute != null) { _onBeginRoute(); }
  }
}
