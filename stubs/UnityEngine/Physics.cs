// Stand-in for Unity's 2D physics, enough for the game's triggers: circle colliders; pairs that begin to overlap
// get OnTriggerEnter2D on both sides each frame; OverlapCircleAll and RaycastAll test the same colliders.
// 3D colliders are boxes of a given size around their object, for the ray casts that find UI widgets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual float WorldRadius { get { return 0f; } }

        internal Vector3 WorldCenter { get { Vector3 c = transform.position; c.z = 0f; return c; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Colliders()
        {
            return Runtime.ActiveComponents<Collider2D>().Where(c => c.Live).ToList();
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            float r = a.WorldRadius + b.WorldRadius;
            return (a.WorldCenter - b.WorldCenter).sqrMagnitude <= r * r;
        }

        /// <summary>Sends OnTriggerEnter2D to both sides of each pair that began to overlap since the last frame.</summary>
        internal static void Step()
        {
            List<Collider2D> all = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.m_GameObject == b.m_GameObject || !Overlap(a, b)) continue;
                    touching.Add((a, b));
                    // Only OnTriggerEnter2D is sent, to any overlapping pair on different objects,
                    // unlike Unity, which also sends OnTriggerStay2D and OnTriggerExit2D.
                    if (s_Touching.Contains((a, b))) continue;
                    foreach (MonoBehaviour m in a.m_GameObject.GetComponents<MonoBehaviour>()) if (a.Live && b.Live) Runtime.Send(m, "OnTriggerEnter2D", b);
                    foreach (MonoBehaviour m in b.m_GameObject.GetComponents<MonoBehaviour>()) if (a.Live && b.Live) Runtime.Send(m, "OnTriggerEnter2D", a);
                }
            s_Touching = touching;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Colliders().Where(c => (c.WorldCenter - (Vector3)point).magnitude <= radius + c.WorldRadius).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector3 d = ((Vector3)direction).normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders().Where(c => (layerMask & (1 << c.m_GameObject.m_Layer)) != 0))
            {
                Vector3 to = c.WorldCenter - (Vector3)origin;
                float along = Vector3.Dot(to, d);
                float r = c.WorldRadius;
                float off2 = to.sqrMagnitude - along * along;
                if (off2 > r * r) continue;
                float enter = along - Mathf.Sqrt(r * r - off2);
                if (enter < -2f * r || enter > distance) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = Mathf.Max(0f, enter) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The boxes that the ray enters within the distance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Runtime.ActiveComponents<Collider>())
            {
                if (!c.enabled) continue;
                Vector3 center = c.transform.position, s = c.transform.lossyScale;
                float[] o = { origin.x - center.x, origin.y - center.y, origin.z - center.z };
                float[] d = { direction.x, direction.y, direction.z };
                float[] half = { Mathf.Abs(c.size.x * s.x) / 2f, Mathf.Abs(c.size.y * s.y) / 2f, Mathf.Abs(c.size.z * s.z) / 2f };
                float enter = 0f, exit = maxDistance;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (d[i] == 0f) { if (Mathf.Abs(o[i]) > half[i]) exit = -1f; continue; }
                    // Distances come out in multiples of the direction's length because it is not
                    // normalized, unlike Unity, which normalizes the direction first.
                    float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                // A box that holds the origin is hit at distance 0, unlike Unity, whose 3D ray
                // casts miss colliders they start inside.
                if (enter <= exit) hits.Add(new RaycastHit { collider = c, distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
