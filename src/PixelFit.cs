/*
 * Picks the camera's orthographic size from the screen aspect ratio on Awake, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
public class PixelFit : MonoBehaviour {
    private Camera camera;
    private float deviceWidth = 0.0f;       // Device Width (px)
    private float deviceHeight = 0.0f;      // Device Height (px)
    public float pixelsPerUnit = 1.0f;

    void Awake() {
        // The camera is cached here, so FitToPixelSize needs Awake to have run first.
        camera = GetComponent<Camera>();
        FitToPixelSize();
    }

    public void FitToPixelSize() {
        deviceWidth = Screen.width;
        deviceHeight = Screen.height;

        Debug.Log("DIMENSIONS (" + deviceWidth + "," + deviceHeight + ")");

        float screenRatio = (float) Screen.width / (float) Screen.height;

        // 1136x640 gives about 1.78, so size 2.5; 1024x768 gives 1.33 and portrait screens fall
        // below 1, so size 3.
        bool iPhoneMode = screenRatio > 1.4f;

        if (iPhoneMode) {
            camera.orthographicSize = (2.5f);
        } else {
            camera.orthographicSize = (3f);
        }

    }

    void Update() {

    }

}
