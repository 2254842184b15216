// Stand-in for the Unity engine's API: Resources, assets (text, textures, sprites, audio, materials) and JSON prefabs (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => Asset(f, systemTypeInstance)).FirstOrDefault(a => a != null);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { var one = Load<T>(path); return one != null ? new[] { one } : new T[0]; }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Asset(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// Loads synchronously and returns an already finished request; Unity's request can finish
        /// on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));
        /// <summary>
        /// Releases nothing, so loaded assets stay in the cache, where Unity unloads assets that
        /// are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new ResourceRequest(null);

        static Object Asset(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            Object a;
            switch (ext)
            {
                case ".meta": return null;
                case ".prefab":
                    if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
                    a = Cached(file, () => PrefabLoader.FromJson(File.ReadAllText(file))); break;
                case ".png": case ".jpg": case ".jpeg":
                    var tex = (Texture2D)Cached(file, () => { var t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(file)); return t; });
                    a = type == typeof(Sprite) ? Cached(file + "|sprite", () => Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f))) : tex;
                    break;
                // Audio clips, animator controllers and materials are empty objects; the file's
                // contents are never read, unlike Unity, which loads their data.
                case ".wav": case ".mp3": case ".ogg": a = Cached(file, () => new AudioClip()); break;
                case ".controller": a = Cached(file, () => new RuntimeAnimatorController()); break;
                case ".mat": a = Cached(file, () => new Material((Shader)null)); break;
                default: a = Cached(file, () => new TextAsset(File.ReadAllBytes(file))); break;
            }
            a.name = name;
            if (type.IsInstanceOfType(a)) return a;
            return a is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        static Object Cached(string key, Func<Object> make) => cache.TryGetValue(key, out var o) ? o : cache[key] = make();
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; isDone = true; progress = 1f; }
        public Object asset { get; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        internal TextAsset(byte[] bytes) { data = bytes; text = new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
        public string text { get; }
        public byte[] bytes => data ?? Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from PNG or JPEG data; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = ReadBigEndian(data, 16, 4); height = ReadBigEndian(data, 20, 4);
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
            {
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = ReadBigEndian(data, i + 5, 2); width = ReadBigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + ReadBigEndian(data, i + 2, 2);
            }
            return false;
        }
        static int ReadBigEndian(byte[] b, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | b[at + i]; return v; }
    }

    public sealed class Sprite : Object
    {
        Vector2 pivotN;
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((0.5f - pivotN.x) * rect.width, (0.5f - pivotN.y) * rect.height) / pixelsPerUnit, (Vector3)rect.size / pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivotN = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public sealed class AudioClip : Object { }

    public class RuntimeAnimatorController : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with that name, where Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, float> props = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) ? v : 0f;
    }

    /// <summary>
    /// Not Unity API: builds a prefab (an inactive template GameObject) from JSON. An object has a
    /// "name", optional "active", "tag", "layer", "children", and "components", each a "type" with
    /// field values; an object reference is "/path/in/prefab" or a Resources path.
    /// </summary>
    public static class PrefabLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static GameObject FromJson(string json)
        {
            using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                var pending = new List<KeyValuePair<Component, JsonElement>>();
                var root = Build(doc.RootElement, null, pending);
                // Field values are applied only after the whole tree exists, so a "/path"
                // reference can point at an object defined later in the file; a failing field is
                // logged and the remaining fields still load.
                foreach (var p in pending)
                    foreach (var prop in p.Value.EnumerateObject())
                    {
                        if (prop.Name == "type") continue;
                        try { Set(p.Key, prop.Name, prop.Value, root); }
                        catch (Exception e) { Debug.LogError(string.Format("Prefab {0}: {1}.{2}: {3}", root.name, p.Key.GetType().Name, prop.Name, e.Message)); }
                    }
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending)
        {
            var g = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true);
            if (e.TryGetProperty("active", out var a)) g.self = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tag)) g.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) g.layer = layer.GetInt32();
            if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            var listed = new List<Type>();
            if (e.TryGetProperty("components", out var cs))
                foreach (var ce in cs.EnumerateArray())
                {
                    var tn = ce.GetProperty("type").GetString();
                    var type = FindType(tn);
                    if (type == null) { Debug.LogError("Prefab: unknown component type " + tn); continue; }
                    pending.Add(new KeyValuePair<Component, JsonElement>(g.Attach(type, false), ce.Clone()));
                    listed.Add(type);
                }
            foreach (var t in listed) g.AddRequired(t);
            if (e.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Build(c, g.transform, pending);
            return g;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var engine = typeof(Object).Assembly;
            var all = AppDomain.CurrentDomain.GetAssemblies().Where(x => x == engine || x.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                .SelectMany(x => { try { return x.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(y => y != null).ToArray(); } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
            // A name without a dot is first looked up by short name among the engine assembly's
            // components; every name is then compared with full type names, nested '+' read as
            // '.'. Each result, a miss included, is cached.
            t = (name.Contains('.') ? null : all.FirstOrDefault(x => x.Assembly == engine && x.Name == name))
                ?? all.FirstOrDefault(x => x.FullName == name || x.FullName.Replace('+', '.') == name);
            return types[name] = t;
        }

        static void Set(object target, string key, JsonElement v, GameObject root)
        {
            var type = target.GetType();
            var prop = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == key && p.CanWrite && p.GetIndexParameters().Length == 0);
            if (prop != null) { prop.SetValue(target, Convert(v, prop.PropertyType, root)); return; }
            var field = Cloner.Fields(type).FirstOrDefault(f => f.Name == key);
            if (field == null) throw new MissingMemberException(type.Name, key);
            field.SetValue(target, Convert(v, field.FieldType, root));
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString(), true);
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Color) && v.ValueKind == JsonValueKind.String)
            {
                // A hex string is "#RRGGBB" or "#RRGGBBAA"; six digits get alpha FF, so "#FF0000"
                // gives opaque red (1, 0, 0, 1).
                var hex = v.GetString().TrimStart('#'); if (hex.Length == 6) hex += "FF";
                var c = Enumerable.Range(0, 4).Select(i => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f).ToArray();
                return new Color(c[0], c[1], c[2], c[3]);
            }
            var f = v.ValueKind == JsonValueKind.Array && t.IsValueType ? v.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;
            if (f != null)
            {
                float At(int i, float d = 0f) => i < f.Length ? f[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (t == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1f));
                if (t == typeof(Quaternion)) return Quaternion.Euler(At(0), At(1), At(2));
                if (t == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
                // Four numbers give a 2D box (center x, y, then size x, y); otherwise center x, y,
                // z then size x, y, z, with missing numbers read as 0.
                if (t == typeof(Bounds)) return f.Length == 4 ? new Bounds(new Vector3(f[0], f[1]), new Vector3(f[2], f[3])) : new Bounds(new Vector3(At(0), At(1), At(2)), new Vector3(At(3), At(4), At(5)));
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t == typeof(Sprite) && v.ValueKind == JsonValueKind.Object)
                {
                    int Num(string k, int d) => v.TryGetProperty(k, out var x) ? x.GetInt32() : d;
                    // An inline object makes a blank sprite over a new texture, 100 by 100 pixels
                    // at 100 pixels per unit unless the object gives other numbers.
                    var tex = new Texture2D(Num("width", 100), Num("height", 100)) { name = v.TryGetProperty("name", out var sn) ? sn.GetString() : "sprite" };
                    return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), Num("pixelsPerUnit", 100));
                }
                var s = v.GetString();
                if (!s.StartsWith("/"))
                {
                    var asset = Resources.Load(s, t);
                    if (asset == null) Debug.LogWarning(string.Format("Prefab {0}: resource not found: {1} ({2})", root.name, s, t.Name));
                    return asset;
                }
                var tr = root.transform;
                // The path starts below the root: "/Panel/Label" takes the root's first child
                // named Panel, then that child's first child named Label; a missing step leaves
                // null and throws.
                foreach (var part in s.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) tr = tr?.children.FirstOrDefault(c => c.name == part);
                if (tr == null) throw new ArgumentException("no object at " + s);
                return t == typeof(GameObject) ? tr.go : (object)tr.GetComponent(t);
            }
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                Array.Copy(items, arr, items.Length);
                return arr;
            }
            var o = Activator.CreateInstance(t, true);
            if (o is IList list)
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root));
            else
                foreach (var p in v.EnumerateObject()) Set(o, p.Name, p.Value, root);
            return o;
        }
    }
}
