using UnityEngine;

// Signs the player in to Game Center / Google Play Games, where scores and achievements are reported
public class GameCenterController : MonoBehaviour
{
    void Start()
    {
        Social.localUser.Authenticate(OnAuthenticated);
    }

    void OnAuthenticated(bool success)
    {
        Debug.Log("Social sign in: " + success);
    }
}
