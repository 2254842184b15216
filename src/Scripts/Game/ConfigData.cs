/*
 * Static key-value configuration loaded from a JSON text resource, with typed getters that return
 * zero or the type's default for absent keys. Load must be called first; before it, every getter
 * throws on the null dictionary.
 */
using GameKit.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Scripts.Game
{
    public static class ConfigData
    {
        private static Dictionary<string, object> data;

        #region Load

        public static void Load(string fileName)
        {
            var content = ResourcesHelper.LoadText(fileName);
            if (string.IsNullOrEmpty(content))
            {
                throw new IOException(string.Format("Unable to load {0}", fileName));
            }

            data = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
        }

        #endregion

        #region Public

        /// <summary>
        /// Convert.ToInt32 accepts whatever Json.NET stored, so a JSON 7 (held as long) or "7" both
        /// give 7, and 7.6 rounds to 8.
        /// </summary>
        public static int GetInt(string key)
        {
            return data.ContainsKey(key) ? System.Convert.ToInt32(data[key]) : 0;
        }

        public static float GetFloat(string key)
        {
            return data.ContainsKey(key) ? System.Convert.ToSingle(data[key]) : 0f;
        }

        /// <summary>
        /// Unlike the numeric getters, this does no conversion. Json.NET keeps JSON integers as
        /// long, so GetValue&lt;int&gt; on 5 returns 0, while GetValue&lt;long&gt; returns 5.
        /// </summary>
        public static T GetValue<T>(string key)
        {
            if (data.ContainsKey(key))
            {
                return (data[key] is T) ? (T)data[key] : default(T);
            }
            
            return default(T);
        }

        #endregion
    }
}
