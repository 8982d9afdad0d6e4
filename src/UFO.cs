using System.Collections;
using UnityEngine;

// The UFO Catcher's saucer: its light fades to the colour the claw asks for
public class UFO : MonoBehaviour {
  public Light ufoLight;

  public void AnimateColor(Color color, float duration) {
    StopAllCoroutines();
    StartCoroutine(AnimateColorRoutine(ufoLight.color, color, duration));
  }

  IEnumerator AnimateColorRoutine(Color from, Color to, float duration) {
    for(float time = 0; time < duration; time += Time.deltaTime) {
      ufoLight.color = Color.Lerp(from, to, time / duration);
      yield return null;
    }
    ufoLight.color = to;
  }
}
