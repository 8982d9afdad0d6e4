/*
 * A Unity component with an empty Awake hook, so it currently does nothing.
 */
using UnityEngine;

namespace Lanretor.PlayFab
{
    public class PlayFabPlayerData : MonoBehaviour 
    {
        public void Awake()
        {

            
        }
    }
}
