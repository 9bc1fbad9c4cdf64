// Stand-in for the Unity engine's physics: Rigidbody, the colliders, WheelCollider and Physics, plain holders with no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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
            this.position = position;
        }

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

    // Nothing touches the ground: the wheel never turns and finds no ground hit.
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

        public bool isGrounded
        {
            get { return false; }
        }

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

    // Rays hit nothing; OverlapSphere returns the enabled colliders on the mask's layers whose
    // object lies within the radius.
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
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
