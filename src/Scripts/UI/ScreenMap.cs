/*
 * Builds the world-map screen from the "scenes" array of a JSON resource and keeps it in step with
 * saved player progress. LoadSceneData gives each scene a 1-based id in array order and fills
 * MapSceneInfo.Scenes with it. Every later pass looks up the UI elements "lock{id}", "scene{id}",
 * "lbl_shieldcount{id}" and "checkmark{id}" by that id. A locked scene opens once the number of
 * scenes holding all their special items reaches its UnlockAt value, and an animated coroutine
 * plays the unlock. Up to five map pages fade in and out, with the current page kept in
 * PlayerData.MapPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.UI;
using GameKit.Component;
using GameKit.Graphics;
using GameKit.IO;
using GameKit.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scripts.Game;
using Scripts.Scene;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using Caching = UnityEngine.Caching;
using GameObject = UnityEngine.GameObject;

namespace Scripts.UI
{
	/// <summary>
	/// Wires its buttons, dialogs and message handlers in Init, which must run before any other
	/// handler here, since those handlers read the scene table that Init fills.
	/// </summary>
	public class ScreenMap : Screen
	{
		#region Fields

		/// <summary>
		/// The logger is keyed on the declaring type, found by reflection, so log lines carry this
		/// class's name.
		/// </summary>
		private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Kept as a field because UpdateMapPageButtons uses it without a null check.
		/// </summary>
		private Button leftButton;
		/// <summary>
		/// Number of page canvas groups that SetupMapPages actually found, from 0 to 5. It is not
		/// the highest page number: if page3 is missing, three found pages give a count of 3.
		/// </summary>
		private int pageCount;
		private Button rightButton;
		/// <summary>
		/// Kept so a scene button click can cast it to DialogSceneEnter and open it.
		/// </summary>
		private Dialog sceneEnterDialog;

        #endregion

		#region Functions

		/// <summary>
		/// Each button is looked up by name and only wired if found. The dialogs are hooked so that
		/// opening one turns off interaction with this screen and closing it turns interaction back
		/// on.
		/// </summary>
		public override void Init(CanvasGroup group)
		{
			LogEx.Method(log, "ScreenMap");

			base.Init(group);

			var optionsButton = GetButton("options");
			if (optionsButton != null)
			{
				var dialog = layoutManager.GetDialog("dialog-options");
				if (dialog != null)
				{
					dialog.OnOpening += OnDialogOpening;
					dialog.OnClosed += OnDialogClosed;
					optionsButton.onClick.AddListener(dialog.Open);
				}
			}

	        // The share button and its icon are always hidden.
	        var shareButton = GetButton("share");
	        if (shareButton != null)
	        {
		        var image = GetImage("icon_share");
		        if (image != null)
		        {
			        image.SetActive(false);
		        }

		        shareButton.SetActive(false);
	        }
		    
			var moreGamesButton = GetButton("moregames");
			if (moreGamesButton != null)
			{
				moreGamesButton.onClick.AddListener(() =>
				{
					messageService.Send("Ads.ShowOfferWall");
				});
			}

			var cartButton = GetButton("cart");
			if (cartButton != null)
			{
				cartButton.onClick.AddListener(() =>
				{
					messageService.Send("ShowCart");
				});
			}

			var scoresButton = GetButton("scores");
			if (scoresButton != null)
			{
				scoresButton.onClick.AddListener(OnScoresButtonClick);
			}

			var achievementsButton = GetButton("achievements");
			if (achievementsButton != null)
			{
				achievementsButton.onClick.AddListener(OnAchievementsButtonClick);
			}

			// Both page arrows need to be found, because UpdateMapPageButtons, called below,
			// dereferences leftButton and rightButton directly.
			leftButton = GetButton("left");
			if (leftButton != null)
			{
			    leftButton.onClick.AddListener(OnLeftButtonClick);
			}

			rightButton = GetButton("right");
			if (rightButton != null)
			{
			    rightButton.onClick.AddListener(OnRightButtonClick);
			}

			sceneEnterDialog = layoutManager.GetDialog("dialog-sceneenter");
			if (sceneEnterDialog != null)
			{
				sceneEnterDialog.OnOpening += OnDialogOpening;
				sceneEnterDialog.OnClosed += OnDialogClosed;
			}

			var welcomeDialog = layoutManager.GetDialog("dialog-welcome");
			if (welcomeDialog != null)
			{
				welcomeDialog.OnOpening += OnDialogOpening;
				welcomeDialog.OnClosed += OnDialogClosed;
			}

            var cartDialog = layoutManager.GetDialog("dialog-cart");
		    if (cartDialog != null)
		    {
		        cartDialog.OnOpening += OnDialogOpening;
		        cartDialog.OnClosed += OnDialogClosed;
		    }

		    // Must come before the page setup and map updates below, which walk
		    // MapSceneInfo.Scenes. It throws IOException if the resource text is empty.
		    LoadSceneData("scenes.json");

			messageService.Register("OnSceneDownloaded", OnSceneDownloaded);
			messageService.Register("ReturnToMapBegin", ReturnToMapBegin);
			messageService.Register("ReturnToMapEnd", ReturnToMapEnd);
			messageService.Register("ReturnToMap", ReturnToMap);
	        messageService.Register("ResetPlayer", ResetPlayer);

			// On a cloud-data update, rebuilds each lock from saved progress. It removes any
			// UnlockAnim and Animator left on the lock by a running unlock and restores the lock's
			// scale, so a half-played animation does not stay on screen. It then refreshes the
			// counts, the unlocks and the checkmarks.
			messageService.Register("Cloud.Update", () =>
			{
				foreach (var pair in MapSceneInfo.Scenes)
				{
                    bool isLocked = !PlayerData.GetIsSceneUnlocked(pair.Value.Name);

					var sceneLock = GetImage(string.Format("lock{0}", pair.Key));
					if (sceneLock != null)
					{
						Destroy(sceneLock.GetComponent<UnlockAnim>());
						Destroy(sceneLock.GetComponent<Animator>());
						sceneLock.transform.localScale = Vector3.one;
						sceneLock.gameObject.SetActive(isLocked);
					}

                    var sceneButton = GetButton(string.Format("scene{0}", pair.Key));
                    if (sceneButton != null)
                    {
                        sceneButton.interactable = !isLocked;
                    }
				}
				
                UpdateMap();
                UpdateMapUnlockScenes();
                UpdateMapShieldCheckmarks();
			});

		    // Must run before UpdateMapPageButtons, which compares MapPage against the pageCount
		    // set here.
		    SetupMapPages();
            UpdateMapPageButtons();

            UpdateMap();
            UpdateMapShieldCheckmarks();

			// The cheat panel is added only in development builds.
			if (Debug.isDebugBuild)
			{
                DebugAddCheats();
            }
		}

		public override IEnumerator Show(float duration)
		{
			yield return StartCoroutine(FadeIn(duration));
		}

		/// <summary>
		/// Loads the "debug-cheats" prefab, puts an instance under this screen with its local
		/// layout kept, and wires the cheat buttons. The lookups come after the SetParent call.
		/// </summary>
		private void DebugAddCheats()
		{
			// find the debug cheat panel
			var prefab = Resources.Load("debug-cheats", typeof(GameObject));
			var panel = Instantiate(prefab) as GameObject;
		    if (panel != null)
		    {
		        panel.transform.SetParent(transform, false);

		        // wire up reset button
		        var resetButton = GetButton("reset");
		        if (resetButton != null)
		        {
		            resetButton.onClick.AddListener(ResetPlayer);
		        }

		        var shieldButton = GetButton("shield");
		        if (shieldButton != null)
		        {
		            shieldButton.onClick.AddListener(DebugAddShield);
		        }

		        var unlockButton = GetButton("unlock");
		        if (unlockButton != null)
		        {
		            unlockButton.onClick.AddListener(DebugUnlockAll);
		        }

				// wire up clear cache button
		        var clearButton = GetButton("clear");
		        if (clearButton != null)
		        {
					// Clears Unity's asset-bundle cache.
					clearButton.onClick.AddListener(() => Caching.CleanCache());
		        }

				var rateMeButton = GetButton("rateme");
				if (rateMeButton != null)
				{
					rateMeButton.onClick.AddListener(() =>
					{
					    messageService.Send("Ads.ShowMediation");
					});
				}
		    }
		}

		/// <summary>
		/// Wipes saved progress but keeps two things: the per-scene download versions and the
		/// language. These are read before PlayerData.Reset and written back after it, then saved.
		/// The map is then rebuilt from the scene definitions.
		/// </summary>
		private void ResetPlayer()
		{
            // cache off the version numbers which are not bundled and will not undo.
            var cachedDownloadVersions = MapSceneInfo.Scenes.ToDictionary(p => p.Value.Name, p => PlayerData.GetSceneDownloadVersion(p.Value.Name));

            var language = PlayerData.Language;

		    PlayerData.Reset();

            // then restore the cached download versions.
		    PlayerData.Language = language;

            foreach (var pair in cachedDownloadVersions)
			{
                PlayerData.SetSceneDownloadVersion(pair.Key, pair.Value);
            }

            PlayerData.Save();

			// Re-derives the locks from each scene's UnlockAt rather than from the saved flags,
			// and returns to page 1.
			OnFinaleResetPlayer();

			UpdateMap();
			UpdateMapUnlockScenes();
			// With false, every checkmark is hidden and every count label shown. The default true
			// only turns checkmarks on, so checkmarks for now-incomplete scenes would stay visible
			// after the reset.
			UpdateMapShieldCheckmarks(false);

			// reset achievements too
			messageService.Send("Social.ResetAchievements");
		}

		/// <summary>
		/// Marks every scene and both of its extra game modes as unlocked, and hides every lock
		/// immediately without the unlock animation.
		/// </summary>
		private void DebugUnlockAll()
		{
            foreach (var pair in MapSceneInfo.Scenes)
            {
                var sceneName = pair.Value.Name;

                // Unlock scene
                PlayerData.SetIsSceneUnlocked(sceneName, true);

                // Lock
                var sceneLock = GetImage(string.Format("lock{0}", pair.Key));
                if (sceneLock != null)
                {
                    Destroy(sceneLock.GetComponent<UnlockAnim>());
                    Destroy(sceneLock.GetComponent<Animator>());
                    sceneLock.transform.localScale = Vector3.one;
                    sceneLock.gameObject.SetActive(false);
                }

                // Scene button
                var sceneButton = GetButton(string.Format("scene{0}", pair.Key));
                if (sceneButton != null)
                {
                    sceneButton.interactable = true;
                }
                
                // Game mode
                PlayerData.SetIsBlitzGameModeUnlocked(sceneName, true);
                PlayerData.SetIsUnlimitedGameModeUnlocked(sceneName, true);
			}
		}

		/// <summary>
		/// Gives one random unfound shield to the first scene still below the maximum. When every
		/// scene is full, FirstOrDefault returns a default pair whose Value is null, and nothing
		/// happens.
		/// </summary>
		private void DebugAddShield()
		{
			// Find first scene that is not at max shields
			var scene = MapSceneInfo.Scenes.FirstOrDefault(pair => PlayerData.GetSpecialItemCount(pair.Value.Name) < PlayerData.MaxSpecialItemCount);
			if (scene.Value != null)
			{
				// Get scene name
				var sceneName = scene.Value.Name;

				// Setup all possible shield ids
				var allShieldIds = new List<string>
				{
					string.Format("sc_{0}_interstate1", sceneName),
					string.Format("sc_{0}_interstate2", sceneName),
					string.Format("sc_{0}_interstate3", sceneName),
					string.Format("sc_{0}_interstate4", sceneName),
					string.Format("sc_{0}_interstate5", sceneName)
				};

				// Get shields already found
			    var foundIds = PlayerData.GetSpecialItems(sceneName).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

				// Exclude shields already found
				var unfoundIds = allShieldIds.Where(s => !foundIds.Contains(s)).ToList();
				if (unfoundIds.Any())
				{
					// Add shield
					var index = new System.Random().Next(0, unfoundIds.Count());
					var shieldId = unfoundIds.ElementAt(index);
					PlayerData.AddSpecialItem(sceneName, shieldId);
					messageService.Send("Social.ReportAchievement", new AchievementInfo(sceneName, GetShieldPercentCompleted(sceneName)));
                    UpdateMap();
                    UpdateMapUnlockScenes();
                    UpdateMapShieldCheckmarks();
                }
            }
		}

	    /// <summary>
	    /// Casting to float avoids integer division, and the cast to long truncates. For example, 3
	    /// of 5 gives 60, and 1 of 3 gives 33.33, returned as 33.
	    /// </summary>
	    private long GetShieldPercentCompleted(string sceneName)
	    {
		    var count = PlayerData.GetSpecialItemCount(sceneName);
		    var percent = (count / (float) PlayerData.MaxSpecialItemCount) * 100f;
		    return (long) percent;
	    }

		/// <summary>
		/// Only the page equal to MapPage is active with alpha 1, and every other found page is
		/// inactive with alpha 0. A MapPage with no matching page leaves all pages hidden.
		/// </summary>
		private void SetupMapPages()
		{
		    pageCount = 0;

		    var page1 = GetCanvasGroup("page1");
            if (page1 != null)
            {
                ++pageCount;
                page1.alpha = (PlayerData.MapPage == 1 ? 1 : 0);
                page1.SetActive(PlayerData.MapPage == 1);
            }

            var page2 = GetCanvasGroup("page2");
            if (page2 != null)
            {
                ++pageCount;
                page2.alpha = (PlayerData.MapPage == 2 ? 1 : 0);
                page2.SetActive(PlayerData.MapPage == 2);
            }

            var page3 = GetCanvasGroup("page3");
            if (page3 != null)
            {
                ++pageCount;
                page3.alpha = (PlayerData.MapPage == 3 ? 1 : 0);
                page3.SetActive(PlayerData.MapPage == 3);
            }

            var page4 = GetCanvasGroup("page4");
            if (page4 != null)
            {
                ++pageCount;
                page4.alpha = (PlayerData.MapPage == 4 ? 1 : 0);
                page4.SetActive(PlayerData.MapPage == 4);
            }

		    var page5 = GetCanvasGroup("page5");
		    if (page5 != null)
		    {
		        ++pageCount;
		        page5.alpha = (PlayerData.MapPage == 5 ? 1 : 0);
		        page5.SetActive(PlayerData.MapPage == 5);
		    }
		}

		/// <summary>
		/// A scene counts as locked here when its UnlockAt is not 0. That state is written both to
		/// the UI and to PlayerData.
		/// </summary>
		private void OnFinaleResetPlayer()
		{
			// reset player locks
            foreach (var pair in MapSceneInfo.Scenes)
            {
                var isLocked = !(pair.Value.UnlockAt == 0);

                var sceneLock = GetImage(string.Format("lock{0}", pair.Key));
                if (sceneLock != null)
                {
                    Destroy(sceneLock.GetComponent<UnlockAnim>());
                    Destroy(sceneLock.GetComponent<Animator>());
                    sceneLock.transform.localScale = Vector3.one;
                    sceneLock.gameObject.SetActive(isLocked);
                }

                var sceneButton = GetButton(string.Format("scene{0}", pair.Key));
                if (sceneButton != null)
                {
                    sceneButton.interactable = !isLocked;
                }

                PlayerData.SetIsSceneUnlocked(pair.Value.Name, !isLocked);
            }

            // reset pages
            PlayerData.MapPage = 1;
            SetupMapPages();
            UpdateMapPageButtons();
        }

		/// <summary>
		/// Interaction stays off until FadeMapPages finishes. UpdateMapPageButtons then keeps the
		/// next page within 1..pageCount.
		/// </summary>
		private void OnRightButtonClick()
		{
            LogEx.Method(log);

            messageService.Send("PlaySfx", "buttonClick");

		    SetInteractable(false);
            StartCoroutine(FadeMapPages(PlayerData.MapPage + 1));
		}

		private void OnLeftButtonClick()
		{
            LogEx.Method(log);

		    messageService.Send("PlaySfx", "buttonClick");

			SetInteractable(false);
			StartCoroutine(FadeMapPages(PlayerData.MapPage - 1));
		}

		/// <summary>
		/// Fades the current page out over 1.25 s, hides it, shows the target page and fades it in
		/// over 1.5 s, about 2.75 s in all. MapPage changes only after both fades, so the lookup of
		/// the outgoing page still uses the old page number.
		/// </summary>
		private IEnumerator FadeMapPages(int page)
		{
			const float fadeFrom = 1.0f;
			const float fadeTo = 0.0f;

            var outgoingPage = GetCanvasGroup(string.Format("page{0}", PlayerData.MapPage));
            yield return StartCoroutine(outgoingPage.FadeAlpha(fadeFrom, fadeTo, 1.25f));

            outgoingPage.SetActive(false);

            var incomingPage = GetCanvasGroup(string.Format("page{0}", page));
		    incomingPage.SetActive(true);
            yield return StartCoroutine(incomingPage.FadeAlpha(0, 1, 1.5f));

            PlayerData.MapPage = page;

		    SetInteractable(true);
		    UpdateMapPageButtons();
            UpdateMapUnlockScenes();
            UpdateMapShieldCheckmarks();
        }

		/// <summary>
		/// For example, with pageCount 3: on page 1 only the right arrow is enabled, and on page 3
		/// only the left one.
		/// </summary>
		private void UpdateMapPageButtons()
		{
			leftButton.interactable = (PlayerData.MapPage > 1);
		    rightButton.interactable = (PlayerData.MapPage < pageCount);
		}

		private void OnAchievementsButtonClick()
		{
			messageService.Send("Social.ShowAchievements");
		}

		private void OnScoresButtonClick()
		{
			// The leaderboard id is "leaderboard." followed by the current game mode name in lower
			// case.
			messageService.Send("Social.ShowLeaderBoard",
				string.Format("leaderboard.{0}", PlayerData.CurrentGameMode.ToString().ToLower()));
		}

		/// <summary>
		/// The first time every scene is full, sets IsFirstTimeFinale and asks for the finale
		/// instead of showing the map, so the finale is shown only once. Otherwise the map is shown
		/// at alpha 0 and fades in over 1 second.
		/// </summary>
		private void ReturnToMap()
		{
            if (IsFinale())
            {
                PlayerData.IsFirstTimeFinale = true;

                messageService.Send("OnShowFinale");
            }
            else
            {
                ReturnToMapBegin();

                canvasGroup.alpha = 0;
                StartCoroutine(FadeIn(1f));
            }
		}

		/// <summary>
		/// Second half of returning to the map: re-enables input, runs any pending unlocks and
		/// refreshes the checkmarks.
		/// </summary>
		private void ReturnToMapEnd()
		{
		    SetInteractable(true);
            UpdateMapUnlockScenes();
            UpdateMapShieldCheckmarks();
			messageService.Send("Ads.ShowBanner");
		}

		/// <summary>
		/// First half: shows the screen and refreshes the shield counts.
		/// </summary>
		private void ReturnToMapBegin()
		{
			SetActive(true);
            UpdateMap();
		}

		/// <summary>
		/// All returns true on an empty scene table, so with no scenes this is true whenever the
		/// finale flag is unset.
		/// </summary>
		private bool IsFinale()
		{
            return (!PlayerData.IsFirstTimeFinale && MapSceneInfo.Scenes.All(pair => PlayerData.GetSpecialItemCount(pair.Value.Name) >= PlayerData.MaxSpecialItemCount));
        }

		/// <summary>
		/// Counts are written with the invariant culture, so the digits do not vary with the device
		/// locale.
		/// </summary>
		private void UpdateMap()
		{
			foreach (var pair in MapSceneInfo.Scenes)
            {
                var sceneName = pair.Value.Name;
                var id = pair.Key;
                var specialItemCount = PlayerData.GetSpecialItemCount(sceneName);
                var label = GetText(string.Format("lbl_shieldcount{0}", id));
                if (label != null)
                {
                    label.text = specialItemCount.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

		/// <summary>
		/// The completed count is taken once, before the loop. For example, with 2 full scenes, a
		/// locked scene with UnlockAt 2 opens and one with UnlockAt 3 stays locked. Buttons that
		/// are not active, such as those on hidden pages, are skipped. Their unlock waits until
		/// their page is shown.
		/// </summary>
		private void UpdateMapUnlockScenes()
		{
            // Count how many have all special items
            var completedSceneCount = MapSceneInfo.Scenes.Count(pair => GetIsSceneSpecialItemComplete(pair.Value.Name));

            foreach (var pair in MapSceneInfo.Scenes)
            {
                var sceneName = pair.Value.Name;
                var id = pair.Key;
				
                var sceneButton = GetButton(string.Format("scene{0}", id));
                if (!sceneButton.IsActive())
                {
                    continue;
                }

                if (!PlayerData.GetIsSceneUnlocked(sceneName))
                {
                    var unlockAt = pair.Value.UnlockAt;
                    if (completedSceneCount >= unlockAt)
                    {
                        // Reports the newly opened scene at 0 percent.
                        messageService.Send("Social.ReportAchievement", new AchievementInfo(sceneName, 0));
                        
						// Unlock scenes
					    StartCoroutine(UnlockScene(id));
						PlayerData.SetIsSceneUnlocked(sceneName, true);
                    }
                }
            }
        }

		/// <summary>
		/// With isEnabled true, only complete scenes change: their checkmark is shown and their
		/// count label hidden. Nothing is switched back. With false, every checkmark is hidden and
		/// every count shown. Both elements must exist for each id.
		/// </summary>
		private void UpdateMapShieldCheckmarks(bool isEnabled = true)
		{
            foreach (var pair in MapSceneInfo.Scenes)
            {
                var sceneName = pair.Value.Name;
                var id = pair.Key;
                var checkmark = GetImage(string.Format("checkmark{0}", id));
                var countLabel = GetText(string.Format("lbl_shieldcount{0}", id));
                if (isEnabled)
                {
                    if (GetIsSceneSpecialItemComplete(sceneName))
                    {
                        checkmark.SetActive(true);
                        countLabel.SetActive(false);
                    }
                }
                else
                {
					checkmark.SetActive(false);
                    countLabel.SetActive(true);
                }
            }
		}

	    /// <summary>
	    /// Runs the unlock sequence with map input off: a 0.1 s pause, then a popup at the button's
	    /// position, a 0.25 s pause, the unlock sound and the lock animation, and after 2 s the
	    /// lock is hidden and input restored.
	    /// </summary>
	    private IEnumerator UnlockScene(int id)
		{
			LogEx.Method(log, id);

			SetInteractable(false);

			// wait a moment before popping to let ui settle before showing movement
			yield return new WaitForSeconds(0.1f);

			var sceneButton = GetButton(string.Format("scene{0}", id));
			sceneButton.interactable = true;
			messageService.Send<object>("UnlockScene", sceneButton.transform.position);

			// wait a moment before unlocking to let popup settle before showing movement
			yield return new WaitForSeconds(0.25f);

			messageService.Send("PlaySfx", "unlock");

			var sceneLock = GetImage(string.Format("lock{0}", id));
			// The component is fetched again after a fixed-update step, so that it has started
			// before ShowAnim is called.
			sceneLock.gameObject.AddComponent<UnlockAnim>();

			// wait a frame to let UnlockAnim start to run before getting the anim component
			yield return new WaitForFixedUpdate();

			var unlockAnim = sceneLock.GetComponent<UnlockAnim>();
			unlockAnim.ShowAnim();

			// wait for anim to finish then reset
			yield return new WaitForSeconds(2f);

			SetInteractable(true);
			unlockAnim.ResetAnim();
			sceneLock.gameObject.SetActive(false);
		}

	    /// <summary>
	    /// Uses exact equality with the maximum, whereas IsFinale uses &gt;=.
	    /// </summary>
	    private static bool GetIsSceneSpecialItemComplete(string sceneName)
	    {
            return (PlayerData.GetSpecialItemCount(sceneName) == PlayerData.MaxSpecialItemCount);
        }

	    private void OnSceneDownloaded()
		{
			// disable map interaction so player cannot go back
			SetActive(false);
		}

        #region Scene Data

        /// <summary>
        /// Resources are loaded by name without the extension, so "scenes.json" becomes "scenes".
        /// Ids start at 1 and follow the order of the "scenes" array, which ties each entry to its
        /// numbered UI elements.
        /// </summary>
        private void LoadSceneData(string fileName)
		{
			LogEx.Method(log, fileName);

			var contents = ResourcesHelper.LoadText(Path.GetFileNameWithoutExtension(fileName));
			if (string.IsNullOrEmpty(contents))
			{
				throw new IOException(string.Format("Unable to load {0}", fileName));
			}

			using (var reader = new StringReader(contents))
			using (JsonTextReader jsonReader = new JsonTextReader(reader))
			{
				// Setup dynamics from json
				var rootObj = JObject.Load(jsonReader);
				if (rootObj == null)
				{
					return;
				}
				
				var j = 0;
				var elementDataList = rootObj["scenes"].Children();
				foreach (var elementData in elementDataList)
				{
					ProcessSceneData(elementData, ++j);
				}
			}
		}

		/// <summary>
		/// Requires "name" and "texture" and throws InvalidOperationException if either is missing.
		/// For "locked", the negated saved unlock state is passed to GetValue as its default. For
		/// "unlockat", 0 is passed.
		/// </summary>
		private void ProcessSceneData(JToken elementData, int id)
		{
			if (elementData["name"] == null)
			{
				throw new InvalidOperationException("Missing element name");
			}
			if (elementData["texture"] == null)
			{
				throw new InvalidOperationException("Missing element texture");
			}

			var sceneName = elementData["name"].Value<string>();
			var texture = elementData["texture"].Value<string>();
			var locked = elementData["locked"].GetValue(!PlayerData.GetIsSceneUnlocked(sceneName));
			var unlockAt = elementData["unlockat"].GetValue(0);

			log.DebugFormat("id {0} texture {1} sceneName {2} locked {3}", id, texture, sceneName, locked);
			
			var sceneLock = GetImage(string.Format("lock{0}", id));
			if (sceneLock != null)
			{
				sceneLock.gameObject.SetActive(locked);
			}

			var sceneImage = GetImage(string.Format("map_scene{0}", id));
			if (sceneImage != null)
			{
				sceneImage.sprite = TextureManager.GetSprite(texture);
				sceneImage.preserveAspect = true;
				sceneImage.SetNativeSize();
			}

			var sceneButton = GetButton(string.Format("scene{0}", id));
			if (sceneButton != null)
			{
				sceneButton.interactable = !locked;
				// The lambda captures this scene's name and texture. The name is passed twice,
				// once as the scene name and once as the file name.
				sceneButton.onClick.AddListener(() =>
					OnSceneButtonClicked(sceneName, texture, sceneName));
			}
			
			// Writes the resolved state back, so a "locked" value in the JSON replaces the saved
			// flag.
			PlayerData.SetIsSceneUnlocked(sceneName, !locked);

		    // The key is the same id used in every "lock{id}" and "scene{id}" lookup.
		    MapSceneInfo.Scenes.Add(id, new SceneButtonInfo(sceneName, unlockAt, texture));
		}

		/// <summary>
		/// Closes any open balloon help, fills in the scene-enter dialog and opens it. Its opening
		/// handler then turns off map input.
		/// </summary>
		private void OnSceneButtonClicked(string sceneName, string texture, string fileName)
		{
			LogEx.Method(log, sceneName);

			messageService.Send("BalloonHelpManager.CloseAll");
			
			if (sceneEnterDialog != null)
			{
				((DialogSceneEnter) sceneEnterDialog).SetupScene(sceneName, texture, fileName);
				sceneEnterDialog.Open();
			}
		}

		private void OnDialogClosed(object sender, EventArgs eventArgs)
		{
			SetInteractable(true);
		}

		private void OnDialogOpening(object sender, EventArgs eventArgs)
		{
			SetInteractable(false);
		}

		#endregion

		#endregion
    }
}
