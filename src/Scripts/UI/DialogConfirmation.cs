/*
 * A yes/no dialog that runs one of two caller-supplied callbacks only after it has finished
 * closing. Open(onYes, onNo) stores both callbacks, a button click records which one was chosen
 * and starts Close, and the OnClosed handler added in Init invokes the recorded choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using GameKit;
using GameKit.Logging;
using GameKit.Component;
using Scripts.Audio;
using Scripts.Game;
using Scripts.Locale;
using Scripts.Scene;
using Scripts.UI;


namespace Scripts.UI
{
	public class DialogConfirmation : Dialog
	{
		private Action onNoAction;
		private Action onYesAction;
		private Action selectedAction;

		public void SetTitle(string text)
		{
			Text label = GetText("lbl_title");

			if(label != null)
			{
				label.text = locale.GetText(text);
			}
		}

		public void SetBody(string text)
		{
			Text label = GetText("lbl_data");

			if(label != null)
			{
				label.text = locale.GetText(text);
			}
		}

		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			Button yes = GetButton("yes");

			if(yes != null)
			{
				 yes.onClick.AddListener(OnYesClicked);
			}

			Button no = GetButton("no");

			if(no != null)
			{
				no.onClick.AddListener(OnNoClicked);
			}

			// The choice runs from the closed event rather than from the click, so the callback
			// fires after the close completes; a null callback is skipped.
			OnClosed += delegate { if(selectedAction != null) selectedAction(); };
		}

		public void Open(Action onYes ,Action onNo)
		{
			this.onYesAction = onYes;
			this.onNoAction = onNo;

			Open();
		}


		private void OnNoClicked()
		{
			selectedAction = onNoAction;

			Close();
		}

		private void OnYesClicked()
		{
			selectedAction = onYesAction;

			Close();
		}
	}
}
