/*
 * The machine's on-screen button. It forwards a pointer down as the hold event and a pointer up as
 * the release event, and each event skips duplicate subscriptions. SetState swaps the sprite to
 * show what the next hold will do.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The machine's button: held and released by the player, showing what the next hold does
public class CraneButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
  public enum CraneButtonState {
    Forward,
    Right,
    Grab
  }

  public Image image;
  public Sprite[] stateSprites;

  Action _onHold;
  Action _onRelease;

  public event Action OnHold {
    add {
      _onHold -= value;
      _onHold += value;
    }
    remove {
      _onHold -= value;
    }
  }

  public event Action OnRelease {
    add {
      _onRelease -= value;
      _onRelease += value;
    }
    remove {
      _onRelease -= value;
    }
  }

  public void SetState(CraneButtonState state) {
    // The sprite index is the enum's value (Forward 0, Right 1, Grab 2), so stateSprites needs
    // these three in that order.
    image.sprite = stateSprites[(int)state];
  }

  public void OnPointerDown(PointerEventData eventData) {
    if(_onHold != null) { _onHold(); }
  }

  public void OnPointerUp(PointerEventData eventData) {
    if(_onRelease != null) { _onRelease(); }
  }
}
