/*
 * Runs the pause panel. It starts hidden and not interactive. A "PauseScene" message fades it in
 * and enables input. Resume fades it out, hides it and sends "ResumeScene". The map button asks
 * for confirmation first: one choice fades out and sends "ReturnToMapBegin" before the fade and
 * "ReturnToMapEnd" after, and the other resumes. Each click disables input first, so no button can
 * fire again while a fade runs.
 */
using GameKit.Logging;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
public class HudPause : Hud
{
  static readonly ILog log = new UnityLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

  public override void Init(CanvasGroup group)
  {
    LogEx.Method(log, "HudPause");
    base.Init(group);
    
    // Stay hidden and ignore input until a "PauseScene" message arrives.
    SetActive(false);
    SetInteractable(false);

    var mapButton = GetButton("map");
    if (mapButton != null)
      mapButton.onClick.AddListener(OnMapButtonClick);
    
    var resumeButton = GetButton("resume");
    if (resumeButton != null)
      resumeButton.onClick.AddListener(OnResumeButtonClick);

    // adjust overlay image aspect ratio
    var overlay = GetImage("pause_overlay");
    if (overlay != null)
    {
      // EnvelopeParent scales the overlay to cover its parent while keeping the image's aspect
      // ratio.
      overlay.gameObject.AddComponent<AspectRatioFitter>();
      var fitter = overlay.gameObject.GetComponent<AspectRatioFitter>();
      if (fitter != null)
        fitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
    }

    messageService.Register("PauseScene", () =>
    {
      // Alpha is zeroed before activation so the panel does not show at full opacity for a frame
      // before FadeIn starts.
      canvasGroup.alpha = 0;
      SetActive(true);
      StartCoroutine(Pause());
    });
  }

  IEnumerator Pause()
  {
    LogEx.Method(log);
    yield return StartCoroutine(FadeIn(0.5f));
    // Input is enabled only after the fade-in has finished.
    SetInteractable(true);
  }

  IEnumerator Resume()
  {
    yield return StartCoroutine(FadeOut(1.5f));
    SetActive(false);
    messageService.Send("ResumeScene");
  }

  IEnumerator ReturnToMap()
  {
    // Listeners get "Begin" before the fade starts and "End" only once the panel is hidden.
    messageService.Send("ReturnToMapBegin");
    yield return StartCoroutine(FadeOut(1.5f));
    SetActive(false);
    messageService.Send("ReturnToMapEnd");
  }

  void OnResumeButtonClick()
  {
    LogEx.Method(log);
    Analytics.TrackEvent("Resume", new System.Collections.Generic.Dictionary<string, object> { { "scene", Scripts.Game.PlayerData.CurrentSceneName } });
    messageService.Send<string>("PlaySfx", "buttonClick");
    SetInteractable(false);
    StartCoroutine(Resume());
  }

  void OnMapButtonClick()
  {
    LogEx.Method(log);
    Analytics.TrackEvent("Return to Map", new System.Collections.Generic.Dictionary<string, object> { { "scene", Scripts.Game.PlayerData.CurrentSceneName } });
    messageService.Send<string>("PlaySfx", "buttonClick");
    SetInteractable(false);

    var dialog = layoutManager.GetDialog("dialog-confirmation") as DialogConfirmation;
    if (dialog != null)
    {
      dialog.SetTitle("@quit1");
      dialog.SetBody("@quit2");
      // QuitScene and ResumeScene go to the dialog as its two outcomes, so either choice ends with
      // the panel faded out and hidden.
      dialog.Open(QuitScene, ResumeScene);
    }
  }

  void ResumeScene()
  {
    StartCoroutine(Resume());
  }

  void QuitScene()
  {
    StartCoroutine(ReturnToMap());
  }
}
}
