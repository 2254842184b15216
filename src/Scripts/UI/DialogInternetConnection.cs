/*
 * Keeps the player in this dialog until the network is back. The ShowNoInternet message opens it.
 * Pressing OK disables it and starts a coroutine that asks InternetChecker once a second until a
 * check reports online, then re-enables and closes it. The two icons mirror each check result,
 * while Update cycles four labels through a fixed set of bit strings as an animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using Scripts.IO;
using GameKit.Component;
using GameKit.Logging;
using GameKit.MonoBehaviour;

namespace Scripts.UI
{
	public class DialogInternetConnection : Dialog
	{
		const float framesPerSecond = 14f;

		static readonly string[] bitPatterns =
		{
			"101010",
			"010101",
			"001010",
			"000101",
			"000010",
			"000001",
			"000000",
			"100000",
			"010000",
			"101000",
			"010100",
		};

		private Text bits1;
		private Text bits2;
		private Text bits3;
		private Text bits4;

		private Image noInternetIcon;
		private Image internetIcon;

		public void Update()
		{
			// Seconds times 14 gives a frame counter wrapped into the 11 patterns; at Time.time
			// 1.0, 14 % 11 = 3 picks the fourth pattern.
			int index = (int)(Time.time * framesPerSecond % bitPatterns.Length);

			bits1.text = bitPatterns[index];
			bits2.text = bitPatterns[index];
			bits3.text = bitPatterns[index];
			bits4.text = bitPatterns[index];
		}

		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			noInternetIcon = GetImage("icon_no");
			internetIcon = GetImage("icon_yes");

			bits1 = GetText("bits1");
			bits2 = GetText("bits2");
			bits3 = GetText("bits3");
			bits4 = GetText("bits4");

			Button okButton = GetButton("ok");

			if(okButton != null)
			{
				okButton.onClick.AddListener(OnOkClicked);
			}

			Text label = GetText("lbl_option");

			if(label != null)
			{
				label.SetActive(false);
			}

			noInternetIcon.SetActive(true);
			internetIcon.SetActive(false);

			messageService.Register("ShowNoInternet", Open);
		}

		private void OnOkClicked()
		{
			SetInteractable(false);
			StartCoroutine(Check());
		}

		private IEnumerator Check()
		{
			bool hasInternet = false;

			do
			{
				InternetChecker.Instance.GetHasInternet(isOnline =>
				{
					hasInternet = isOnline;

					noInternetIcon.SetActive(!hasInternet);
					internetIcon.SetActive(hasInternet);
				});

				// The loop tests the flag written by the callback, so a reply that arrives during
				// the wait is seen on the next pass.
				yield return new WaitForSeconds(1f);
			}
			while(!hasInternet);

			SetInteractable(true);

			Close();
		}
	}
}
