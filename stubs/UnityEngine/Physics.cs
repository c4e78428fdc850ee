// Stand-in for Unity's physics (UnityEngine.Collider, CharacterController, Rigidbody, Physics), no physics engine:
// every collider is an axis-aligned box of its transform's position and scale. Moving things stop on box tops
// below them; raycasts hit the nearest box they enter; trigger boxes report what overlaps them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal Vector3 min => transform.position - Half(transform);
        internal Vector3 max => transform.position + Half(transform);
        internal static Vector3 Half(Transform t) => new Vector3(Mathf.Abs(t.lossyScale.x), Mathf.Abs(t.lossyScale.y), Mathf.Abs(t.lossyScale.z)) / 2;

        internal static List<Collider> All() => Host.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
    }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Sideways and upward motion is never blocked here, only a downward step onto a box top.
        /// Unity's CharacterController also stops against walls and ceilings.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            var from = transform.position;
            transform.position = Physics.Land(transform, from, from + motion, out bool grounded);
            isGrounded = grounded;
            velocity = (transform.position - from) / Time.deltaTime;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        internal void Step(float dt)
        {
            velocity += Physics.gravity * dt;
            var from = transform.position;
            transform.position = Physics.Land(transform, from, from + velocity * dt, out bool grounded);
            if (grounded) velocity.y = 0;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider trigger, Collider other)> inside = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest box the ray enters within maxDistance; boxes it starts in are not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in Collider.All())
            {
                Vector3 lo = c.min, hi = c.max, o = ray.origin, d = ray.direction;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                foreach (var (from, step, low, high) in new[] { (o.x, d.x, lo.x, hi.x), (o.y, d.y, lo.y, hi.y), (o.z, d.z, lo.z, hi.z) })
                {
                    if (step == 0)
                    {
                        if (from < low || from > high) far = -1;
                        continue;
                    }
                    float t1 = (low - from) / step, t2 = (high - from) / step;
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near >= 0 && near <= far && near <= maxDistance && (hitInfo.transform == null || near < hitInfo.distance))
                    hitInfo = new RaycastHit { transform = c.transform, distance = near };
            }
            return hitInfo.transform != null;
        }

        /// <summary>Where a box moving from 'from' to 'to' ends: on the highest solid box top it comes down on.</summary>
        internal static Vector3 Land(Transform mover, Vector3 from, Vector3 to, out bool grounded)
        {
            grounded = false;
            var half = Collider.Half(mover);
            if (to.y > from.y) return to;
            foreach (var c in Collider.All().Where(c => !c.isTrigger && !c.transform.IsChildOf(mover)))
            {
                Vector3 min = c.min, max = c.max;
                float top = max.y;
                bool over = to.x + half.x > min.x && to.x - half.x < max.x && to.z + half.z > min.z && to.z - half.z < max.z;
                if (over && from.y - half.y >= top - 1e-3f && to.y - half.y <= top)
                {
                    to.y = top + half.y;
                    grounded = true;
                }
            }
            return to;
        }

        /// <summary>Sends OnTriggerEnter and OnTriggerExit to trigger boxes as other boxes come into them and leave.</summary>
        internal static void Triggers()
        {
            var all = Collider.All();
            // Any enabled box on an active object that overlaps a trigger counts, with no
            // Rigidbody involved. Unity sends trigger messages only when one of the pair has a
            // Rigidbody or CharacterController.
            var now = new HashSet<(Collider, Collider)>(
                from t in all where t.isTrigger
                from o in all where o != t && Overlap(t, o)
                select (t, o));
            foreach (var (t, o) in now.Except(inside).ToList()) Host.Send(t.gameObject, "OnTriggerEnter", o);
            foreach (var (t, o) in inside.Except(now).ToList()) if (t) Host.Send(t.gameObject, "OnTriggerExit", o);
            inside.Clear();
            inside.UnionWith(now);
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }
    }
}
