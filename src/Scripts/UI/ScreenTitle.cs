/*
 * Title screen whose logo is placed at y 1400 by Init and drops in with a bounce ease during Show,
 * which ends after duration seconds or on any key press.
 */
using System.Collections;
using System.Reflection;
using GameKit.Component;
using GameKit.Logging;
using GameKit.Math;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class ScreenTitle : Screen
	{
		private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private Image logo;

		public override void Init(CanvasGroup group)
		{
			log.Method("ScreenTitle");

			base.Init(group);

			logo = GetImage("title_logo");

			if (logo != null)
			{
				logo.rectTransform.anchoredPosition = new Vector2(0f, 1400f);
			}
		}

		public override IEnumerator Show(float duration)
		{
			float t = 0f;
			while (t <= 1f && !Input.anyKeyDown)
			{
				// t reaches 1 after duration seconds, and the arguments 1400 and -1260 add up to
				// 140.
				t += Time.deltaTime / duration;

				if (logo != null)
				{
					logo.rectTransform.anchoredPosition =
						new Vector2(0f, (float)Bounce.EaseOut(Mathf.Clamp(t, 0f, 1f), 1400d, -1260d, 1d));
				}

				yield return null;
			}

			// Snaps the logo to its final y of 140, including when a key press cut the loop short.
			if (logo != null)
			{
				logo.rectTransform.anchoredPosition = new Vector2(0f, 140f);
			}
		}
	}
}
