/*
 * A Unity component whose Awake hook is empty, so it does nothing.
 */
using UnityEngine;

public class PlayFabPlayerDataField : MonoBehaviour
{
    public void Awake()
    {

    }
}
