/*
 * Spawns short-lived score and bonus popups in response to messages. Each handler instantiates the
 * text prefab near the reported position under this object, fills its text, and starts a coroutine
 * that fades it in and out and then destroys it. Score popups also fly along a freshly
 * instantiated spline toward a point set relative to the camera, and that spline is destroyed with
 * the popup.
 */
using System.Collections;

using GameKit.Services;
using GameKit.DependencyInjection;
using GameKit.Component;
using Scripts.Spline;

namespace Scripts.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	public class FloatingText : MonoBehaviour
	{
		private IMessageService messageService;

		public GameObject splineToShieldPrefab;
		public GameObject textPrefab;
		private Locale.Locale locale;
		
		public void Start()
		{
			// Needs a GameObject named UILocale carrying Locale and a registered IMessageService,
			// because the handlers below use both.
			locale = GameObject.Find("UILocale").GetComponent<Locale.Locale>();
			messageService = IoC.Resolve<IMessageService>();
			messageService.Register<FloatingTextInfo>("ShowScore", ShowScore);
			messageService.Register<FloatingTextInfo>("ShowSpeedBonus", ShowSpeedBonus);
			messageService.Register<FloatingTextInfo>("ShowComboBonus", ShowComboBonus);
		}

		private void ShowComboBonus(FloatingTextInfo info)
		{
			var newText = InstantiatePrefab(info.Position + new Vector3(1, 1));
			if (newText != null)
			{
				var text = newText.GetComponent<Text>();
				// Two lines: the localized label with the combo count, then the bonus in yellow,
				// e.g. x3 and ++1,200; the color tag needs rich text enabled on the prefab's Text.
				text.text = string.Format("{0} x{1}\n<color=yellow>++{2:N0}</color>", locale.GetText("@combobonus"), info.ComboCount, info.Score);
				StartCoroutine(StartBonusFloat(newText));
			}
		}

		private void ShowSpeedBonus(FloatingTextInfo info)
		{
			var newText = InstantiatePrefab(info.Position + new Vector3(1, 1));
			if (newText != null)
			{
				var text = newText.GetComponent<Text>();
				text.text = string.Format("{0}\n<color=yellow>++{1:N0}</color>", locale.GetText("@speedbonus"), info.Score);
				StartCoroutine(StartBonusFloat(newText));
			}
		}

		private void ShowScore(FloatingTextInfo info)
		{
			var newText = InstantiatePrefab(info.Position + new Vector3(-0.1f, -1));
			if (newText != null)
			{
				var text = newText.GetComponent<Text>();
				text.text = string.Format("+{0:N0}", info.Score);
				StartCoroutine(StartScoreFloat(newText));
			}
		}

		private GameObject InstantiatePrefab(Vector3 position)
		{
			var newText = Instantiate(textPrefab, position, Quaternion.identity) as GameObject;
			if (newText != null)
			{
				// worldPositionStays keeps the popup at the given world position, and the local
				// scale is then reset to one under this parent.
				newText.transform.SetParent(transform, true);
				newText.transform.localScale = Vector3.one;
			}
			return newText;
		}

		private IEnumerator StartScoreFloat(GameObject popup)
		{
			var text = popup.GetComponent<Text>();
			var canvasRenderer = text.GetComponent<CanvasRenderer>();

			canvasRenderer.SetAlpha(0f);
			yield return StartCoroutine(canvasRenderer.FadeAlpha(0f, 1f, 0.25f));
			yield return new WaitForSeconds(0.5f);

			var goSpline = Instantiate(splineToShieldPrefab) as GameObject;
			if (goSpline == null) yield break;

			var spline = goSpline.GetComponent<BezierSpline>();
			spline.SetControlPoint(0, popup.transform.position);

			var size = Camera.main.orthographicSize;
			// The prefab's end point is scaled by orthographicSize/8 and offset by the camera
			// position; e.g. a size of 4 halves (6, 8, 0) to (3, 4, 0) before the camera position
			// is added.
			var scale = size / 8f;
			var point = spline.GetControlPoint(spline.ControlPointCount - 1);
			point *= scale;
			point += Camera.main.transform.position;
			spline.SetControlPoint(spline.ControlPointCount - 1, point);

			// The walker moves the popup along the spline once over 0.95 s, while the fade starts
			// 0.4 s in and lasts 0.5 s, so the popup and spline are destroyed about 0.9 s into the
			// walk.
			if (!popup.GetComponent<SplineWalkerScreen>())
			{
				popup.AddComponent<SplineWalkerScreen>();
				var splineWalker = popup.GetComponent<SplineWalkerScreen>();
				splineWalker.duration = 0.95f;
				splineWalker.spline = spline;
				splineWalker.mode = SplineWalkerMode.Once;
			}

			yield return new WaitForSeconds(0.4f);

			yield return StartCoroutine(canvasRenderer.FadeAlpha(1f, 0f, 0.5f));
			Destroy(popup);
			Destroy(spline.gameObject);
		}

		private IEnumerator StartBonusFloat(GameObject popup)
		{
			var text = popup.GetComponent<Text>();
			var canvasRenderer = text.GetComponent<CanvasRenderer>();

			canvasRenderer.SetAlpha(0f);
			yield return StartCoroutine(canvasRenderer.FadeAlpha(0f, 1f, 0.25f));
			yield return new WaitForSeconds(0.5f);

			// Bonus popups never move: 0.25 s fade in, 0.5 s hold and 1.5 s fade out make 2.25 s
			// in all.
			yield return StartCoroutine(canvasRenderer.FadeAlpha(1f, 0f, 1.5f));
			Destroy(popup);
		}
	}

	public class FloatingTextInfo
	{
		public int Score { get; set; }
		public int ComboCount { get; set; }
		public Vector3 Position { get; set; }
	}
}
