/*
 * Runs the end-of-journey screen. It stays hidden after Init until an "OnShowFinale" message
 * arrives; that message plays a sound, reports an achievement and starts ShowFinale. ShowFinale
 * fades the screen in, pauses a second, fades in the inner panel and only then enables input.
 * Continue returns straight to the map, while restart first asks through the confirmation dialog
 * and sends "ResetPlayer" on yes. Both buttons disable interaction, and ReturnToMap sends begin
 * and end messages around its one-second fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using GameKit.Logging;
using GameKit.Component;
using GameKit.IO;
using UnityEngine;
using UnityEngine.UI;
using Scripts.UI;
using System.Reflection;
using Scripts.Game;
using Scripts.Locale;

namespace Assets.Scripts.UI
{
    public class ScreenFinale : global::Scripts.UI.Screen
    {
        #region Instance Members

        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Inner child group named "group". It is faded separately, after the whole screen, and
        /// kept at alpha 0 until then.
        /// </summary>
        private CanvasGroup panel;

        #endregion

        #region Public Methods

        public override IEnumerator Show(float duration)
        {
            yield break;
        }

        public override void Init(CanvasGroup group)
        {
            // Must run first, because it stores the CanvasGroup that SetActive and every Get*
            // lookup below use.
            base.Init(group);

            this.SetActive(false);
            // Lookups still find children after the screen is deactivated, because Layout searches
            // with inactive objects included.
            this.panel = GetCanvasGroup("group");

            // data
            Text data = GetText("lbl_data");

            if (data != null)
            {
                // Order matters: Outline derives from Shadow, so adding the plain Shadow first
                // makes GetComponent<Shadow> below return that Shadow rather than the outline. The
                // offset moves the shadow 3 units right and 4 down.
                data.gameObject.AddComponent<Shadow>();
                data.gameObject.AddComponent<Outline>();

                Shadow shadow = data.GetComponent<Shadow>();
                shadow.effectDistance = new Vector2(3f, -4f);
            }

            // congrats
            Text congrats = GetText("lbl_congrats");

            if (congrats != null)
            {
                congrats.gameObject.AddComponent<Shadow>();
                congrats.gameObject.AddComponent<Outline>();

                Shadow shadow = congrats.GetComponent<Shadow>();
                shadow.effectDistance = new Vector2(3f, -4f);
            }

            // restart
            Button restart = GetButton("restart");

            if (restart != null)
            {
                restart.onClick.AddListener(this.OnRestartClicked);
            }

            // continue
            Button resume = GetButton("continue");

            if (resume != null)
            {
                resume.onClick.AddListener(this.OnResumeClicked);
            }

            this.messageService.Register("OnShowFinale", this.OnShowFinale);
        }

        #endregion

        #region Event Handlers

        private void OnResumeClicked()
        {
            this.messageService.Send("PlaySfx", "buttonClick");

            this.SetInteractable(false);
            this.StartCoroutine(ReturnToMap());
        }

        private void OnRestartClicked()
        {
            LogEx.Method(ScreenFinale.log);

            this.messageService.Send("PlaySfx", "buttonClick");

            this.SetInteractable(false);

            // GetDialog throws for an unregistered id, so this null check only covers a dialog
            // registered under this name that is not a DialogConfirmation.
            DialogConfirmation dialogConfirmation = this.layoutManager.GetDialog("dialog-confirmation") as DialogConfirmation;

            if (dialogConfirmation != null)
            {
                dialogConfirmation.SetTitle("@quit1");
                dialogConfirmation.SetBody("@quit3");
                dialogConfirmation.Open(this.OnYesRestart, this.OnNoRestart);
            }
        }

        private void OnNoRestart()
        {
            this.SetInteractable(true);
        }

        private void OnYesRestart()
        {
            this.messageService.Send("ResetPlayer");
            this.StartCoroutine(ReturnToMap());
        }

        private void OnShowFinale()
        {
            this.messageService.Send("PlaySfx", "shieldFound");
            this.messageService.Send("Social.ReportAchievement", new AchievementInfo("journeyend", 100));

            // The object was deactivated in Init and must be active again before StartCoroutine
            // below, since Unity cannot start a coroutine on an inactive object.
            this.SetActive(true);
            this.SetInteractable(false);
            this.canvasGroup.alpha = 0;
            this.panel.alpha = 0;

            this.StartCoroutine(ShowFinale());
        }

        #endregion

        #region Private Methods

        private IEnumerator ReturnToMap()
        {
            this.messageService.Send("ReturnToMapBegin");
            yield return this.StartCoroutine(this.FadeOut(1f));
            this.SetActive(false);
            this.messageService.Send("ReturnToMapEnd");
        }

        IEnumerator ShowFinale()
        {
            yield return this.StartCoroutine(this.FadeIn(1f));
            yield return new WaitForSeconds(1f);
            yield return this.StartCoroutine(this.panel.FadeAlpha(0f, 1f, 0.5f, false));
            this.SetInteractable(true);
        }

        #endregion
    }
}
