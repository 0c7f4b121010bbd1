// A plain stand-in for the Unity engine, which cannot be had here: 2D physics with boxes only, no
// solver. Bodies fall and move by their velocity, are pushed out of colliders that have no body,
// and scripts hear OnCollisionEnter2D when two colliders start touching.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // The mass is 1: an impulse changes the velocity at once, a force over the frame.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public abstract class Collider2D : Component
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public override Bounds bounds => new Bounds { center = transform.position, size = size };
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        const float Contact = 0.01f;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Unlike Unity, whose third argument can undo this, a pair once ignored stays ignored in
        /// this stub.
        /// </summary>
        public static void IgnoreCollision(Collider2D a, Collider2D b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }

        /// <summary>
        /// The default mask here, -1, takes every layer. Unity's default leaves out the Ignore
        /// Raycast layer.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Distance(c.bounds, point) <= radius).ToArray();

        /// <summary>
        /// This stub takes no layer mask and hits every active collider. Unity's version accepts a
        /// mask, and by default skips the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) =>
            Object.FindObjectsOfType<Collider2D>()
                .Select(c => (collider: c, at: Entry(c.bounds, origin, direction.normalized, distance)))
                .Where(hit => hit.at >= 0f).OrderBy(hit => hit.at)
                .Select(hit => new RaycastHit2D { collider = hit.collider, distance = hit.at }).ToArray();

        static float Distance(Bounds b, Vector2 p)
        {
            float dx = Math.Max(Math.Abs(p.x - b.center.x) - b.size.x / 2, 0f), dy = Math.Max(Math.Abs(p.y - b.center.y) - b.size.y / 2, 0f);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        // Where along the ray it enters the box, or -1 when it misses within the distance.
        static float Entry(Bounds b, Vector2 o, Vector2 d, float distance)
        {
            float near = 0f, far = distance;
            return Slab(o.x, d.x, b.center.x, b.size.x / 2, ref near, ref far) && Slab(o.y, d.y, b.center.y, b.size.y / 2, ref near, ref far) ? near : -1f;
        }

        static bool Slab(float origin, float direction, float center, float half, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-6f)
                return Math.Abs(origin - center) <= half;
            float a = (center - half - origin) / direction, b = (center + half - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }

        /// <summary>
        /// Unlike Unity, bodies that meet each other are only reported, never pushed apart. Only a
        /// collider without a body pushes a body out, and OnCollisionEnter2D is the only collision
        /// message sent.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity += gravity * body.gravityScale * dt;
                body.position += body.velocity * dt;
            }
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var bodies = colliders.Select(c => c.GetComponent<Rigidbody2D>()).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = 0; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = bodies[i], bodyB = bodies[j];
                    // Each pair once, with a body on the first side.
                    if (bodyA == null || (bodyB != null && j <= i) || ignored.Contains((a, b)) || !Touch(a, b, bodyB == null ? bodyA : null))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        Tell(a, b, bodyB);
                        Tell(b, a, bodyA);
                    }
                }
            }
            touching = now;
        }

        // Whether the boxes touch; a body overlapping a box with no body is pushed out along the
        // shallower axis and stops along it.
        static bool Touch(Collider2D a, Collider2D b, Rigidbody2D push)
        {
            Bounds ba = a.bounds, bb = b.bounds;
            float dx = ba.center.x - bb.center.x, dy = ba.center.y - bb.center.y;
            float ox = (ba.size.x + bb.size.x) / 2 - Math.Abs(dx), oy = (ba.size.y + bb.size.y) / 2 - Math.Abs(dy);
            if (ox < -Contact || oy < -Contact)
                return false;
            if (push != null && ox > 0f && oy > 0f)
            {
                if (ox < oy)
                {
                    push.position += new Vector2(dx < 0f ? -ox : ox, 0f);
                    push.velocity.x = 0f;
                }
                else
                {
                    push.position += new Vector2(0f, dy < 0f ? -oy : oy);
                    push.velocity.y = 0f;
                }
            }
            return true;
        }

        static void Tell(Collider2D self, Collider2D other, Rigidbody2D otherBody)
        {
            var collision = new Collision2D { collider = other, rigidbody = otherBody };
            foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(script, "OnCollisionEnter2D", collision);
        }
    }
}
