using UnityEngine;

namespace GameKit.Graphics
{
    public static class RectTransformEx
    {
        /// <summary>
        /// Stretches the rect over its parent with zero offsets.
        /// </summary>
        public static void SetEmpty(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }
    }
}
