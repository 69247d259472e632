// Stand-in for the engine's built-in components, 2D physics and audio: renderers (visibility and
// OnBecameInvisible), CircleCollider2D, Physics2D raycasts and trigger enters, AudioSource,
// AudioMixer, ParticleSystem, and the asset types the game references. Nothing is drawn or heard:
// each keeps the values set on it and counts its Play calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool mute;
        public int playCount;
        public void Play() => playCount++;
    }

    public class ParticleSystem : Component
    {
        public int playCount;
        public void Play() => playCount++;
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
        [NonSerialized] bool visible;

        /// <summary>End of frame: visible when enabled, active and in the camera's view; leaving the view sends OnBecameInvisible.</summary>
        internal void CheckVisible(Camera cam)
        {
            Vector3 s = transform.lossyScale;
            bool now = enabled && gameObject.activeInHierarchy && cam != null
                && cam.InView(transform.position, 0.5f * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
            if (now) visible = true;
            else Hide();
        }

        /// <summary>A visible renderer that is disabled or deactivated sends OnBecameInvisible at once.</summary>
        internal void Hide()
        {
            if (!visible) return;
            visible = false;
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, "OnBecameInvisible");
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
        public int clearCount;
        public void Clear() => clearCount++;
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        /// <summary>Whether a collider that contains a ray's origin answers it (the engine's default is true).</summary>
        public static bool queriesStartInColliders = true;
        internal static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static List<CircleCollider2D> Colliders() => Object.FindObjectsOfType<CircleCollider2D>().ToList();

        /// <summary>The nearest collider that the ray meets, at any distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (CircleCollider2D c in Colliders())
            {
                Vector2 oc = origin - (Vector2)c.transform.position;
                float r = c.WorldRadius, b = oc.x * d.x + oc.y * d.y, q = oc.x * oc.x + oc.y * oc.y - r * r;
                float t;
                if (q <= 0) { if (!queriesStartInColliders) continue; t = 0; }
                else
                {
                    float disc = b * b - q;
                    if (disc < 0) continue;
                    t = -b - (float)Math.Sqrt(disc);
                    if (t < 0) continue;
                }
                if (t < best.distance) best = new RaycastHit2D { collider = c, distance = t, point = origin + d * t };
            }
            if (best.collider == null) best.distance = 0;
            return best;
        }

        /// <summary>After each FixedUpdate: pairs that overlap now and did not before get OnTriggerEnter2D on both sides.</summary>
        internal static void Step()
        {
            List<CircleCollider2D> all = Colliders();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (Vector2.Distance(all[i].transform.position, all[j].transform.position) < all[i].WorldRadius + all[j].WorldRadius)
                        now.Add((all[i], all[j]));
            var entered = now.Where(p => !contacts.Contains(p)).ToList();
            contacts = now;
            foreach (var (a, b) in entered)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        static void Enter(CircleCollider2D self, CircleCollider2D other)
        {
            foreach (MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (m.isActiveAndEnabled) Engine.Send(m, "OnTriggerEnter2D", other);
        }
    }

    public static class WWW
    {
        /// <summary>Form-encodes, as the engine does (a space becomes +).</summary>
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
