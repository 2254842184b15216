// Stand-in for the Unity engine's API: camera, 2D physics queries, renderers, particles, animator, audio, canvas (written for this project).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Orthographic only: the screen height spans 2 * orthographicSize world units around the camera position.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main => EngineLoop.Live().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public float aspect => (float)Screen.width / Screen.height;
        float Unit => orthographicSize / (Screen.height / 2f);
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / Unit + Screen.width / 2f, (w.y - c.y) / Unit + Screen.height / 2f, w.z - c.z);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    /// <summary>Queries test enabled colliders on active objects by their bounds.</summary>
    public static class Physics2D
    {
        static IEnumerable<Collider2D> Active() =>
            EngineLoop.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results)
        {
            var d = end - start;
            var hits = Active().Select(c => new { c, t = c.Enter(start, d) }).Where(h => h.t >= 0f).OrderBy(h => h.t).Take(results.Length).ToList();
            for (int i = 0; i < hits.Count; i++)
                results[i] = new RaycastHit2D { collider = hits[i].c };
            return hits.Count;
        }

        /// <summary>The collider that gets mouse events: nearest to the camera (lowest z), then highest sorting order, then latest created.</summary>
        internal static Collider2D MouseHit(Vector2 p) => Active().Where(c => c.OverlapPoint(p)).Select((c, i) => new { c, i })
            .OrderBy(h => h.c.transform.position.z).ThenByDescending(h => h.c.GetComponent<Renderer>()?.sortingOrder ?? 0).ThenByDescending(h => h.i)
            .Select(h => h.c).FirstOrDefault();
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public abstract Bounds bounds { get; }
        public bool OverlapPoint(Vector2 p) => Enter(p, Vector2.zero) >= 0f;

        internal float Enter(Vector2 a, Vector2 d)
        {
            var b = bounds;
            float t0 = 0f, t1 = 1f;
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? a.x : a.y, dd = axis == 0 ? d.x : d.y, mn = axis == 0 ? b.min.x : b.min.y, mx = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(dd) < 1e-9f) { if (p < mn || p > mx) return -1f; continue; }
                float u0 = (mn - p) / dd, u1 = (mx - p) / dd;
                t0 = Math.Max(t0, Math.Min(u0, u1)); t1 = Math.Min(t1, Math.Max(u0, u1));
                if (t0 > t1) return -1f;
            }
            return t0;
        }
        /// <summary>
        /// The box is scaled by lossyScale and placed by TransformPoint but never rotated, so a
        /// rotated object gets an upright box; Unity's collider bounds enclose the rotated shape.
        /// </summary>
        internal Bounds Box(Vector2 center, Vector2 size)
        {
            var s = transform.lossyScale;
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds => Box(offset, size);
    }

    /// <summary>Without points the shape is the sprite's rectangle (or a unit square).</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        public override Bounds bounds
        {
            get
            {
                if (points == null || points.Length == 0)
                {
                    var sr = GetComponent<SpriteRenderer>();
                    return sr != null && sr.sprite != null ? Box((Vector2)sr.sprite.bounds.center + offset, sr.sprite.bounds.size) : Box(offset, Vector2.one);
                }
                var b = new Bounds(transform.TransformPoint(points[0] + offset), Vector3.zero);
                foreach (var p in points) b.Encapsulate(transform.TransformPoint(p + offset));
                return b;
            }
        }
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var s = transform.lossyScale; var sb = sprite.bounds;
                // As with the colliders, the box ignores rotation, while Unity's renderer bounds
                // enclose the rotated sprite.
                return new Bounds(transform.TransformPoint(sb.center), new Vector3(Math.Abs(sb.size.x * s.x), Math.Abs(sb.size.y * s.y), Math.Abs(sb.size.z * s.z)));
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    /// <summary>Emits nothing; keeps Unity's timing: alive while playing and (looping or within duration + startLifetime, scaled by playbackSpeed).</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float m_Speed = 1f;
        public float duration = 5f, startDelay, startLifetime = 5f;
        public bool loop = true, playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] double elapsed, last;

        void Tick() { if (playing) elapsed += (Time.timeD - last) * m_Speed; last = Time.timeD; }
        bool Alive { get { Tick(); return playing && (loop || elapsed < startDelay + duration + startLifetime); } }
        internal override void Activated() { if (playOnAwake) { playing = true; elapsed = 0; last = Time.timeD; } }

        public float playbackSpeed { get => m_Speed; set { Tick(); m_Speed = value; } }
        public bool IsAlive(bool withChildren = true) => With(withChildren).Any(p => p.Alive);
        IEnumerable<ParticleSystem> With(bool children) => children ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    /// <summary>Plays nothing.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (var ch in name) h = (h ^ ch) * 16777619;
            return (int)h;
        }

        public void SetTrigger(int id) { }
        public void ResetTrigger(int id) { }
    }

    /// <summary>Logs what it is asked to play; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool muted;
        public bool mute { get => muted; set { if (muted != value) { muted = value; Log(value ? "Mute" : "Unmute", clip); } } }

        public void Play() { Log("Play", clip); }
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        /// <summary>
        /// The volumeScale argument is ignored in this stub.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Log("PlayOneShot", oneShot);
        void Log(string what, AudioClip c) =>
            Debug.Log(string.Format("AudioSource.{0} {1} on {2}{3}", what, c != null ? c.name : "(none)", name, mute ? " (muted)" : ""));
    }

    /// <summary>A root object with a Canvas spans the screen (see RectTransform.rect).</summary>
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public class CanvasRenderer : Component
    {
        [NonSerialized] float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
