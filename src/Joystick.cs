/*
 * Turns a drag on the stick into two factors. The drag's offset from the press point is divided by
 * radius and clamped to length 1, so a 50-pixel drag to the right with radius 100 gives Horizontal
 * 0.5 and Vertical 0. Releasing sets both to zero, and listeners hear each drag and each release.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

// An on-screen stick: dragging from where it was pressed gives the horizontal and vertical factors, each -1 to 1
public class Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler {
  public float radius = 100.0f;

  float horizontal;
  float vertical;

  Action _onUseJoystick;
  Action _onReleaseJoystick;

  public event Action OnUseJoystick {
    add {
      // Removing the handler before adding it keeps one handler from being added twice, so it
      // fires once per drag.
      _onUseJoystick -= value;
      _onUseJoystick += value;
    }
    remove {
      _onUseJoystick -= value;
    }
  }

  public event Action OnReleaseJoystick {
    add {
      _onReleaseJoystick -= value;
      _onReleaseJoystick += value;
    }
    remove {
      _onReleaseJoystick -= value;
    }
  }

  public float Horizontal {
    get { return horizontal; }
  }

  public float Vertical {
    get { return vertical; }
  }

  public void OnDrag(PointerEventData eventData) {
    Vector3 offset = Vector3.ClampMagnitude((eventData.position - eventData.pressPosition) * (1.0f / radius), 1.0f);
    horizontal = offset.x;
    vertical = offset.y;

    if(_onUseJoystick != null) { _onUseJoystick(); }
  }

  public void OnPointerUp(PointerEventData eventData) {
    horizontal = 0;
    vertical = 0;

    if(_onReleaseJoystick != null) { _onReleaseJoystick(); }
  }
}
