/*
 * Drives the pre-play dialog for one scene: it shows the preview and title, lets the player pick
 * Relaxed, Blitz or Unlimited mode, shows the best time and score for that mode and starts loading
 * the scene. SetupScene must run before opening, since it stores the file name that keys the
 * PlayerData lookups here. On each opening, PreSetupDialog clears the item checks, syncs the tabs
 * to the saved mode and applies locks. Once the dialog is open, SetupDialog animates the found
 * items and unlocks Blitz or Unlimited when their conditions are met. Play disables interaction,
 * then either loads the cached bundle or checks for internet first.
 */
using GameKit.Component;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using Scripts.Game;
using Scripts.IO;
using Scripts.Scene;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class DialogSceneEnter : Dialog
	{
		private Toggle blitzTabItem;
		/// <summary>
		/// Uniform scale of the unlimited lock icon as laid out, captured in Init; SetLock
		/// reapplies it to either lock whenever it shows one.
		/// </summary>
		private float lockScale;
		private static readonly ILog log = new UnityLogger(typeof(DialogSceneEnter));
		private Toggle relaxedTabItem;
		private Scene.Scene scene;
		/// <summary>
		/// Set by SetupScene; keys the saved mode, best results, unlock flags and bundle name.
		/// </summary>
		private string sceneFileName;
		private Text scoreCount;
		private Text timeCount;
		private Toggle unlimitedTabItem;

		public override void Init(CanvasGroup group)
		{
			log.Method();

			base.Init(group);

			scene = FindObjectOfType<Scene.Scene>();

			unlimitedTabItem = GetToggle("unlimited");
			blitzTabItem = GetToggle("blitz");
			relaxedTabItem = GetToggle("relaxed");

			timeCount = GetText("lbl_timecount");
			scoreCount = GetText("lbl_scorecount");

			if (unlimitedTabItem != null)
			{
				unlimitedTabItem.onValueChanged.AddListener(OnUnlimitedTabActive);
			}

			if (blitzTabItem != null)
			{
				var blitzContent = GetCanvasGroup("content_blitzmode");
				if (blitzContent != null)
				{
					// Blitz content starts hidden, and its listener shows it only while the Blitz
					// tab is on; the unlimited tab has no content panel.
					blitzContent.gameObject.SetActive(false);
					blitzTabItem.onValueChanged.AddListener(isActive => OnBlitzTabActive(blitzContent, isActive));
				}
			}

			if (relaxedTabItem != null)
			{
				var relaxedContent = GetCanvasGroup("content_relaxedmode");
				if (relaxedContent != null)
				{
					relaxedTabItem.onValueChanged.AddListener(isActive => OnRelaxedTabActive(relaxedContent, isActive));
				}
				// A Toggle raises onValueChanged when isOn actually changes, so the listener added
				// above runs here; Relaxed is the default until PreSetupDialog applies the saved
				// mode.
				relaxedTabItem.isOn = true;
			}

			var exitButton = GetButton("exit");
			if (exitButton != null)
			{
				exitButton.onClick.AddListener(Close);
			}

			var playButton = GetButton("play");
			if (playButton != null)
			{
				playButton.onClick.AddListener(LoadScene);
			}

			var blitzLocked = GetImage("blitz_locked");
			if (blitzLocked != null)
			{
				blitzLocked.gameObject.AddComponent<Assets.Scripts.UI.UnlockAnim>();
			}

			var unlimitedLocked = GetImage("unlimited_locked");
			if (unlimitedLocked != null)
			{
				// Only the unlimited lock's scale is recorded, and SetLock uses it for the blitz
				// lock too.
				lockScale = unlimitedLocked.transform.localScale.x;
				unlimitedLocked.gameObject.AddComponent<Assets.Scripts.UI.UnlockAnim>();
			}

			var blitzData = GetText("lbl_data_blitz");
			if (blitzData != null)
			{
				// The Blitz description quotes the same best-score threshold that SetupDialog
				// checks to unlock Unlimited.
				blitzData.text = locale.GetFormatText("@blitz1", ConfigData.GetInt("scene.unlimitedunlock"));
			}

			var internetDialog = layoutManager.GetDialog("dialog-internetconnection");
			if (internetDialog != null)
			{
				// LoadScene turns interaction off and never turns it back on; this handler
				// restores it when the internet-connection dialog closes.
				internetDialog.OnClosed += (sender, args) => SetInteractable(true);
			}

			OnOpening += PreSetupDialog;
			OnOpened += SetupDialog;
			OnClosed += OnClosedDialog;

			messageService.Register("OnSceneDownloaded", OnSceneDownloaded);
		}

		/// <summary>
		/// Each tab handler saves its mode only when it differs from the stored one, so reselecting
		/// the current mode plays no click and writes nothing, but ShowBest still refreshes.
		/// </summary>
		private void OnUnlimitedTabActive(bool isActive)
		{
			if (isActive)
			{
				if (PlayerData.GetGameMode(sceneFileName) != GameMode.Unlimited)
				{
					// If not opening the dialog
					if (gameObject.activeSelf) { messageService.Send("PlaySfx", "tabClick"); }
					PlayerData.SetGameMode(sceneFileName, GameMode.Unlimited);
				}
				ShowBest(GameMode.Unlimited);
			}
		}

		private void OnRelaxedTabActive(CanvasGroup relaxedContent, bool isActive)
		{
			relaxedContent.SetActive(isActive);
			if (isActive)
			{
				if (PlayerData.GetGameMode(sceneFileName) != GameMode.Relaxed)
				{
					// If not opening the dialog
					if (gameObject.activeSelf) { messageService.Send("PlaySfx", "tabClick"); }
					PlayerData.SetGameMode(sceneFileName, GameMode.Relaxed);
				}
				ShowBest(GameMode.Relaxed);
			}
		}

		private void OnBlitzTabActive(CanvasGroup blitzContent, bool isActive)
		{
			blitzContent.SetActive(isActive);
			if (isActive)
			{
				if (PlayerData.GetGameMode(sceneFileName) != GameMode.Blitz)
				{
					// If not opening the dialog
					if (gameObject.activeSelf) { messageService.Send("PlaySfx", "tabClick"); }
					PlayerData.SetGameMode(sceneFileName, GameMode.Blitz);
				}
				ShowBest(GameMode.Blitz);
			}
		}

		private void OnClosedDialog(object sender, EventArgs e)
		{
			StopAllCoroutines();
		}

		private void PreSetupDialog(object sender, EventArgs e)
		{
			log.Method();
			// Hides every found check from 1 to MaxSpecialItemCount, so SetupDialog's fill
			// animation replays from empty on each opening.
			for (var i = 1; i <= PlayerData.MaxSpecialItemCount; i++)
			{
				var foundItem = GetImage(string.Format("check{0}_found", i));
				if (foundItem != null)
				{
					foundItem.SetActive(false);
				}
			}

			var currentGameMode = PlayerData.GetGameMode(sceneFileName);
			// Only the tab matching the saved mode is switched on, and each changed toggle runs
			// its listener, showing or hiding its content panel.
			relaxedTabItem.isOn = (currentGameMode == GameMode.Relaxed);
			blitzTabItem.isOn = (currentGameMode == GameMode.Blitz);
			unlimitedTabItem.isOn = (currentGameMode == GameMode.Unlimited);

			ShowBest(currentGameMode);

			// Locks reflect the stored flags here; SetupDialog may unlock a mode afterwards and
			// animate it open.
			SetLock(unlimitedTabItem, !PlayerData.GetIsUnlimitedGameModeUnlocked(sceneFileName));
			SetLock(blitzTabItem, !PlayerData.GetIsBlitzGameModeUnlocked(sceneFileName));
		}

		private void SetupDialog(object sender, EventArgs eventArgs)
		{
			log.Method();
			var specialItemCount = PlayerData.GetSpecialItemCount(sceneFileName);

			// The item fills run alongside any unlock animations started below, and both stop when
			// the dialog closes or Play is pressed.
			StartCoroutine(ShowSpecialItems(specialItemCount));

			// Blitz unlocks once all special items are found, e.g. a count of 5 with a maximum of
			// 5. The flag is saved before the animation, so closing mid-animation still leaves the
			// mode unlocked at the next opening.
			if (!PlayerData.GetIsBlitzGameModeUnlocked(sceneFileName) && specialItemCount >= PlayerData.MaxSpecialItemCount)
			{
				PlayerData.SetIsBlitzGameModeUnlocked(sceneFileName, true);

				StartCoroutine(UnlockMode(blitzTabItem));
			}

			if (!PlayerData.GetIsUnlimitedGameModeUnlocked(sceneFileName))
			{
				var score = PlayerData.GetBestScore(sceneFileName, GameMode.Blitz);
				var unlockedScore = ConfigData.GetInt("scene.unlimitedunlock");
				// Example: with a threshold of 5000, a best Blitz score of 5200 unlocks Unlimited
				// and 4999 does not.
				if (score >= unlockedScore)
				{
					PlayerData.SetIsUnlimitedGameModeUnlocked(sceneFileName, true);

					StartCoroutine(UnlockMode(unlimitedTabItem));
				}
			}
		}

		private IEnumerator UnlockMode(Toggle tabItem)
		{
			messageService.Send("PlaySfx", "unlock");

			// The lock image is named after the toggle's object with _locked appended, so a toggle
			// named blitz uses blitz_locked; without it, neither the animation nor SetLock runs.
			var modeLock = GetImage(string.Format("{0}_locked", tabItem.name));
			if (modeLock != null)
			{
				var unlockAnim = modeLock.GetComponent<Assets.Scripts.UI.UnlockAnim>();
				// Waits one fixed update, plays the animation, holds it for three seconds, then
				// resets it and swaps the lock for the tab.
				yield return new WaitForFixedUpdate();
				unlockAnim.ShowAnim();
				yield return new WaitForSeconds(3);
				unlockAnim.ResetAnim();

				SetLock(tabItem, false);
			}
		}

		private IEnumerator ShowSpecialItems(int specialItemCount)
		{
			// Items fill one after another, each waiting for the previous one and each 0.1 s
			// shorter, so five items take 1+0.9+0.8+0.7+0.6 = 4 s; counts above five still show
			// five.
			if (specialItemCount >= 1)
			{
				yield return StartCoroutine(ShowSpecialItem(1, 1f));
			}

			if (specialItemCount >= 2)
			{
				yield return StartCoroutine(ShowSpecialItem(2, 0.9f));
			}

			if (specialItemCount >= 3)
			{
				yield return StartCoroutine(ShowSpecialItem(3, 0.8f));
			}

			if (specialItemCount >= 4)
			{
				yield return StartCoroutine(ShowSpecialItem(4, 0.7f));
			}

			if (specialItemCount >= 5)
			{
				yield return StartCoroutine(ShowSpecialItem(5, 0.6f));
			}
		}

		private IEnumerator ShowSpecialItem(int index, float duration)
		{
			var specialItem = GetImage(string.Format("check{0}_found", index));
			if (specialItem != null)
			{
				specialItem.SetActive(true);
				specialItem.type = Image.Type.Filled;
				specialItem.fillOrigin = (int) Image.Origin360.Top;
				specialItem.fillClockwise = true;
				specialItem.fillAmount = 0f;

				// t gains the frame's share of duration; for example, a duration of 0.8 s at 50
				// fps adds 0.025 per frame, about 40 frames. The clamp turns the final
				// overshooting step into a full fill, and SmoothStep eases the start and end.
				var t = 0f;
				while (t <= 1f)
				{
					t += Time.deltaTime/duration;
					specialItem.fillAmount = Mathf.SmoothStep(0f, 1f, Mathf.Clamp(t, 0, 1));
					yield return null;
				}
			}
		}

		private void LoadScene()
		{
			// Interaction stays off for the rest of the load, and only closing the
			// internet-connection dialog restores it.
			SetInteractable(false);

			// Stops any fill or unlock animation still running; unlock flags were saved before
			// their animations started.
			StopAllCoroutines();
			messageService.Send("PlaySfx", "buttonClick");

			// A stored version below 1, such as 0, is treated as 1, and the cache is checked under
			// the file name plus .scene.
			var sceneDownloadVersion = Math.Max(1, PlayerData.GetSceneDownloadVersion(sceneFileName));
			var bundleName = string.Format("{0}.scene", sceneFileName);
			var versionCached = Caching.IsVersionCached(bundleName, sceneDownloadVersion);
			log.DebugFormat("version {0} isVersionCached {1}", sceneDownloadVersion, versionCached);

			if (versionCached)
			{
				scene.LoadScene(sceneFileName);
			}
			else
			{
				// Without a cached bundle, loading waits on the asynchronous internet check; with
				// no connection, ShowNoInternet is sent instead.
				MonoBehaviourSingleton<InternetChecker>.Instance.GetHasInternet(hasInternet =>
				{
					if (hasInternet)
					{
						scene.LoadScene(sceneFileName);
					}
					else  {
						messageService.Send("ShowNoInternet");
					}
				});
			}
		}

		private void OnSceneDownloaded()
		{
			SetActive(false);
		}

		public void SetupScene(string sceneName, string texture, string fileName)
		{
			// Every saved-data lookup in the open handlers and tab listeners uses this name, so it
			// must be set before opening.
			sceneFileName = fileName;

			var scenePreview = GetImage("map_scene");
			if (scenePreview != null)
			{
				scenePreview.sprite = GameKit.Graphics.TextureManager.GetSprite(texture);
				scenePreview.preserveAspect = true;
				scenePreview.SetNativeSize();
			}

			var sceneTitle = GetText("lbl_scenename");
			if (sceneTitle != null)
			{
				sceneTitle.text = locale.GetText(string.Format("@{0}", sceneName));
			}
		}

		private void SetLock(Toggle tabItem, bool isLocked)
		{
			if (tabItem != null)
			{
				// A locked mode hides its tab toggle and shows the lock image in its place;
				// unlocking does the reverse.
				tabItem.SetActive(!isLocked);
				var modeLock = GetImage(string.Format("{0}_locked", tabItem.name));
				if (modeLock != null)
				{
					modeLock.SetActive(isLocked);
					if (isLocked)
					{
						modeLock.transform.localScale = new Vector3(lockScale, lockScale, lockScale);
						modeLock.transform.Rotate(Vector3.zero);
					}
				}
			}
		}

		private void ShowBest(GameMode gameMode)
		{
			var bestTime = PlayerData.GetBestTime(sceneFileName, gameMode);
			var bestScore = PlayerData.GetBestScore(sceneFileName, gameMode);

			// The time is split into whole minutes and seconds, so 125 becomes 2 and 5, shown as
			// 02:05; the score uses N0, which groups thousands by the current culture, e.g.
			// 12,345.
			var minutes = (int) (bestTime/60);
			var seconds = (int) (bestTime%60);

			timeCount.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
			scoreCount.text = string.Format("{0:N0}", bestScore);
		}
	}
}
