using UnityEngine;

// Holds the cloud save's place on the preload scene; the PlayFab sync manager does the syncing
public class CloudSyncManager : MonoBehaviour
{
}
