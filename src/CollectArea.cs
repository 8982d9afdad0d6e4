using System;
using UnityEngine;

// A trigger that takes the items falling into it
public class CollectArea<T> : MonoBehaviour where T : Component {
  Action<T> _onCollect;

  public event Action<T> OnCollect {
    add {
      _onCollect -= value;
      _onCollect += value;
    }
    remove {
      _onCollect -= value;
    }
  }

  void OnTriggerEnter(Collider other) {
    T item = other.GetComponentInParent<T>();
    if(item != null && _onCollect != null) { _onCollect(item); }
  }
}
