/*
 * On the ShowMaxFound message the dialog opens, plays a sound, hides its image and fetches a
 * random picture in a coroutine. A download without error becomes the image's sprite and is shown,
 * while a failed one leaves the image hidden. OK just closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using GameKit.Component;
using GameKit.Logging;
using Scripts.Locale;

namespace Scripts.UI
{
	public class DialogMaxFound : Dialog
	{
		static readonly ILog log = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private Image max;

		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			openDuration = 0.25f;

			Button okayButton = GetButton("ok");

			if(okayButton != null)
			{
				okayButton.onClick.AddListener(Close);
			}

			max = GetImage("max");

			messageService.Register("ShowMaxFound", ShowMaxFound);
		}

		private void ShowMaxFound()
		{
			Open();

			messageService.Send<string>("PlaySfx", "shieldFound");

			max.SetActive(false);

			StartCoroutine(DownloadMaxImage());
		}

		private IEnumerator DownloadMaxImage()
		{
			LogEx.Method(log);

			// Random.Range with int arguments excludes the maximum, so index runs from 1 to 5.
			int index = Random.Range (1, 6);

			WWW www = new WWW(string.Format("http://storage.example/gallery/max/max{0}.jpg", index)){ threadPriority = ThreadPriority.Low };

			yield return www;

			log.Debug(www.error);

			if(string.IsNullOrEmpty(www.error))
			{
				log.DebugFormat("texture {0}x{1}", www.texture.width, www.texture.height);

				// The sprite uses a fixed 350 by 350 pixel rect from the texture's origin, pivoted
				// at its centre.
				max.sprite = Sprite.Create(www.texture, new Rect(0, 0, 350, 350), new Vector2(0.5f, 0.5f));
				max.preserveAspect = true;
				max.SetNativeSize();

				max.SetActive(true);
			}
		}
	}
}
