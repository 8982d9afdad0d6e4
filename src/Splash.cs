/*
 * Controls the splash scene. It sets the frame rate, waits for the sync-manager init event, and
 * loads "_MainMenu" loadTime seconds later. SelectSplashClip chooses a logo video file from the
 * screen's shape and its short side.
 */
using UnityEngine;
using System.Collections;
using Lanretor.Util;

public class Splash : MonoBehaviour
{
    public GameObject splashImage;
    public Color bgColor;

    public const string SPLASH_CLIP_3_4_SD = "Zalrora_Lanretor_Logo_600x800.mp4";
    public const string SPLASH_CLIP_3_4_HD = "Zalrora_Lanretor_Logo_1200x1600.mp4";
    public const string SPLASH_CLIP_9_16_SD = "Zalrora_Lanretor_Logo_360x640.mp4";
    public const string SPLASH_CLIP_9_16_HD = "Zalrora_Lanretor_Logo_1280x720.mp4";

    public const float ASPECT_RATIO_3_4 = 0.75f;
    public const float ASPECT_RATIO_9_16 = 0.56f;

    public float loadTime = 4f;

    IEnumerator Start()
    {
        // targetFrameRate is global, so the 30 fps cap stays in effect after the splash scene too.
        Application.targetFrameRate = 30;
        yield return null;
    }

    private void OnEnable()
    {
        SingletonBehaviour<EventManager>.Instance.AddListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnDisable()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnInitUserData(OnSyncManagerInitEvent aEvent)
    {
        // Invoke looks the method up by its string name, so renaming LoadMainMenu breaks this
        // without a compile error. Each init event schedules one more load.
        Invoke("LoadMainMenu", loadTime);
    }

    private string SelectSplashClip()
    {
        // Works the same in either orientation by treating the short side as width and the long
        // side as height. For 1536x2048 the ratio is about 1.333, inside (1.222, 1.5], and the
        // short side is at least 1200, so the 3:4 HD clip is chosen. For 1080x1920 the ratio is
        // about 1.778, so the 9:16 branch runs and 1080 ≥ 720 selects HD.
        float width = Mathf.Min(Screen.width, Screen.height);
        float height = Mathf.Max(Screen.width, Screen.height);
        float screenAspectRatio = height/width;

        if (1.222f < screenAspectRatio && screenAspectRatio <= 1.5f)   // aspect ration 3:4
        {
            if (width >= 1200)
                return SPLASH_CLIP_3_4_HD;
            else
                return SPLASH_CLIP_3_4_SD;
        }
        else
        {
            if (width >= 720)
                return SPLASH_CLIP_9_16_HD;
            else
                return SPLASH_CLIP_9_16_SD;
        }
    }

    private void LoadMainMenu()
    {
        // LoadScene by name needs the scene to be listed in the build settings.
        UnityEngine.SceneManagement.SceneManager.LoadScene("_MainMenu");
    }
}
