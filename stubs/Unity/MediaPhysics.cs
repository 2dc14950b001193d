// Stand-in for Unity's physics (Rigidbody, ForceMode, Collision) with no solver: a pushed body
// (AddForce/AddTorque) tumbles and comes to rest restTime later (scaled time) in a random face-up
// orientation, each axis a multiple of 90 degrees (UnityEngine.Random, so a seed repeats), as a
// thrown cube does. A body moved by code (or woken) settles again restTime later as it lies.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // Only the type is used (the OnCollisionEnter parameter); nothing sends collisions.
    public class Collision { }

    public class Rigidbody : Component
    {
        // Stand-in only: seconds a disturbed body takes to come to rest.
        public static float restTime = 1f;

        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly System.Action tick = Tick;

        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        private bool sleeping = true;
        private bool tumbling;
        private float restAt;
        private Vector3 lastPosition;

        static Rigidbody() { Engine.OnReset += () => bodies.Clear(); }

        public bool IsSleeping() { return sleeping; }
        public void Sleep() { sleeping = true; tumbling = false; velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { Wake(false); }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force;
            Wake(true);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity += mode == ForceMode.Force || mode == ForceMode.Impulse ? torque / mass : torque;
            Wake(true);
        }

        void Awake() { lastPosition = transform.position; Track(); }

        private void Wake(bool push)
        {
            sleeping = false;
            tumbling |= push;
            restAt = Time.time + restTime;
            Track();
        }

        private void Track()
        {
            if (!bodies.Contains(this)) bodies.Add(this);
            Engine.OnFrame -= tick;
            Engine.OnFrame += tick;
        }

        private static void Tick()
        {
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody b in bodies.ToArray())
            {
                if (!b.gameObject.activeInHierarchy) continue;
                Vector3 p = b.transform.position;
                if (p != b.lastPosition && !b.isKinematic) b.Wake(false);
                b.lastPosition = p;
                if (!b.sleeping && Time.time >= b.restAt) b.Settle();
            }
        }

        // Lands on one of the six faces, turned a random quarter about the vertical.
        private void Settle()
        {
            if (tumbling)
            {
                int face = Random.Range(0, 6), yaw = Random.Range(0, 4) * 90;
                float x = face < 4 ? face * 90f : 0f, z = face == 4 ? 90f : face == 5 ? -90f : 0f;
                transform.rotation = Quaternion.Euler(x, yaw, z);
            }
            Sleep();
        }
    }
}
