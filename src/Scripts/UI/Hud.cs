/*
 * Heads-up layout that hides itself on Init; FadeIn and FadeOut return fade enumerators that do
 * nothing until the caller runs them, e.g. with StartCoroutine.
 */
using System.Collections;

namespace Scripts.UI
{
	using UnityEngine;
	using GameKit.Component;
	using Scene;

	public class Hud : Layout
	{
		public IEnumerator FadeIn(float duration)
		{
			return canvasGroup.FadeAlpha(0f, 1f, duration, false);
		}

		public IEnumerator FadeOut(float duration)
		{
			return canvasGroup.FadeAlpha(1f, 0f, duration, false);
		}

		public override void Init(CanvasGroup group)
		{
			base.Init(group);
			SetActive(false);
		}
	}
}
