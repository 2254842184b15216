/*
 * Holds build metadata read from a JSON text resource of string keys and values. Load must run
 * before any property is read, because each property indexes the loaded dictionary directly.
 */
using GameKit.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Scripts.Game
{
    public static class BuildManifest
    {
        private static Dictionary<string, string> dictionary;
        
        /// <summary>
        /// A missing "version" key throws KeyNotFoundException rather than returning null; the
        /// other two properties behave the same way.
        /// </summary>
        public static string Version
        {
            get
            {
                return dictionary["version"];
            }
        }

        public static string BuildStartTime
        {
            get
            {
                return dictionary["buildStartTime"];
            }
        }

        public static string Revision
        {
            get
            {
                return dictionary["revision"];
            }
        }

        public static void Load(string fileName)
        {
            var content = ResourcesHelper.LoadText(fileName);
            if (string.IsNullOrEmpty(content))
            {
                // A missing or empty resource throws here instead of leaving the dictionary null.
                throw new IOException(string.Format("Unable to load {0}", fileName));
            }

            dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
        }
    }
}
