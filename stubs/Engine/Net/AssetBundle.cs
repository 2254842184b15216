// Stands in for UnityEngine.AssetBundle: a zip of "<name>.prefab" (prefab JSON) and "<name>.json|.txt" (TextAsset) entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(byte[] bytes)
        {
            using (var zip = new ZipArchive(new MemoryStream(bytes)))
            {
                foreach (var entry in zip.Entries.Where(e => e.Name != ""))
                {
                    var buffer = new MemoryStream();
                    using (var stream = entry.Open())
                    {
                        stream.CopyTo(buffer);
                    }
                    var textAsset = new TextAsset(buffer.ToArray()) { name = Path.GetFileNameWithoutExtension(entry.Name) };
                    var ext = Path.GetExtension(entry.Name).ToLowerInvariant();
                    if (ext == ".prefab")
                    {
                        assets[textAsset.name] = PrefabLoader.FromJson(textAsset.text);
                    }
                    else if (ext == ".json" || ext == ".txt")
                    {
                        assets[textAsset.name] = textAsset;
                    }
                }
            }
            var prefabs = assets.Values.OfType<GameObject>().ToList();
            Object main;
            mainAsset = assets.TryGetValue("main", out main) ? main : prefabs.Count == 1 ? prefabs[0] : null;
        }

        public Object mainAsset { get; private set; }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            Object asset;
            return assets.TryGetValue(name, out asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            // This stub finishes at once, while Unity loads in the background and is done later.
            return new AssetBundleRequest(Load(name, type));
        }

        /// <summary>
        /// The argument is ignored here; given true, Unity also destroys the objects already loaded
        /// from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
            mainAsset = null;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            isDone = true;
            progress = 1f;
        }

        public Object asset { get; private set; }
    }
}
