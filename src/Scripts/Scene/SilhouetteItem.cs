/*
 * Shows an item as an animated silhouette image. A material from the Custom/Silhouette shader is
 * created at Start, and Update copies the three serialized fields into it every frame, so the
 * coroutines animate the effect just by changing those fields. Init links image and item to each
 * other and copies the item's sprite; SwapItem fades out, rebinds to a new item and fades back in.
 */
using System.Collections;
using Scripts.Scene;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Game;

namespace Scripts.Scene
{
    public class SilhouetteItem : MonoBehaviour
    {
        private Image image;
        private Material silhouetteMaterial;

        [Range(0f, 1f)] public float alpha = 1f;
        [Range(0f, 1f)] public float effectAmount;
        [Range(0f, 1f)] public float threshold = 0.75f;

        public Item Item { get; set; }

        public void Awake()
        {
            image = gameObject.GetComponent<Image>();
        }

        public void Start()
        {
            silhouetteMaterial = new Material(Shader.Find("Custom/Silhouette"));
            image.material = silhouetteMaterial;
            image.material.SetFloat("_EffectAmount", effectAmount);
            // The shader gets inverted alpha: alpha 1 sends 0.
            image.material.SetFloat("_Alpha", 1 - alpha);
            image.material.SetFloat("_Threshold", threshold);
        }

        public void Update()
        {
            image.material.SetFloat("_EffectAmount", effectAmount);        
            image.material.SetFloat("_Alpha", 1f - alpha);
            image.material.SetFloat("_Threshold", threshold);
        }

        public void Init(Item item, bool isFirstTime = true)
        {
            Item = item;
            item.SilhouetteItem = this;

            var spriteRenderer = item.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                image.sprite = spriteRenderer.sprite;
            }

            item.SetSelectable();
            if (isFirstTime)
            {
                effectAmount = 0f;
                alpha = 1f;
                StartCoroutine(StartSilhouette());
            }
        }

        public void OnCompleted()
        {
            StartCoroutine(FadeAlpha(1f, 0f, 0.5f));
        }

        public void SwapItem(Item item)
        {
            // Stopping all coroutines cancels any running fade or silhouette before the swap
            // sequence starts.
            StopAllCoroutines();
            StartCoroutine(UpdateItem(item));
        }

        /// <summary>
        /// Waits half a second, then eases effectAmount from 0 to 1 over the configured duration.
        /// </summary>
        private IEnumerator StartSilhouette()
        {
            yield return new WaitForSeconds(0.5f);
            var duration = ConfigData.GetFloat("scene.silhouettetime");
            var t = 0f;
            while (t <= 1)
            {
                t += Time.deltaTime/duration;
                effectAmount = Mathf.SmoothStep(0, 1, Mathf.Clamp(t, 0, 1));
                yield return null;
            }
        }

        /// <summary>
        /// The loop exits once t passes 1, and the clamp makes the last value exactly "to"; at 60
        /// frames per second a 0.5 second fade takes about 31 frames.
        /// </summary>
        private IEnumerator FadeAlpha(float from, float to, float duration)
        {
            var t = 0f;
            while (t <= 1)
            {
                t += Time.deltaTime/duration;
                alpha = Mathf.SmoothStep(from, to, Mathf.Clamp(t, 0, 1));
                yield return null;
            }
        }

        private IEnumerator UpdateItem(Item item)
        {
            yield return StartCoroutine(FadeAlpha(1f, 0f, 0.5f));
            // Init with isFirstTime false skips its own silhouette start; the fields are then
            // zeroed so the new sprite begins hidden and unsilhouetted, and the item is enabled
            // only once fully faded in.
            Init(item, false);
            effectAmount = 0f;
            alpha = 0f;
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(FadeAlpha(0f, 1f, 0.5f));
            item.SetIsEnabled(true);
            yield return StartCoroutine(StartSilhouette());
        }
    }
}
