/*
 * Shows the end-of-scene results and records new bests. Open, triggered by the
 * OpenDialogSceneComplete message, adds the accuracy bonus to the score, updates best time and
 * best score in PlayerData, zeroes the labels, sets the special-item marks and reports the best
 * score. Once opening finishes, SetupDialog plays the item reward if relaxed mode is on and
 * OnSpecialItemClicked has set isSpecialItemFound. ShowFlow then counts each value up in turn.
 * Return stops the animations and leaves for the map from an ad message callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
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
	public class DialogSceneComplete: Dialog
	{
		static readonly ILog log = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private Text accuracyLabel;
		private bool isNewBestScore;
		private bool isSpecialItemFound;
		private Text newHighScore;
		private int score;
		private int accuracyBonus;
		private Text scoreLabel;
		private Text shieldLabel;
		private float time;
		private Text timeLabel;
		private Text newBestTime;
		private Text accuracyBonusLabel;
		private Text bestScoreLabel;
		private Text bestTimeLabel;
		private bool isNewBestTime = false;

		public override void Init(CanvasGroup group)
		{
			LogEx.Method(log);

			base.Init(group);

			shieldLabel = GetText("lbl_shieldfound");

			// At start every special-item slot is hidden, found image and check mark alike.
			SetupSpecialItems(PlayerData.MaxSpecialItemCount, false, false);

			Button returnButton = GetButton("return");

			if(returnButton != null)
			{
				returnButton.onClick.AddListener(OnReturnButtonClick);
			}

			messageService.Register("OpenDialogSceneComplete", Open);
			messageService.Register<SpecialItem1>("OnSpecialItemClicked", OnSpecialItemClicked);
			messageService.Register("OnSceneDownloaded", delegate() { isSpecialItemFound = false; });

			isSpecialItemFound = false;

			OnOpened += SetupDialog;
		}

		public override void Open ()
		{
			score = 0;
			time = 0f;
			accuracyBonus = 0;

			timeLabel = GetText("lbl_timecount");
			scoreLabel = GetText("lbl_scorecount");
			accuracyLabel = GetText("lbl_accuracycount");
			accuracyBonusLabel = GetText("lbl_accuracybonuscount");

			scoreLabel.text = String.Format("{0:N0}", score);
			accuracyLabel.text = "0%";
			accuracyBonusLabel.text = String.Format("{0:N0}", accuracyBonus);

			timeLabel.text = String.Format("{0:D2}:{1:D2}", (int)(time / 60), (int)(time % 60));

			// The bonus is accuracy times the configured value, truncated: accuracy 0.87 with a
			// setting of 1000 gives 870. That bonus is added to the current score on every Open.
			accuracyBonus = (int)(PlayerData.Accuracy * ConfigData.GetInt("scene.accuracybonus"));
			PlayerData.CurrentScore += accuracyBonus;

			bestScoreLabel = GetText("lbl_highscorecount");
			bestTimeLabel = GetText("lbl_besttimecount");

			// A stored best of zero means none yet, so min would keep zero; the branch below then
			// takes the current time as the first best. A time under the stored best is a new best.
			isNewBestTime = PlayerData.CurrentTime < PlayerData.GetBestTime();
			PlayerData.SetBestTime(Math.Min(PlayerData.CurrentTime, PlayerData.GetBestTime()));


			float bestTime = PlayerData.GetBestTime();

			if(bestTime == 0)
			{
				isNewBestTime = true;
				bestTime = PlayerData.CurrentTime;
				PlayerData.SetBestTime(bestTime);
			}

			bestTimeLabel.text = String.Format("{0:D2}:{1:D2}", (int)(bestTime / 60), (int)(bestTime % 60));

			newHighScore = GetText("lbl_newhighscore");
			newHighScore.SetActive(false);

			newBestTime = GetText("lbl_newbesttime");
			newBestTime.SetActive(false);

			isNewBestScore = false;

			if(PlayerData.CurrentScore > PlayerData.GetBestScore())
			{
				PlayerData.SetBestScore(PlayerData.CurrentScore);
				isNewBestScore = true;
			}

			// The best-score label starts at 0 and is counted up to the stored best in ShowFlow.
			bestScoreLabel.text = String.Format("{0:N0}", 0);

			int count = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName);

			// Outside relaxed mode the check marks always show; in relaxed mode only when every item was
			// already collected and none was found this run.
			bool showCheckMark = PlayerData.CurrentGameMode != GameMode.Relaxed || (!isSpecialItemFound && count == PlayerData.MaxSpecialItemCount);

			// The local flag goes in as isActive, so the found images and check marks of all slots
			// are shown or hidden together.
			SetupSpecialItems(PlayerData.MaxSpecialItemCount, showCheckMark, true);

			shieldLabel.SetActive(false);

			base.Open();

			// Reports the stored best score, not this run's score, for the current scene and mode.
			messageService.Send<ScoreInfo>("Social.ReportScore", new ScoreInfo(PlayerData.CurrentSceneName, PlayerData.GetBestScore(), PlayerData.CurrentGameMode));
		}

		private void SetupDialog(object sender, EventArgs e)
		{
			if(PlayerData.CurrentGameMode == GameMode.Relaxed && isSpecialItemFound)
			{
				int count = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName);

				// The stored count names the slot to animate; a count of 2 starts the effects at
				// check2_found.
				Image shield = GetImage(string.Format("check{0}_found", count));

				messageService.Send<object>("ShowShields", shield.transform.position);
				messageService.Send<string>("PlaySfx", "reward");

				isSpecialItemFound = false;

				// Only slots 1 to count are switched on, found image and check mark both.
				SetupSpecialItems(count, true);

				shieldLabel.SetActive(true);
				StartCoroutine(ShowLabelAnim(shieldLabel));
			}

			StartCoroutine(ShowFlow());
		}


		private void SetupSpecialItems(int specialItemCount, bool isActive, bool showCheckMark = false)
		{
			// Slots are numbered from 1, matching the check{n} and check{n}_found image names.
			for(int i = 1; i <= specialItemCount; i++)
			{
				Image found = GetImage(string.Format("check{0}_found", i));

				if(found != null)
				{
					found.SetActive(isActive);
				}

				Image checkMark = GetImage(string.Format("check{0}", i));

				if(checkMark != null)
				{
					checkMark.SetActive(isActive && showCheckMark);
				}
			}
		}

		/// <summary>
		/// Each stage waits for its count-up to finish before the next one starts. The label pop
		/// animations are started without waiting, so they run alongside the later stages.
		/// </summary>
		private IEnumerator ShowFlow()
		{
			float duration = 0.5f;

			yield return StartCoroutine(ShowUpdate(duration, 0f, PlayerData.Accuracy, 
				result =>
			{
				accuracyLabel.text = string.Format("{0:0%}", result);
			}));

			messageService.Send<object>("ShowStars", accuracyBonusLabel.transform.position);
			yield return StartCoroutine(ShowUpdate(duration, 0f, accuracyBonus, 
				result =>
			{
				accuracyBonusLabel.text = string.Format("{0:N0}", result);
			}));

			yield return StartCoroutine(ShowUpdate(duration, 0f, PlayerData.CurrentScore, 
				result =>
			{
				scoreLabel.text = string.Format("{0:N0}", result);
			}));

			messageService.Send<object>("ShowStars", bestScoreLabel.transform.position);
			yield return StartCoroutine(ShowUpdate(duration, 0f, PlayerData.GetBestScore(), 
				result =>
			{
				bestScoreLabel.text = string.Format("{0:N0}", result);
			}));

			if(isNewBestScore)
			{
				messageService.Send<string>("PlaySfx", "reward");

				newHighScore.SetActive(true);
				StartCoroutine(ShowLabelAnim(newHighScore));
			}

			yield return StartCoroutine(ShowUpdate(duration, 0f, PlayerData.CurrentTime, 
				result =>
			{
				// Seconds are split into minutes and seconds; 125.7 gives 02:05.
				timeLabel.text = String.Format("{0:D2}:{1:D2}", (int)(result / 60), (int)(result % 60));
			}));

			messageService.Send<object>("ShowStars", bestTimeLabel.transform.position);
			yield return StartCoroutine(ShowUpdate(duration, 0f, PlayerData.GetBestTime(), 
				result =>
			{
				bestTimeLabel.text = String.Format("{0:D2}:{1:D2}", (int)(result / 60), (int)(result % 60));
			}));

			if(isNewBestTime)
			{
				messageService.Send<string>("PlaySfx", "reward");

				newBestTime.SetActive(true);
				StartCoroutine(ShowLabelAnim(newBestTime));
			}
		}

		private IEnumerator ShowUpdate(float duration, float from, float to, Action<float> action)
		{
			float t = 0.0f;

			// The last step pushes t past 1, and Clamp01 makes that final call land exactly on the
			// target. At 0.5 s and 60 frames per second this takes about 30 frames.
			while(t <= 1.0f)
			{
				t += Time.deltaTime / duration;
				action.Invoke(Mathf.Lerp(from, to, Mathf.Clamp01(t)));

				yield return null;
			}
		}

		private IEnumerator ShowLabelAnim(Text label)
		{
			// Fades the label from clear to white, holds it for 0.45 s, then fades it back to
			// clear.
			yield return StartCoroutine(label.ScaleAndColor(0.25f, 0.5f, 1f, Color.clear, Color.white));

			yield return new WaitForSeconds(0.45f);

			yield return StartCoroutine(label.ScaleAndColor(1, 1f, 3f, Color.white, Color.clear));
		}

		private void OnSpecialItemClicked(SpecialItem1 specialItem)
		{
			LogEx.Method(log, specialItem);

			isSpecialItemFound = true;
		}

		private void OnReturnButtonClick()
		{
			messageService.Send("KillParticles");

			// Stopping the coroutines ends any count-up or label animation still running. The
			// labels are hidden so none of them is left visible on the next opening.
			StopAllCoroutines();

			shieldLabel.SetActive(false);
			newHighScore.SetActive(false);
			newBestTime.SetActive(false);

			// Returning to the map and closing happen in the callback handed to the ad message, so
			// both wait until the handler of that message invokes it.
			messageService.Send<Action>("Ads.ShowInterstitialAdWithVideo", 
				delegate
				{
					messageService.Send("ReturnToMap");
					Close();
				
				});
		}
	}
}
