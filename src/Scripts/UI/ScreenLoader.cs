/*
 * Drives the loading screen from DownloadHelper events it subscribes to in Init. Show resets the
 * labels and fades the screen in, and progress events update a percentage. Hide stops running
 * coroutines, fades out the inner loading panel, shows a tap or click prompt and waits for input,
 * then fades the screen out and sends "OnLoaderFadeOut". While the screen is active, Update cycles
 * a label through packing texts, and DownloadHelper can poll whether the fade-in has finished.
 */
using System.Collections;
using System.Collections.Generic;

using GameKit.Logging;
using GameKit.Component;
using GameKit.IO;

using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using System;
using Scripts.Locale;

namespace Scripts.UI
{
    public class ScreenLoader : Screen
    {
        #region Instance Members

        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Rate at which the packing label changes text, in entries per second.
        /// </summary>
        private const float framesPerSecond = 10.0f;
        private string[] packingTexts;
        private Text packingLabel;
        private Text progressLabel;
        private Text continueLabel;
        private CanvasGroup panel;
        private Text loadingLabel1;
        private Text loadingLabel2;

        #endregion

        #region Inherited Methods

        public void Update()
        {
            // packingTexts is loaded only when packingLabel exists, so this check also keeps packingTexts from
            // being used while null.
            if (this.packingLabel == null)
            {
                return;
            }

            // The modulo runs on the float before the cast. At Time.time 12.34 with 5 texts, 123.4
            // % 5 = 3.4, so the index is 3.
            int index = (int)((Time.time * ScreenLoader.framesPerSecond) % this.packingTexts.Length);
            this.packingLabel.text = this.packingTexts[index];
        }

        #endregion

        #region Public Methods

        public override void Init(CanvasGroup group)
        {
            LogEx.Method(log, "ScreenLoader");
            base.Init(group);

            // packing label
            this.packingLabel = GetText("lbl_packing");

            if (this.packingLabel != null)
            {
                // Split keeps empty entries, so a trailing newline in the resource adds an empty
                // string as the last item, which OnHideLoader shows.
                this.packingTexts = ResourcesHelper.LoadText("packing").Split(new char[] { '\n', ',' });
            }

            this.progressLabel = GetText("progress");
            this.loadingLabel1 = GetText("lbl_loading");
            this.loadingLabel2 = GetText("lbl_loading2");

            DownloadHelper downloadHelper = DownloadHelper.Instance;

            if (downloadHelper != null)
            {
                downloadHelper.OnShowLoader += this.OnShowLoader;
                downloadHelper.OnHideLoader += this.OnHideLoader;
                downloadHelper.OnShowProgress += this.OnShowProgress;
                downloadHelper.OnUpdateLoaderProgress += this.OnUpdateLoaderProgress;
                downloadHelper.GetIsLoaderFadedInEvent += this.GetIsLoaderFadedInEvent;
            }

            this.continueLabel = GetText("continue");
            this.continueLabel.SetActive(false);

            this.panel = GetCanvasGroup("loading");
            // Deactivated last, after all lookups; the object stays hidden until OnShowLoader.
            this.SetActive(false);
        }

        private bool GetIsLoaderFadedInEvent()
        {
            // True once the fade-in has brought the whole screen to full opacity.
            return this.canvasGroup.alpha >= 1;
        }

        #endregion

        public override IEnumerator Show(float duration)
        {
            yield return null;
        }

        #region Utilities

        private IEnumerator Hide(float duration)
        {
            LogEx.Method(log);

            yield return this.StartCoroutine(this.WaitForInput(float.MaxValue));

            this.messageService.Send("Ads.HideBanner");
            this.messageService.Send("PlaySfx", "buttonClick");

            yield return new WaitForSeconds(0.1f);
            yield return this.StartCoroutine(this.FadeOut(duration));
            // Nothing after this yields. Deactivating this object stops its coroutines at their
            // next yield, so the final message still goes out in this step.
            this.SetActive(false);

            this.messageService.Send("OnLoaderFadeOut");
        }

        #endregion

        #region Event Handlers

        private void OnUpdateLoaderProgress(object sender, UpdateProgressEventArgs updateProgressEventArgs)
        {
            if (this.progressLabel != null)
            {
                // The 0% format scales by 100 and rounds, so a Progress of 0.456 shows as "46%".
                this.progressLabel.text = string.Format("{0:0%}", updateProgressEventArgs.Progress);
            }
        }

        private void OnHideLoader(object sender, EventArgs eventArgs)
        {
            LogEx.Method(log);

            // Stops the FadeIn started by OnShowLoader, and any earlier Hide, so they cannot keep
            // changing alpha alongside the new fades.
            this.StopAllCoroutines();

            this.progressLabel.text = "100%";
            this.packingLabel.text = this.packingTexts[this.packingTexts.Length - 1];
            this.StartCoroutine(this.panel.FadeAlpha(1.0f, 0.0f, 0.2f, false));

            this.continueLabel.text = this.locale.GetText(Application.isMobilePlatform ? "@taptocontinue" : "@clicktocontinue");
            this.continueLabel.SetActive(true);
            // CrossFadeAlpha animates from the renderer's current alpha, so the alpha is set to 0
            // first to fade the prompt in from invisible.
            this.continueLabel.GetComponent<CanvasRenderer>().SetAlpha(0f);
            this.continueLabel.CrossFadeAlpha(1f, 0.2f, false);

            this.StartCoroutine(this.Hide(1f));
        }

        private void OnShowLoader(object sender, EventArgs eventArgs)
        {
            LogEx.Method(log);

            if (this.loadingLabel1 != null)
            {
                this.loadingLabel1.text = this.locale.GetText("@loading");
            }

            if (this.loadingLabel2 != null)
            {
                this.loadingLabel2.text = this.locale.GetText("@loading1");
            }

            this.loadingLabel1.SetActive(false);
            this.loadingLabel2.SetActive(true);

            this.progressLabel.SetActive(false);
            this.progressLabel.text = "0%";

            // Cleared here; Update overwrites it on the next frame once the object is active.
            this.packingLabel.text = null;

            this.canvasGroup.alpha = 0.0f;
            this.panel.alpha = 1.0f;

            this.continueLabel.SetActive(false);

            // Activated before starting FadeIn, because a coroutine cannot start on an inactive
            // object. Alpha was set to 0 above to match the fade's starting value.
            this.SetActive(true);
            this.StartCoroutine(this.FadeIn(0.5f));
        }

        private void OnShowProgress(object sender, EventArgs eventArgs)
        {
            this.loadingLabel1.SetActive(true);
            this.loadingLabel2.SetActive(false);

            this.progressLabel.SetActive(true);
        }

        #endregion
    }
}
