using UnityEngine;

namespace GameKit.IO
{
    public static class ResourcesHelper
    {
        /// <summary>
        /// Null when no text asset has that name.
        /// </summary>
        public static string LoadText(string name)
        {
            var textAsset = Resources.Load<TextAsset>(name);
            return textAsset != null ? textAsset.text : null;
        }
    }
}
