/*
 * Holds per-scene CRC, version and file size in one static dictionary, read from and written to
 * JSON. Readers such as DownloadHelper ask for a CRC or version by scene name and get defaults for
 * names not loaded. LoadFromFile or LoadFromText replace the whole table, UpdateInfo changes one
 * entry, and Save writes the table back out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using GameKit.IO;
using GameKit.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Scripts.IO
{
    /// <summary>
    /// Serialized by Json.NET as an object with CRC, Version and FileSize properties, matching what
    /// LoadFromText reads.
    /// </summary>
    public struct ManifestInfo
    {
        public ManifestInfo(int version, uint crc, long fileSize) : this()
        {
            Version = version;
            CRC = crc;
            FileSize = fileSize;
        }

        public uint CRC { get; set; }

        public int Version { get; set; }

        public long FileSize { get; set; }
    }

    public static class DownloadManifest
    {
        private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private static Dictionary<string, ManifestInfo> manifest = new Dictionary<string, ManifestInfo>();

        public static string FileName
        {
            get { return "manifest.json"; }
        }

        public static uint GetCRC(string fileName)
        {
            // A missing entry gives CRC 0.
            return manifest.ContainsKey(fileName) ? manifest[fileName].CRC : 0u;
        }

        /// <summary>
        /// A missing entry gives defaultValue, which is 1 unless the caller passes another.
        /// </summary>
        public static int GetVersion(string fileName, int defaultValue = 1)
        {
            return manifest.ContainsKey(fileName) ? manifest[fileName].Version : defaultValue;
        }

        public static string GetUrl(string fileName)
        {
            // Uses the same "base/vN/name.scene" layout as DownloadHelper, but takes the version
            // straight from the manifest and the base from the scene instance.
            var url = string.Format("{0}/v{1}/{2}.scene", Scene.Scene.Instance.GetUrl(), GetVersion(fileName), fileName);
            return DownloadHelper.GetURL(url);
        }

        public static long GetFileSize(string fileName)
        {
            return manifest.ContainsKey(fileName) ? manifest[fileName].FileSize : 0;
        }

        public static void UpdateInfo(string fileName, uint crc, long fileSize)
        {
            // ManifestInfo is a struct, so info is a copy; the assignment at the end is what
            // stores the changes.
            var info = manifest.ContainsKey(fileName) ? manifest[fileName] : new ManifestInfo();
            info.CRC      = crc;
            // Every update bumps the version: a new entry goes from 0 to 1, and an existing
            // version 4 becomes 5.
            info.Version++;
            info.FileSize = fileSize;

            manifest[fileName] = info;
        }

        public static void LoadFromFile(string fileName)
        {
            log.Method(fileName);

            // The table is emptied first, so a missing file leaves it empty rather than stale.
            if (manifest != null)
            {
                manifest.Clear();
            }

            if (File.Exists(fileName))
            {
                LoadFromText(File.ReadAllText(fileName));
            }
        }

        public static void LoadFromText(string text)
        {
            log.Method(text);

            using (var stringReader = new StringReader(text))
            using (var reader = new JsonTextReader(stringReader))
            {
                var info = JObject.Load(reader);
                if (info == null)
                    return;
                // The parsed dictionary replaces the old one, so entries absent from the text are
                // dropped.
                manifest = info.ToObject<Dictionary<string, ManifestInfo>>();

                foreach (var item in manifest)
                {
                    log.DebugFormat("sceneName {0} crc {1} version {2} fileSize {3}", item.Key, item.Value.CRC, item.Value.Version, item.Value.FileSize);
                }
            }
        }

        public static void Save(string fileName)
        {
            log.Method(fileName);

            try
            {
                // Overwrites the file and writes UTF-8 without a byte-order mark.
                using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
                using (var textWriter = new JsonTextWriter(writer))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(textWriter, manifest);
                }
                log.DebugFormat("Saved {0}", fileName);
            }
            catch (Exception ex)
            {
                // Write failures are only logged; callers get no exception or result.
                log.Error(ex.Message, ex);
            }
        }
    }
}
