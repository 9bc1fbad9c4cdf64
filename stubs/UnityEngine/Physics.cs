// Stand-in for the Unity engine's physics: Rigidbody, the colliders, WheelCollider and Physics, plain holders with no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ForceMode also has Impulse (1) and VelocityChange (2), which this stub lacks; Change
    /// below treats Acceleration on its own and any other mode as Force.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5
    }

    // Keeps what is set. A force or torque changes the velocity as one physics step would
    // (nothing while kinematic); nothing moves the body by itself. position and rotation are
    // the transform's.
    public class Rigidbody : Component
    {
        private float bodyMass = 1f;

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public Vector3 centerOfMass { get; set; }

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = Math.Max(value, 1e-7f); }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.position + transform.rotation * centerOfMass; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // The velocity changes at once here, so it reads back changed right after the
                // call; Unity gathers the forces and applies them at the next physics step.
                velocity += Change(force, mode);
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                angularVelocity += Change(transform.rotation * new Vector3(x, y, z), mode);
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            AddForce(force, mode);
            Vector3 r = position - worldCenterOfMass;
            Vector3 torque = new Vector3(r.y * force.z - r.z * force.y, r.z * force.x - r.x * force.z, r.x * force.y - r.y * force.x);
            angularVelocity += Change(torque, mode);
        }

        public void MovePosition(Vector3 position)
        {
            // This moves the transform at once; Unity's MovePosition takes effect during the next
            // physics step.
            this.position = position;
        }

        /// <summary>
        /// Torques also go through here, so the angular velocity changes by torque times
        /// fixedDeltaTime divided by mass; Unity divides by the body's inertia tensor instead.
        /// </summary>
        private Vector3 Change(Vector3 amount, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            return mode == ForceMode.Acceleration ? amount * dt : amount * (dt / bodyMass);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelHit
    {
        public Vector3 point { get; set; }
    }

    // The wheel never turns and finds no ground hit; it stands on the ground only while a host or
    // test says so (isGrounded, settable in the stand-in only).
    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 1f;

        public float suspensionDistance { get; set; } = 0.1f;

        public JointSpring suspensionSpring { get; set; }

        public float brakeTorque { get; set; }

        public float rpm
        {
            get { return 0f; }
        }

        public bool isGrounded { get; set; }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            return false;
        }
    }

    // Collision messages come only when a host or test sends them; it builds the Collision
    // from the collider that was hit.
    public class Collision
    {
        private readonly Collider other;

        public Collision(Collider collider)
        {
            other = collider;
        }

        public Collider collider
        {
            get { return other; }
        }

        public GameObject gameObject
        {
            get
            {
                if (other == null)
                {
                    return null;
                }
                Rigidbody body = other.attachedRigidbody;
                return body != null ? body.gameObject : other.gameObject;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }
    }

    // Rays hit the nearest enabled box or sphere collider on the mask's layers that they enter
    // within the distance (the Ray form: every layer but Ignore Raycast), not one they start in;
    // OverlapSphere returns the enabled colliders on the mask's layers whose object lies within the
    // radius.
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float nearest = distance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                float t;
                Vector3 normal;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Cross(c, origin, direction, out t, out normal) && t <= nearest)
                {
                    nearest = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * t, normal = normal, distance = t, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, ~(1 << 2));
        }

        // Where the ray enters the collider's shape, worked out in the collider's own space.
        private static bool Cross(Collider c, Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Transform tr = c.transform;
            Vector3 o = tr.InverseTransformPoint(origin);
            Vector3 d = tr.InverseTransformPoint(origin + direction) - o;
            Vector3 center;
            Vector3 localNormal = Vector3.zero;
            BoxCollider box = c as BoxCollider;
            SphereCollider sphere = c as SphereCollider;
            if (box != null)
            {
                center = box.center;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float oa = Axis(o, axis), da = Axis(d, axis), half = Axis(box.size, axis) / 2f;
                    float lo = Axis(center, axis) - half, hi = Axis(center, axis) + half;
                    if (Math.Abs(da) < 1e-9f)
                    {
                        if (oa < lo || oa > hi)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                    if (t1 > t2)
                    {
                        float swap = t1; t1 = t2; t2 = swap;
                    }
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        localNormal = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
                        localNormal *= -Math.Sign(da);
                    }
                    tMax = Math.Min(tMax, t2);
                }
                if (tMin > tMax || tMin < 0f)
                {
                    return false;
                }
                t = tMin;
            }
            else if (sphere != null)
            {
                // The sphere is always centred on its object and tested in local space, so a
                // non-uniform scale turns it into an ellipsoid; Unity keeps it a sphere, scaled by
                // the largest axis of the scale.
                center = Vector3.zero;
                Vector3 m = o - center;
                float a = d.sqrMagnitude, b = m.x * d.x + m.y * d.y + m.z * d.z, k = m.sqrMagnitude - sphere.radius * sphere.radius;
                float disc = b * b - a * k;
                if (disc < 0f || a < 1e-12f)
                {
                    return false;
                }
                t = (-b - (float)Math.Sqrt(disc)) / a;
                if (t < 0f)
                {
                    return false;
                }
                localNormal = o + d * t - center;
            }
            else
            {
                return false;
            }
            normal = (tr.TransformPoint(center + localNormal) - tr.TransformPoint(center)).normalized;
            return true;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        /// <summary>
        /// Unity tests each collider's shape against the sphere, so a large collider whose surface
        /// reaches into it counts even when its object's position lies outside; here only that
        /// position is measured.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                    && Vector3.Distance(c.transform.position, position) <= radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}
