/*
 * Adds fades and a wait-for-input coroutine to Layout, and requires subclasses to supply Show.
 */
using UnityEngine;
using System.Collections;
using GameKit.Logging;
using GameKit.Component;
using UnityEngine.UI;

namespace Scripts.UI
{
    public abstract class Screen : Layout
    {
        #region Public Methods

        public System.Collections.IEnumerator FadeIn(float duration)
        {
            // FadeIn and FadeOut differ only in swapping the first two FadeAlpha arguments on the
            // whole screen's CanvasGroup.
            return this.canvasGroup.FadeAlpha(0.0f, 1, duration, true);
        }

        public System.Collections.IEnumerator FadeOut(float duration)
        {
            return this.canvasGroup.FadeAlpha(1.0f, 0, duration, true);
        }

        public System.Collections.IEnumerator WaitForInput(float duration)
        {
            float t = 0;
            // Ends on timeout or on the first frame a key or mouse button goes down. With
            // float.MaxValue it waits for input only.
            while (t <= duration && !Input.anyKeyDown)
            {
                // tap anywhere to continue
                t += Time.deltaTime;
                yield return null;
            }
        }

        public abstract IEnumerator Show(float duration);

        #endregion
    }
}
