/*
 * Loads a per-language table of display strings from JSON text and serves lookups by key. Three
 * loaders find the text: from resources by path, or from an asset bundle either synchronously or
 * as a coroutine. Each builds the asset name from GetLanguage and passes the text to LoadFromText.
 * A successful load replaces the whole table rather than merging into it. Until a load succeeds,
 * lookups return the key unchanged.
 */
using System.Collections.Generic;
using System.IO;
using GameKit.Logging;
using GameKit.IO;
using GameKit.String;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Locale
{
    public class Locale : MonoBehaviour, ILocale
    {
        /// <summary>
        /// Null until the first successful load, which is why HasText checks for null.
        /// </summary>
        private Dictionary<string, string> strings;

        /// <summary>
        /// It is read on every load, so changing it affects only later loads.
        /// </summary>
        public SystemLanguage language = SystemLanguage.English;

        #region Logging
        private static readonly ILog log = new UnityLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

        #region ILocale implementation

        public void Load(string fileName) 
        {
            // For example, French with fileName "menu" gives "Locale/fr.menu".
            var path = string.Format("Locale/{0}.{1}", GetLanguage(), fileName);
            LogEx.Method(log, path);

            var text = ResourcesHelper.LoadText(path);

            // Unlike the asset bundle loaders, a missing or empty resource is an error here rather
            // than a silent no-op.
            if (string.IsNullOrEmpty(text)) 
            {
                throw new IOException(string.Format("Unable to load {0}", path));
            }

            LoadFromText(text);
        }

        public void Load(AssetBundle assetBundle, string sceneName) 
        {            
            var textAsset = assetBundle.Load(string.Format("{0}.{1}", GetLanguage(), sceneName)) as TextAsset;
            if (textAsset != null) 
            {
                log.Debug(textAsset.name);
                LoadFromText(textAsset.text);
            }
        }

        public System.Collections.IEnumerator LoadAsync(AssetBundle assetBundle, string sceneName) 
        {            
            var request = assetBundle.LoadAsync(string.Format("{0}.{1}", GetLanguage(), sceneName), typeof(TextAsset));        
            // Yielding the request suspends the coroutine until loading finishes; the previous
            // table stays in use meanwhile.
            yield return request;

            var textAsset = request.asset as TextAsset;
            if (textAsset != null) 
            {
                log.Debug(textAsset.name);
                LoadFromText(textAsset.text);
            }
        }

        public string GetText(string key) 
        {        
            // A missing key falls back to the key itself, so untranslated entries appear as their
            // keys.
            return HasText(key) ? StringEx.UnEscape(strings[key]) : key;
        }

        public bool HasText(string key) 
        {
            return strings != null && strings.ContainsKey(key);
        }

        public string GetFormatText(string key, params object[] args) 
        {
            // string.Format throws FormatException if the text refers to more arguments than are
            // passed.
            return string.Format(GetText(key), args);
        }

        #endregion

        private void LoadFromText(string text)
        {
            using (var sr = new StringReader(text))
            {
                using (var reader = new JsonTextReader(sr))
                {                    
                    var document = JObject.Load(reader);
                    if (document == null) { return; }

                    // Only the "Strings" object is read; other top-level properties are ignored.
                    strings = (Dictionary<string, string>)document["Strings"].ToObject(typeof(Dictionary<string, string>));   
                }
            }
        }

        private string GetLanguage()
        {            
            switch (language)
            {
                case SystemLanguage.French: return "fr";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.German: return "de";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.Dutch: return "nl";
                case SystemLanguage.Norwegian: return "no";
                case SystemLanguage.Swedish: return "sv";
                case SystemLanguage.Russian: return "ru";
                case SystemLanguage.Chinese: return "zh";
                case SystemLanguage.Korean: return "ko";
                case SystemLanguage.Japanese: return "ja";
                // Any language not listed above, English included, maps to "en".
                default: return "en";               
            }            
        }
    }
}
