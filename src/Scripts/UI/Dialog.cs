using System;
using System.Collections;
using GameKit.Component;
using UnityEngine;

namespace Scripts.UI
{
    /// <summary>
    /// A layout that starts hidden, fades in on Open and out on Close, and takes no input while
    /// it fades. OnOpening is raised while the dialog is still inactive.
    /// </summary>
    public class Dialog : Layout
    {
        protected float openDuration = 0.5f;

        public event EventHandler OnOpening;
        public event EventHandler OnOpened;
        public event EventHandler OnClosed;

        public override void Init(CanvasGroup group)
        {
            base.Init(group);

            SetActive(false);
        }

        public virtual void Open()
        {
            Raise(OnOpening);

            canvasGroup.alpha = 0f;
            SetActive(true);
            StartCoroutine(Fade(0f, 1f));
        }

        public void Close()
        {
            StartCoroutine(Fade(1f, 0f));
        }

        private IEnumerator Fade(float from, float to)
        {
            SetInteractable(false);
            yield return StartCoroutine(canvasGroup.FadeAlpha(from, to, openDuration));

            if (to > 0f)
            {
                SetInteractable(true);
                Raise(OnOpened);
            }
            else
            {
                SetActive(false);
                Raise(OnClosed);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
