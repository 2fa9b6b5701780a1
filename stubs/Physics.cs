// Stand-in for the Unity engine's physics (not the real one): box colliders found by raycasts,
// rigidbodies whose forces change their velocity, and wheels that keep what is set. No solver:
// no world gravity, no contacts, no movement of its own.
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Transform transform { get; internal set; }
    }

    // A box around its object, of the size that the host gives it (Host.Box).
    public class Collider : Component
    {
        internal Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision { }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        // The nearest box on a layer of the mask, skipping boxes that hold the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = default;
            bool found = false;
            Vector3 d = direction.normalized;
            float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
            foreach (var c in Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
                         .SelectMany(o => o.components.OfType<Collider>()))
            {
                // The box stays axis-aligned whatever the object's rotation, unlike Unity's
                // BoxCollider, which turns with its transform.
                Vector3 min = c.transform.position - c.size * 0.5f, max = c.transform.position + c.size * 0.5f;
                float near = 0, far = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = At(origin, i), di = At(d, i), lo = At(min, i), hi = At(max, i);
                    if (System.Math.Abs(di) < 1e-8f)
                    {
                        if (o < lo || o > hi) far = -1;
                        continue;
                    }
                    float t1 = (lo - o) / di, t2 = (hi - o) / di;
                    if (System.Math.Min(t1, t2) > near) { near = System.Math.Min(t1, t2); axis = i; }
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (axis < 0 || near > far) continue;
                found = true;
                maxDistance = near;
                float s = At(d, axis) > 0 ? -1 : 1;
                hitInfo = new RaycastHit
                {
                    point = origin + d * near,
                    normal = new Vector3(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0),
                    transform = c.transform
                };
            }
            return found;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public float mass { get; set; } = 1;

        /// <summary>
        /// This stub changes the velocity at once, where Unity applies the force during the next
        /// physics step; Unity's Acceleration and VelocityChange modes are absent here.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force * (1 / mass) * (mode == ForceMode.Impulse ? 1 : Engine.FixedStep);

        /// <summary>
        /// The position is ignored here, so no torque results, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public struct WheelHit
    {
        public Vector3 point { get; internal set; }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }

    public class WheelCollider : Component
    {
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1 };
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;

        /// <summary>
        /// This stub gives the wheel's own transform, with no suspension travel or spin, unlike
        /// Unity's wheel pose.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            bool grounded = Physics.Raycast(transform.position, -transform.up, out RaycastHit h, radius + suspensionDistance);
            hit = new WheelHit { point = h.point };
            return grounded;
        }
    }
}
