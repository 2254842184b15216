// Stands in for UnityEngine.WWW: real HTTP over one shared HttpClient, and Unity's versioned bundle cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Hashing;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private volatile bool done;
        private float downloadProgress;
        private byte[] data;
        private string err;
        private AssetBundle bundle;
        private Texture2D tex;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Begin(url, postData, headers, null);
        }

        private WWW() { }

        /// <summary>
        /// The value is stored but has no effect on the download here; in Unity it sets the
        /// priority of the AssetBundle decompression thread.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : downloadProgress; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
        public override bool keepWaiting { get { return !done; } }

        public Texture2D texture
        {
            get
            {
                // Creates the texture on first access and returns that same one afterwards, unlike
                // Unity's WWW, which allocates a new Texture2D on each access.
                if (tex == null)
                {
                    tex = new Texture2D(8, 8);
                    tex.LoadImage(data);
                }
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get { return bundle ?? (bundle = data == null || err != null ? null : new AssetBundle(data)); }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return LoadFromCacheOrDownload(url, version, 0);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            var www = new WWW();
            var path = Caching.PathOf(url, version);
            if (File.Exists(path))
            {
                www.data = File.ReadAllBytes(path);
                www.done = true;
                return www;
            }
            www.Begin(url, null, null, () =>
            {
                var got = Crc32.HashToUInt32(www.data);
                if (crc != 0 && got != crc)
                {
                    www.err = string.Format("CRC Mismatch. Provided {0}, calculated {1} from data. Will not load AssetBundle '{2}'", crc, got, url);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, www.data);
            });
            return www;
        }

        private void Begin(string url, byte[] postData, Dictionary<string, string> headers, Action onLoaded)
        {
            var task = Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                    }
                    foreach (var h in headers ?? new Dictionary<string, string>())
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        var length = response.Content.Headers.ContentLength ?? 0;
                        var stream = await response.Content.ReadAsStreamAsync();
                        var buffer = new MemoryStream();
                        var chunk = new byte[65536];
                        int n;
                        while ((n = await stream.ReadAsync(chunk)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            downloadProgress = length > 0 ? Math.Min(1f, (float)buffer.Length / length) : 0f;
                        }
                        data = buffer.ToArray();
                        if (!response.IsSuccessStatusCode)
                        {
                            err = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                        }
                        else if (onLoaded != null)
                        {
                            onLoaded();
                        }
                    }
                }
                catch (Exception e)
                {
                    err = e is OperationCanceledException ? "aborted" : e.GetBaseException().Message;
                }
                done = true;
            });
            EngineLoop.Track(task);
        }
    }
}
