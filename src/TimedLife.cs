/*
 * Destroys its GameObject duration seconds after Start, counted in scaled game time by
 * WaitForSeconds.
 */
using UnityEngine;
using System.Collections;

public class TimedLife : MonoBehaviour
{
    public float duration = 1.0f;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(duration);
        Destroy(this.gameObject);
    }
}
