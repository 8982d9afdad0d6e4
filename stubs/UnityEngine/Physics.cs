// Stand-in for UnityEngine's physics and camera: bodies, colliders and joints keep their fields (nothing falls or collides here;
// the host sends collision and trigger messages); raycasts are tested against the axis-aligned bounds of enabled colliders,
// and Camera turns screen points into rays and world points from its transform, projection and the screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        bool _sleeping;
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass <= 0f ? 1f : mass;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / m * Time.fixedDeltaTime; break;
            }
            _sleeping = false;
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += torque / (mass <= 0f ? 1f : mass); }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 dir = transform.position - position;
            if (dir.magnitude <= radius) AddForce(dir.normalized * force, mode);
        }
        public void Sleep() { _sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { _sleeping = false; }
        public bool IsSleeping() { return _sleeping; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Material material { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>World bounds: the local box through the transform's position and scale (rotation is not applied).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = LocalSize();
                return new Bounds(transform.TransformPoint(LocalCenter()), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
        internal virtual Vector3 LocalCenter() { return Vector3.zero; }
        internal virtual Vector3 LocalSize() { return Vector3.one; }
        public Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter() { return center; }
        internal override Vector3 LocalSize() { return size; }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter() { return center; }
        internal override Vector3 LocalSize() { return Vector3.one * radius * 2f; }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 LocalCenter() { return center; }
        internal override Vector3 LocalSize() { return new Vector3(radius * 2f, height, radius * 2f); }
    }
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    /// <summary>What OnCollisionEnter receives; the host builds it when it sends a collision.</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody?.gameObject; } }
        public Transform transform { get { return gameObject?.transform; } }
        public Collision() { }
        public Collision(Collider collider) { this.collider = collider; rigidbody = collider.attachedRigidbody; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider?.transform; } }
        public Rigidbody rigidbody { get { return collider?.attachedRigidbody; } }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public bool enableCollision { get; set; }
    }
    public class FixedJoint : Joint { }
    public struct JointLimits { public float min { get; set; } public float max { get; set; } public float bounciness { get; set; } }
    public struct JointMotor { public float targetVelocity { get; set; } public float force { get; set; } public bool freeSpin { get; set; } }
    public struct JointSpring { public float spring; public float damper; public float targetPosition; }
    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public bool useMotor { get; set; }
        public bool useSpring { get; set; }
        public JointLimits limits { get; set; }
        public JointMotor motor { get; set; }
        public JointSpring spring { get; set; }
        public float angle { get; set; }
        public float velocity { get; set; }
    }
    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }


    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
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
                        yield return new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
                }
            }
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray, out RaycastHit hit, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask);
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
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask);
        }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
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
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, 0f)); }
    }
}
