using UnityEngine;

namespace Bribedex {

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
public class AspectFit : Lanretor.Util.BaseBehaviour {
    public float targetAspect;
    public float unitHeight;
    public Color wireColor = Color.green;

    private float deviceWidth = 0.0f;       // Device Width (px)
    private float deviceHeight = 0.0f;      // Device Height (px)
    private float deviceAspect = 0.0f;      // Device Aspect (Width/Height)

    private float aspectWidth = 0.0f;       // Width of our Aspect presevervation rectangle
    private float aspectHeight = 0.0f;      // Height of our Aspect presevervation rectangle

    private float unitAspectWidth;          // Width of our Aspect presevervation rectangle (using units)
    private float unitAspectHeight;         // Height of our Aspect presevervation rectangle (using units)

    private float pixelsPerUnit;            // Contains the amount of Pixels Per Unit for the Camera

    // Reference Points on Camera View
    private Vector3 bottomLeft;
    private Vector3 bottomRight;
    private Vector3 bottomCenter;
    private Vector3 topLeft;
    private Vector3 topRight;
    private Vector3 topCenter;
    private Vector3 leftCenter;
    private Vector3 rightCenter;
    private Vector3 center;

    public float DeviceWidth {
        get { return deviceWidth; }
    }
    public float DeviceHeight {
        get { return deviceHeight; }
    }
    public float DeviceHeightInUnits {
        get { return deviceHeight / pixelsPerUnit; }
    }
    public float DeviceWidthInUnits {
        get { return deviceWidth / pixelsPerUnit; }
    }
    public float AspectWidth {
        get { return aspectWidth; }
    }
    public float AspectHeight {
        get { return aspectHeight; }
    }
    public float AspectWidthInUnits {
        get { return unitAspectWidth; }
    }
    public float AspectHeightInUnits {
        get { return unitAspectHeight; }
    }

    public Vector3 BottomLeft {
        get { return bottomLeft; }
    }

    public Vector3 BottomRight {
        get { return bottomRight; }
    }

    public Vector3 BottomCenter {
        get { return bottomCenter; }
    }

    public Vector3 TopLeft {
        get { return topLeft; }
    }

    public Vector3 TopRight {
        get { return topRight; }
    }

    public Vector3 TopCenter {
        get { return topCenter; }
    }

    public Vector3 LeftCenter {
        get { return leftCenter; }
    }

    public Vector3 RightCenter {
        get { return rightCenter; }
    }

    public Vector3 Center {
        get { return center; }
    }

    public float PixelsPerUnit {
        get { return pixelsPerUnit; }
    }

    void Awake() {
        FitToAspectRatio();
    }

    public void FitToAspectRatio() {
        deviceWidth = Screen.width;
        deviceHeight = Screen.height;
        deviceAspect = deviceWidth / deviceHeight;                  // Device Aspect (Width/Height)
        float scaleAspect = deviceAspect / targetAspect;            // Scale Applied to Height to Fit the Target Aspect (i.e How much Taller is our Target Aspect)
        aspectHeight = deviceHeight * scaleAspect;                  // Height of Area in Pixels

        Camera camera = GetComponent<Camera>();
        if (deviceHeight > aspectHeight) {
            pixelsPerUnit = aspectHeight / unitHeight;                  // Height is Limiting Factor, Aspect Rectangle occupies all device height
            float deviceHeightInUnits = deviceHeight / pixelsPerUnit;   // Device Height in Units (i.e if pixelPerUnit=100, then DeviceHeight=600 is 6 units)
            camera.orthographicSize = deviceHeightInUnits / 2.0f;       // Camera Orthographic Size to Fit our deviceHeight
        } else {
            pixelsPerUnit = deviceHeight / unitHeight;                  // Height of Device is less than our target aspect Height
                                                                        // we just use the whole device as is
            camera.orthographicSize = unitHeight / 2.0f;                // Set Orthosize to be equal to the number of units requested by
            // UnitHeight
            aspectHeight = deviceHeight;                                // WE just set the device height here as the target aspect is less than the device height
        }
        aspectWidth = targetAspect * aspectHeight;                      // Aspect Width by Ratio
        unitAspectWidth = aspectWidth / pixelsPerUnit;                  // Convert aspect width from pixels to units
        unitAspectHeight = aspectHeight / pixelsPerUnit;                // Convert aspect height from pixels to units

        float cx = camera.transform.position.x;
        float cy = camera.transform.position.y;
        float left = cx - unitAspectWidth / 2.0f;
        float right = cx + unitAspectWidth / 2.0f;
        float top = cy + unitAspectHeight / 2.0f;
        float bottom = cy - unitAspectHeight / 2.0f;

        bottomLeft = new Vector3(left, bottom, 0);
        bottomRight = new Vector3(right, bottom, 0);
        bottomCenter = new Vector3(cx, bottom, 0);
        topLeft = new Vector3(left, top, 0);
        topRight = new Vector3(right, top, 0);
        topCenter = new Vector3(cx, top, 0);
        leftCenter = new Vector3(left, cy, 0);
        rightCenter = new Vector3(right, cy, 0);
        center = new Vector3(cx, cy);
    }

    void Update() {

    }

    void OnDrawGizmos() {
        if (targetAspect > 0 && unitHeight > 0) {
            Camera camera = GetComponent<Camera>();
            Gizmos.color = wireColor;
            Matrix4x4 temp = Gizmos.matrix;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            if (camera.orthographic) {
                float spread = camera.farClipPlane - camera.nearClipPlane;
                float center = (camera.farClipPlane + camera.nearClipPlane) * 0.5f;
                Gizmos.DrawWireCube(new Vector3(0, 0, center),
                                    new Vector3(unitAspectWidth, unitAspectHeight, spread));
            } else {
                Gizmos.DrawFrustum(Vector3.zero,
                                   camera.fieldOfView,
                                   camera.farClipPlane,
                                   camera.nearClipPlane,
                                   camera.aspect);
            }

            Gizmos.matrix = temp;
        }
    }
}
}
