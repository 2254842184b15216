/*
 * Drives the options dialog. A horizontal snap scroller picks one of five languages, two sliders
 * switch music and sound effects, and buttons open the credits and help dialogs or ask for a
 * player reset through the confirmation dialog. The chosen language is applied when the dialog
 * exits, when a sub-dialog opens or before a reset, and it is saved on application quit. While a
 * sub-dialog or the confirmation is up, this dialog is non-interactive; interaction returns when
 * the sub-dialog closes or the reset answer arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using System;
using GameKit;
using GameKit.Logging;
using GameKit.Component;
using Scripts.Audio;
using Scripts.Game;
using Scripts.Locale;
using Scripts.Scene;

namespace Scripts.UI
{
	public class DialogOptions : Dialog
	{
		static readonly ILog log = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private HorizontalScrollSnap horizontalScrollSnap;
		private Slider musicToggle;
		private Slider sfxToggle;

		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			Button exitButton = GetButton("exit");

			if(exitButton != null)
			{
				exitButton.onClick.AddListener(() =>
				{
					UpdateLanguage();
					Close();
				});
			}

			Button creditButton = GetButton("credits");

			if(creditButton != null)
			{
				Dialog dialog = layoutManager.GetDialog("dialog-credits");

				if(dialog != null)
				{
					// Subscribing to the child dialog's events keeps this dialog disabled for as
					// long as the child is open.
					dialog.OnOpening += OnDialogOpening;
					dialog.OnClosed += OnDialogClosed;

					creditButton.onClick.AddListener(dialog.Open);
				}
			}

			Button helpButton = GetButton("help");

			if(helpButton != null)
			{
				Dialog dialog = layoutManager.GetDialog("dialog-help");

				if(dialog != null)
				{
					dialog.OnOpening += OnDialogOpening;
					dialog.OnClosed += OnDialogClosed;

					helpButton.onClick.AddListener(dialog.Open);
				}
			}

			Button resetButton = GetButton("reset");

			if(resetButton != null)
			{
				resetButton.onClick.AddListener(OnResetButtonClicked);
			}

			ScrollRect scroller = GetScrollRect("scroller");

			if(scroller != null)
			{
				scroller.normalizedPosition = Vector2.zero;

				horizontalScrollSnap = scroller.GetComponent<HorizontalScrollSnap>();

				if(horizontalScrollSnap != null)
				{
					horizontalScrollSnap.Init();
				}
			}

			musicToggle = GetSlider("music");
			sfxToggle = GetSlider("sfx");

			OnOpening += (sender, args) =>
			{
				if(scroller != null)
				{
					int index = 0;

					switch(PlayerData.Language)
					{
						case SystemLanguage.English: index = 0; break;
						case SystemLanguage.French: index = 1; break;
						case SystemLanguage.Italian: index = 2; break;
						case SystemLanguage.German: index = 3; break;
						case SystemLanguage.Spanish: index = 4; break;
					}

					// The five pages span normalized positions 0 to 1 in steps of 0.25, so German
					// (index 3) sits at 0.75; any other saved language falls back to English at 0.
					scroller.horizontalNormalizedPosition = index / 4f;

					horizontalScrollSnap.ChangeBulletsInfo(horizontalScrollSnap.CurrentScreen());
				}

				if(musicToggle != null)
				{
					// Listeners are removed before the saved value is loaded, so loading does not
					// run the handler, which would write the value back and play a click. They are
					// re-added afterwards, so each opening leaves exactly one.
					musicToggle.onValueChanged.RemoveAllListeners();
					musicToggle.value = PlayerData.IsMusicOn ? 1 : 0;

					musicToggle.onValueChanged.AddListener(value => 
					{
						// A slider value of 0 maps to false; any non-zero value counts as on.
						bool isOn = Convert.ToBoolean(value);
						PlayerData.IsMusicOn = isOn;

						MusicPlayer.Instance.Mute(!isOn);
						messageService.Send<string>("PlaySfx", "buttonClick");
					});
				}

				if(sfxToggle != null)
				{
					sfxToggle.onValueChanged.RemoveAllListeners();
					sfxToggle.value = PlayerData.IsSfxOn ? 1 : 0;

					sfxToggle.onValueChanged.AddListener(value =>
					{
						bool isOn = Convert.ToBoolean(value);
						PlayerData.IsSfxOn = isOn;

						SfxPlayer.Instance.Mute(!isOn);
						messageService.Send<string>("PlaySfx", "buttonClick");
					});
				}
			};


		}


		public void OnApplicationQuit()
		{
			PlayerData.Language = GetLanguage();
			PlayerData.Save();
		}

		private void UpdateLanguage()
		{
			SystemLanguage language = GetLanguage();

			if(locale.language != language)
			{
				log.InfoFormat("language {0}", language);

				PlayerData.Language = language;

				// The scene's own Locale object, found by name, is switched as well; then the
				// layout texts reload and UpdateLocale tells other listeners to refresh.
				Scripts.Locale.Locale sceneLocale = GameObject.Find("SceneLocale").GetComponent<Scripts.Locale.Locale>();
				sceneLocale.language = language;

				locale.language = language;
				locale.Load("layout");

				messageService.Send("UpdateLocale");
			}
		}

		private SystemLanguage GetLanguage()
		{
			SystemLanguage language = SystemLanguage.English;

			// Screen 0, or any index outside 1 to 4, gives English, mirroring the switch used on
			// opening.
			int index = horizontalScrollSnap.CurrentScreen();

			switch(index)
			{
				case 1: language = SystemLanguage.French; break;
				case 2: language = SystemLanguage.Italian; break;
				case 3: language = SystemLanguage.German; break;
				case 4: language = SystemLanguage.Spanish; break;
			}

			return language;
		}

		private void OnResetButtonClicked()
		{
			UpdateLanguage();

			messageService.Send<string>("PlaySfx", "buttonClick");

			SetInteractable(false);

			DialogConfirmation dialog = layoutManager.GetDialog("dialog-confirmation") as DialogConfirmation;

			if(dialog != null)
			{
				dialog.SetTitle("@resetplayertitle");
				dialog.SetBody("@quit3");
				dialog.Open(OnYesReset, OnNoReset);
			}
		}

		private void OnNoReset()
		{
			SetInteractable(true);
		}

		private void OnYesReset()
		{
			SetInteractable(true);
			messageService.Send("ResetPlayer");

			// The slider values are written back after the reset message is sent, so PlayerData's
			// audio flags end up matching the sliders.
			PlayerData.IsMusicOn = Convert.ToBoolean(musicToggle.value);
			PlayerData.IsSfxOn = Convert.ToBoolean(sfxToggle.value);
		}


		private void OnDialogClosed(object sender, EventArgs eventArgs)
		{
			SetInteractable(true);
		}

		private void OnDialogOpening(object sender, EventArgs eventArgs)
		{
			UpdateLanguage();

			SetInteractable(false);
		}
	}
}
