using System.Collections;
using UnityEngine;

namespace GameKit.Component
{
    public static class ComponentEx
    {
        public static void SetActive(this UnityEngine.Component component, bool isActive)
        {
            component.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Runs as a coroutine and ends exactly at "to"; like Graphic.CrossFadeAlpha, ignoreTimeScale
        /// times the fade in unscaled time.
        /// </summary>
        public static IEnumerator FadeAlpha(this CanvasGroup group, float from, float to, float duration, bool ignoreTimeScale = false)
        {
            for (var t = 0f; t < 1f; t += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / duration)
            {
                group.alpha = Mathf.Lerp(from, to, t);
                yield return null;
            }

            group.alpha = to;
        }

        public static IEnumerator FadeAlpha(this CanvasRenderer canvasRenderer, float from, float to, float duration)
        {
            for (var t = 0f; t < 1f; t += Time.deltaTime / duration)
            {
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t));
                yield return null;
            }

            canvasRenderer.SetAlpha(to);
        }

        /// <summary>
        /// Waits until the request is done or timeout seconds have passed, whichever comes first.
        /// </summary>
        public static Coroutine WaitFor(this UnityEngine.MonoBehaviour behaviour, WWW www, float timeout)
        {
            return behaviour.StartCoroutine(WaitFor(www, timeout));
        }

        private static IEnumerator WaitFor(WWW www, float timeout)
        {
            for (var t = 0f; !www.isDone && t < timeout; t += Time.deltaTime)
            {
                yield return null;
            }
        }
    }
}
