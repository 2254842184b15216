/*
 * Coroutine extensions that animate a UI graphic's uniform scale, and optionally its color, over a
 * duration in seconds. Progress t grows by Time.deltaTime / duration each frame, is clamped to
 * 0..1 for interpolation, and yields once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Scripts.UI
{
  public static class MaskableGraphicEx
  {
    public static IEnumerator ScaleAndColor(this MaskableGraphic maskableGraphic, float duration, float fromScale, float toScale, Color fromColor, Color toColor)
    {
      float t = 0;
      while (t <= 1)
      {
        // Example: a duration of 0.5 at 60 fps adds about 0.033 per frame, so about 30 frames.
        // Because the loop runs while t <= 1, the frame that passes 1 still applies the clamped
        // end values.
        t += Time.deltaTime / duration;
        float scale = Mathf.Lerp(fromScale, toScale, Mathf.Clamp01(t));
        maskableGraphic.transform.localScale = new Vector3(scale, scale, scale);
        maskableGraphic.color = Color.Lerp(fromColor, toColor, Mathf.Clamp01(t));
        yield return null;
      }
    }

    public static IEnumerator Scale(this MaskableGraphic maskableGraphic, float duration, float endScale)
    {
      // Only the x scale is read, so this assumes the graphic's scale is uniform.
      float startScale = maskableGraphic.transform.localScale.x;
      float t = 0;
      while (t <= 1)
      {
        t += Time.deltaTime / duration;
        float scale = Mathf.Lerp(startScale, endScale, Mathf.Clamp(t, 0, 1));
        maskableGraphic.transform.localScale = new Vector3(scale, scale, scale);
        yield return null;
      }
      maskableGraphic.transform.localScale = new Vector3(endScale, endScale, endScale);
    }
  }
}
