using System.Collections;
using GameKit.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scene
{
    /// <summary>
    /// Label of a word list naming one set through the scene locale, e.g. "key2" while two of a
    /// three-key set are left; every item of the set is in play while it shows.
    /// </summary>
    public class WordItem : MonoBehaviour
    {
        private bool isAltText;
        private Set set;

        public void Init(Set newSet, bool altText)
        {
            GetComponent<CanvasRenderer>().SetAlpha(1f);
            SetSet(newSet, altText);
        }

        public void UpdateText()
        {
            var locale = GameObject.Find("SceneLocale").GetComponent<Locale.Locale>();
            GetComponent<Text>().text = set == null ? string.Empty : locale.GetText(isAltText ? set.GetAltText() : set.GetText());
        }

        public void SwapSet(Set newSet, bool altText)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateSet(newSet, altText));
        }

        public void OnCompleted()
        {
            StopAllCoroutines();
            StartCoroutine(GetComponent<CanvasRenderer>().FadeAlpha(1f, 0f, 0.5f));
        }

        private void SetSet(Set newSet, bool altText)
        {
            set = newSet;
            isAltText = altText;
            if (set != null)
            {
                set.WordItem = this;
                foreach (var item in set.Items)
                {
                    item.SetSelectable();
                }
            }
            UpdateText();
        }

        /// <summary>
        /// The new set's items become clickable only once its name has faded in.
        /// </summary>
        private IEnumerator UpdateSet(Set newSet, bool altText)
        {
            var canvasRenderer = GetComponent<CanvasRenderer>();
            yield return StartCoroutine(canvasRenderer.FadeAlpha(1f, 0f, 0.5f));
            SetSet(newSet, altText);
            yield return StartCoroutine(canvasRenderer.FadeAlpha(0f, 1f, 0.5f));
            foreach (var item in newSet.Items)
            {
                item.SetIsEnabled(true);
            }
        }
    }
}
