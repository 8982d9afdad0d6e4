// Stand-in for UnityEngine's physics and camera: bodies, colliders and joints keep their fields (nothing falls or collides here;
// the host sends collision and trigger messages); raycasts are tested against the axis-aligned bounds of enabled colliders,
// and Camera turns screen points into rays and world points from its transform, projection and the screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// The position is set at once here; in Unity, MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>World bounds: a unit box through the transform's position and scale (rotation is not applied).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(Vector3.zero), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    /// <summary>What OnCollisionEnter receives; the host builds it when it sends a collision.</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody?.gameObject; } }
        public Collision(Collider collider) { this.collider = collider; rigidbody = collider.attachedRigidbody; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }
    public class FixedJoint : Joint { }
    public struct JointMotor { public float targetVelocity { get; set; } public float force { get; set; } }
    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public JointMotor motor { get; set; }
    }


    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask, float radius)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (!c.enabled) continue;
                    Bounds b = c.bounds;
                    if (radius > 0f) b.Expand(radius * 2f);
                    if (b.IntersectRay(ray, out float d) && d <= maxDistance)
                        yield return new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(ray, maxDistance, layerMask, 0f).OrderBy(h => h.distance).ToArray();
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = Hits(ray, maxDistance, layerMask, radius).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// This is read-only here and is always the whole screen's width over height, or 1 when the
        /// height is 0. In Unity, aspect can be set and follows the camera's pixel rect.
        /// </summary>
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        Vector3 ViewportOffset(Vector3 screen, out float halfW, out float halfH)
        {
            float nx = screen.x / Screen.width * 2f - 1f, ny = screen.y / Screen.height * 2f - 1f;
            if (orthographic) { halfH = orthographicSize; halfW = halfH * aspect; }
            else { halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); halfW = halfH * aspect; }
            return new Vector3(nx * halfW, ny * halfH, 0f);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = ViewportOffset(position, out float hw, out float hh);
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(o.x, o.y, 0f), transform.forward);
            // The ray starts at the camera's position, not on the near clip plane as in Unity, so
            // colliders closer than nearClipPlane are hit here.
            return new Ray(transform.position, transform.rotation * new Vector3(o.x, o.y, 1f));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 o = ViewportOffset(position, out float hw, out float hh);
            if (orthographic) return transform.position + transform.rotation * new Vector3(o.x, o.y, position.z);
            return transform.position + transform.rotation * new Vector3(o.x * position.z, o.y * position.z, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfW = halfH * aspect;
            float nx = halfW == 0f ? 0f : local.x / halfW, ny = halfH == 0f ? 0f : local.y / halfH;
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
