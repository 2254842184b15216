/*
 * Runs the in-scene HUD: each frame it eases the shown score toward the earned score, advances the
 * game clock and tip timer, and counts screen clicks, treating clicks on empty space as misses.
 * Init runs once, fetching widgets, parking the top and bottom bars offscreen and registering the
 * message handlers through which the scene drives everything else. Per scene, OnSceneDownloaded
 * calls ResetHud, and OnLoaderFadeOut slides the bars in with Show, which turns input on at its
 * end. IsCompleted and IsPaused are shared gates that stop the clock, clicks and the hint
 * countdown. IgnoreRaycast makes a UI object click-through.
 */
using System;
using System.Collections;
using System.Globalization;
using GameKit.Component;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using GameKit.Services;
using Scripts.Game;
using Scripts.Scene;
using UnityEngine;
using UnityEngine.UI;
using GameMode = Scripts.Scene.GameMode;

namespace Scripts.UI
{
  public class HudScene : Hud
  {
    #region Variables
    private static readonly ILog log = new UnityLogger(typeof(HudScene));
    /// <summary>
    /// Vertical distance the bars travel when hidden: the bottom bar rests at y = -260 and the top
    /// bar at y = 260; Init, Hide and Show all use it as the offscreen position.
    /// </summary>
    private const int slideOffset = 260;
    /// <summary>
    /// Countdown start for Blitz, read in ResetHud; OnSceneComplete gives the time taken as
    /// blitzTime - time.
    /// </summary>
    private float blitzTime;
    private int comboBonus;
    private int comboBonusInc;
    /// <summary>
    /// Item hits in Blitz since the last miss; the combo bonus starts on the second hit.
    /// </summary>
    private int comboClickedCount;
    /// <summary>
    /// Earned score; score below is the shown value, which eases toward it.
    /// </summary>
    private int currentScore;
    private Button hintButton;
    private Image hintOverlay;
    /// <summary>
    /// Shared hit buffer for LinecastNonAlloc so a click allocates nothing; Update only checks
    /// whether the hit count is zero.
    /// </summary>
    private static readonly RaycastHit2D[] raycastHits = new RaycastHit2D[10];
    private bool isHintUsed;
    /// <summary>
    /// Last item hit, whose ClickedTime is stamped with the game clock; Update ignores a mouse-down
    /// within 0.2 s of that stamp.
    /// </summary>
    private Item itemClicked;
    private int itemClicks;
    private int itemsLeft;
    private Text itemsLeftCountLabel;
    private Text itemsLeftLabel;
    /// <summary>
    /// Time.time of the previous item hit outside Blitz; 0 means no hit yet, so the first hit earns
    /// no speed bonus.
    /// </summary>
    private float lastTimeClicked;
    /// <summary>
    /// Seconds until the next automatic tip; each item hit and each expiry set it back to
    /// tipTimerStartTime.
    /// </summary>
    private float tipTimer;
    private float tipTimerStartTime;
    private int score;
    private Text scoreLabel;
    /// <summary>
    /// Seconds since the last score gain; UpdateScore clamps it to 1, so each count-up takes one
    /// second.
    /// </summary>
    private float scoreTime;
    private int shieldCount;
    private Text shieldLabel;
    private string specialItemId;
    private int speedBonus;
    private int speedBonusInc;
    private int speedBonusMax;
    private float speedBonusTime;
    private int startScore;
    /// <summary>
    /// Game clock in seconds: counts up from 0, or down from blitzTime in Blitz.
    /// </summary>
    private float time;
    /// <summary>
    /// Colour of the active timer label, captured in ResetHud so the next reset can restore it
    /// after the alerts turn it yellow or red.
    /// </summary>
    private Color timerColor;
    private Text timerLabel;
    /// <summary>
    /// Mouse-downs on the scene that were not over UI and not within 0.2 s of an item hit; the
    /// accuracy figure uses it.
    /// </summary>
    private int totalClicks;
    #endregion

    #region Properties

    /// <summary>
    /// Set when time runs out or the scene completes; stops the clock, click counting, the hint
    /// countdown and Show's final enabling.
    /// </summary>
    public bool IsCompleted { get; set; }

    /// <summary>
    /// Set by the menu button and cleared by Resume; freezes the clock and the hint countdown.
    /// </summary>
    public bool IsPaused { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Unity stops calling Update while SetIsEnabled(false) has this component disabled, so the
    /// score, clock and click checks all halt together.
    /// </summary>
    public void Update()
    {
      // Runs before the pause checks in UpdateTime, so a count-up in progress still finishes while
      // paused or completed.
      UpdateScore();
      UpdateTime();

      // Two or more touches, or one touch that is moving, counts as a gesture such as a pinch or
      // pan, so it is not scored as a click; a tap begins on the frame of its click.
      var isGesture = Input.touchSupported && (Input.touchCount > 1 || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved));

      // A click counts only if it is new: with an item stamped at 12.3 s, a mouse-down at 12.4 s
      // differs by 0.1 s and is skipped.
      if (Input.GetMouseButtonDown(0) && !IsCompleted && !isGesture)
      {
        // check if the click is a new click
        // Abs, as the Blitz clock counts down.
        if (itemClicked == null || Math.Abs(time - itemClicked.ClickedTime) > 0.2f)
        {
          // don't allow screen clicks when any UI elements are active
          if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() ||
              UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0))
          {
            // Leaves Update for this frame; the score and clock were already advanced above.
            return;
          }

          // Counted before the hit test, so hits and misses both raise it.
          totalClicks++;
          var position = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);

          // check the number of items under the mouse location
          var hitCount = Physics2D.LinecastNonAlloc(position, position, raycastHits);

          // if nothing was hit, it's a miss click, so end combo
          if (hitCount == 0)
          {
            // A zero-length linecast reports colliders at the click point; with none, the Blitz
            // combo restarts, while the speed bonus is left alone.
            comboBonus = 0;
            comboClickedCount = 0;
            log.DebugFormat("Miss Click");

            // The world position goes out boxed as an object.
            messageService.Send<object>("OnMissClick", position);
          }
        }
      }
    }

    /// <summary>
    /// Restores per-scene state; OnSceneDownloaded calls it. StopAllCoroutines comes first so a
    /// hint countdown, timer alert, star flash or slide from the previous scene cannot write to the
    /// widgets afterwards. It ends with the HUD disabled until Show turns it on.
    /// </summary>
    public void ResetHud()
    {
      StopAllCoroutines();

      IsCompleted = false;
      IsPaused = false;

      itemClicked = null;

      var sceneName = MonoBehaviourSingleton<Scripts.Scene.Scene>.Instance.SceneName;
      // PlayerData is set up for this scene before any of its values are read below.
      PlayerData.Init(sceneName);

      if (timerLabel != null)
      {
        timerLabel.color = timerColor;
      }

      blitzTime = SceneLevels.BlitzTime;
      // For example, a Blitz time of 180 starts the clock at 180, which shows 03:00.
      time = PlayerData.CurrentGameMode == GameMode.Blitz ? blitzTime : 0.0f;

      ShowTime();

      // reset max found flag
      isMaxFound = false;
      isHintUsed = false;

      speedBonusTime = ConfigData.GetInt("scene.speedbonustime");
      speedBonusMax = ConfigData.GetInt("scene.speedbonusmax");
      speedBonusInc = ConfigData.GetInt("scene.speedbonus");
      speedBonus = 0;

      lastTimeClicked = 0.0f;

      comboClickedCount = 0;

      comboBonus = 0;
      comboBonusInc = ConfigData.GetInt("scene.combobonus");

      tipTimerStartTime = ConfigData.GetFloat("scene.tiptimer");
      tipTimer = tipTimerStartTime;

      totalClicks = 0;
      itemClicks = 0;
      // Zeroes both the earned and the shown score, so no count-up runs from the previous scene's
      // total.
      currentScore = score = 0;
      scoreLabel.text = string.Format("{0:N0}", score);

      // An empty id means no special item was hit this scene; OnSceneComplete checks for that.
      specialItemId = string.Empty;

      // Starts from the saved count for this scene; OnSpecialItemComplete raises it.
      shieldCount = PlayerData.GetSpecialItemCount(sceneName);
      shieldLabel.text = shieldCount.ToString(CultureInfo.InvariantCulture);

      // The hint overlay is hidden and the button usable again, as at the end of OnHintCountDown.
      hintOverlay.fillAmount = 1.0f;
      hintOverlay.enabled = false;
      hintButton.interactable = true;

      UpdateShield();

      // show appropriate item list (which list depends on sceneinfo)
      var silhouette = GetCanvasGroup("itemlist-silhouette");
      var word = GetCanvasGroup("itemlist-word");

      // The timer label depends on the item mode; timerColor is read after this choice, so it
      // belongs to the active label.
      if (SceneLevels.ItemMode == ItemMode.Silhouette)
      {
        timerLabel = GetText("lbl_scene_timer-silhouette");
        silhouette.SetActive(true);
        word.SetActive(false);
      }
      else
      {
        timerLabel = GetText("lbl_scene_timer");
        silhouette.SetActive(false);
        word.SetActive(true);
      }

      timerColor = timerLabel.color;

      SetIsEnabled(false);
    }

    /// <summary>
    /// Runs once for the HUD. The message handlers registered at its end must exist before
    /// OnSceneDownloaded arrives, and the HUD is left disabled until a Show completes.
    /// </summary>
    public override void Init(CanvasGroup group)
    {
      LogEx.Method(log, "HudScene");

      base.Init(group);

      {
        var button = GetButton("menu");

        if (button != null)
        {
          button.onClick.AddListener(OnMenuButtonClick);
        }
      }

      {
        hintButton = GetButton("hint");

        if (hintButton != null)
        {
          hintButton.onClick.AddListener(OnHintButtonClick);
        }
      }

      {
        itemsLeftCountLabel = GetText("lbl_item_count");
        itemsLeftLabel = GetText("lbl_itemsleft");
        scoreLabel = GetText("lbl_scorecount");
        shieldLabel = GetText("lbl_shield_count");
      }

      // get hint images
      {
        hintOverlay = GetImage("hint_timer_overlay");

        if (hintOverlay != null)
        {
          hintOverlay.type = Image.Type.Filled;
          hintOverlay.fillOrigin = (int)Image.Origin360.Top;
          hintOverlay.fillClockwise = false;
          hintOverlay.fillAmount = 1.0f;
          hintOverlay.enabled = false;
        }
      }

      // add components
      {
        var listGroup = GetCanvasGroup("listSilhouette");
        if (listGroup != null)
        {
          // Item list behaviours are added at runtime to whichever list groups exist.
          listGroup.gameObject.AddComponent<ItemListSilhouette>();
        }
      }

      {
        var listGroup = GetCanvasGroup("listA");
        if (listGroup != null)
        {
          listGroup.gameObject.AddComponent<ItemListLarge>();
        }
      }

      {
        var listGroup = GetCanvasGroup("listB");
        if (listGroup != null)
        {
          listGroup.gameObject.AddComponent<ItemListSmall>();
        }
      }

      // reset init position for top and bottom ui
      {
        // The bars start offscreen, so the first Show slides them in.
        var bottom = GetCanvasGroup("bottom").GetComponent<RectTransform>();
        if (bottom != null)
        {
          bottom.anchoredPosition = new Vector2(0, -slideOffset);
        }

        var top = GetCanvasGroup("top").GetComponent<RectTransform>();
        if (top != null)
        {
          top.anchoredPosition = new Vector2(0, slideOffset);
        }
      }

      // register dialog events
      {
        var scene = layoutManager.GetDialog("dialog-sceneunlocked");
        if (scene != null)
        {
          // Counterpart to ShowShield, which disables the HUD and items before asking for this
          // dialog.
          scene.OnClosed += (sender, args) =>
          {
            SetIsEnabled(true);
            messageService.Send<object>("EnableItems", true);
          };
        }
      }

      {
        var help = layoutManager.GetDialog("dialog-scenehelp");
        if (help != null)
        {
          // The HUD stays disabled while help is open; closing help enables the HUD and items,
          // which is how Show's non-enabling branch ends.
          help.OnOpening += (sender, args) =>
          {
            SetIsEnabled(false);
          };

          help.OnClosed += (sender, args) =>
          {
            SetIsEnabled(true);
            messageService.Send<object>("EnableItems", true);
          };
        }
      }

      // register message handlers
      messageService.Register("OnSceneDownloaded", OnSceneDownloaded);
      // Payload-less messages map straight to methods.
      messageService.Register("ResumeScene", Resume);
      messageService.Register("OnSceneComplete", OnSceneComplete);
      messageService.Register("OnLoaderFadeOut", OnLoaderFadeOut);
      messageService.Register("ReturnToMapBegin", ReturnToMapBegin);
      messageService.Register("ReturnToMap", ReturnToMap);
      messageService.Register("OnSpecialItemComplete", OnSpecialItemComplete);
      // Typed payloads: the handlers receive the clicked item itself.
      messageService.Register<Item>("OnItemClicked", OnItemClicked);
      messageService.Register<SpecialItem1>("OnSpecialItemClicked", OnSpecialItemClicked);
      messageService.Register<HiddenItem>("OnHiddenItemClicked", OnHiddenItemClicked);
      messageService.Register<object>("SetItemCount", SetItemCount);

      // Input stays off until Show finishes.
      SetIsEnabled(false);
    }

    /// <summary>
    /// Undoes OnMenuButtonClick: clearing IsPaused restarts the clock and hint countdown, and the
    /// bars slide back in over 0.75 s, matching Pause, with Show re-enabling input at the end
    /// unless the scene completed.
    /// </summary>
    public void Resume()
    {
      LogEx.Method(log);

      IsPaused = false;
      StartCoroutine(Show(0.75f));
      messageService.Send<object>("EnableItems", true);
    }

    /// <summary>
    /// Time.deltaTime moves the clock either way; the tip timer runs in every mode. With a tip time
    /// of 20, twenty unpaused seconds without an item hit bring a tip.
    /// </summary>
    private void UpdateTime()
    {
      if (IsCompleted || IsPaused)
      {
        return;
      }

      if (PlayerData.CurrentGameMode == GameMode.Blitz)
      {
        time -= Time.deltaTime;
      }
      else
      {
        time += Time.deltaTime;
      }

      // update tip timer, if it's reached, show the next special tip
      tipTimer -= Time.deltaTime;
      if (tipTimer <= 0.0f)
      {
        tipTimer = tipTimerStartTime;
        // check for special items first
        ShowTip();
      }

      ShowTime();
    }

    /// <summary>
    /// A special item takes priority over a hidden one; with neither present, no tip is sent. The
    /// tip timer calls it, and so does OnItemClicked when one item is left.
    /// </summary>
    private void ShowTip()
    {
      var specialItem = MonoBehaviourSingleton<Scripts.Scene.Scene>.Instance.GetSpecialItem1();
      if (specialItem != null)
      {
        messageService.Send("ShowTip", specialItem as Item);
      }
      else
      {
        var hiddenItem = MonoBehaviourSingleton<Scripts.Scene.Scene>.Instance.GetHiddenItem();
        if (hiddenItem != null)
        {
          messageService.Send("ShowTip", hiddenItem as Item);
        }
      }
    }

    /// <summary>
    /// The casts truncate, so 95.7 s becomes 95 and shows 01:35; a clock just below zero, such as
    /// -0.4, also shows 00:00.
    /// </summary>
    private void ShowTime()
    {
      var minutes = (int)time / 60;
      var seconds = (int)time % 60;

      if (PlayerData.CurrentGameMode == GameMode.Blitz)
      {
        // Once per shown second, not on every frame of it.
        if (minutes == 0 && timerLabel.text != string.Format("{0:D2}:{1:D2}", minutes, seconds))
        {
          // These checks compare against the label text before the last line rewrites it. At 00:30
          // a sound plays and the label turns yellow, at 00:05 the flashing starts, and at 00:00
          // OnSceneOutOfTime sets IsCompleted, which stops UpdateTime calling here again.
          if (seconds == 30)
          {
            messageService.Send("PlaySfx", "timerAlert");
            timerLabel.color = Color.yellow;
          }

          if (seconds == 5)
          {
            StartCoroutine(ShowTimerAlert());
          }

          if (seconds <= 0)
          {
            OnSceneOutOfTime();
          }
        }
      }

      // update time label
      if (timerLabel != null)
      {
        timerLabel.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
      }
    }

    /// <summary>
    /// Plays a sound and then runs alternating yellow-to-red and red-to-yellow scale steps one
    /// after another, ten in all, with a second sound before the last pair.
    /// </summary>
    private IEnumerator ShowTimerAlert()
    {
      messageService.Send("PlaySfx", "timerAlert");
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.0f, 1.5f, Color.yellow, Color.red));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.5f, 0.75f, Color.red, Color.yellow));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.0f, 1.5f, Color.yellow, Color.red));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.5f, 0.75f, Color.red, Color.yellow));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.0f, 1.5f, Color.yellow, Color.red));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.5f, 0.75f, Color.red, Color.yellow));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.0f, 1.5f, Color.yellow, Color.red));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.5f, 0.75f, Color.red, Color.yellow));

      messageService.Send("PlaySfx", "timerAlert");
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.0f, 1.5f, Color.yellow, Color.red));
      yield return StartCoroutine(timerLabel.ScaleAndColor(0.5f, 1.5f, 1.0f, Color.red, Color.yellow));
    }

    /// <summary>
    /// Eases linearly from startScore to currentScore: from 100 toward 300, half a second in shows
    /// 200. The label is rewritten every frame, even once the target is reached.
    /// </summary>
    private void UpdateScore()
    {
      scoreTime += Time.deltaTime;
      score = (int)Mathf.Lerp(startScore, currentScore, Mathf.Clamp(scoreTime, 0.0f, 1.0f));
      scoreLabel.text = string.Format("{0:N0}", score);
    }

    /// <summary>
    /// In Relaxed mode the count shows while below the maximum, the checkmark shows at the maximum,
    /// and the empty shield is always present; other modes show only the disabled icon. ResetHud is
    /// the only caller, so visibility is set once per scene.
    /// </summary>
    private void UpdateShield()
    {
      var empty = GetImage("dialog_shield_empty");
      var checkmark = GetImage("dialog_shield_checkmark");
      var disabled = GetImage("dialog_shield_disabled");

      shieldLabel.SetActive(PlayerData.CurrentGameMode == GameMode.Relaxed && shieldCount < PlayerData.MaxSpecialItemCount);
      checkmark.SetActive(PlayerData.CurrentGameMode == GameMode.Relaxed && shieldCount == PlayerData.MaxSpecialItemCount);
      empty.SetActive(PlayerData.CurrentGameMode == GameMode.Relaxed);
      disabled.SetActive(!(PlayerData.CurrentGameMode == GameMode.Relaxed));
    }

    /// <summary>
    /// The count and label change even when paused or completed; only the shield animation is
    /// skipped.
    /// </summary>
    private void OnSpecialItemComplete()
    {
      shieldCount++;
      shieldLabel.text = shieldCount.ToString(CultureInfo.InvariantCulture);

      if (IsCompleted || IsPaused)
      {
        return;
      }

      StartCoroutine(ShowShield());
    }

    /// <summary>
    /// Slides the bars out over one second before deactivating and sending ReturnToMapEnd, whereas
    /// ReturnToMapBegin deactivates at once with no message.
    /// </summary>
    private void ReturnToMap()
    {
      StartCoroutine(FadeOutToMap());
    }

    private IEnumerator FadeOutToMap()
    {
      yield return StartCoroutine(Hide(1.0f));
      SetActive(false);
      messageService.Send("ReturnToMapEnd");
    }

    private void ReturnToMapBegin()
    {
      SetActive(false);
    }

    /// <summary>
    /// Turns the frame loop, the HUD's interactability and pinch zoom on or off together.
    /// </summary>
    private void SetIsEnabled(bool isEnabled)
    {
      enabled = isEnabled;
      SetInteractable(isEnabled);
      PinchZoom.SetIsEnabled(isEnabled);
    }


    /// <summary>
    /// Once the loader has faded, the bars slide in over 1.5 s and the item list is shown.
    /// </summary>
    private void OnLoaderFadeOut()
    {
      StartCoroutine(Show(1.5f));

      messageService.Send("ShowItemList");

      Analytics.TrackEvent("Start Scene", new System.Collections.Generic.Dictionary<string, object>()
      {
        { "scene", PlayerData.CurrentSceneName },
        { "mode", PlayerData.CurrentGameMode }
      });
    }

    /// <summary>
    /// Input goes off first, so nothing is clickable mid-slide. Each frame t grows by deltaTime /
    /// duration: at 60 fps with 0.75 s that is about 0.022, so around 45 frames. SmoothStep eases
    /// both ends.
    /// </summary>
    private IEnumerator Hide(float duration)
    {
      SetIsEnabled(false);

      var bottom = GetCanvasGroup("bottom").GetComponent<RectTransform>();
      var top = GetCanvasGroup("top").GetComponent<RectTransform>();

      var t = 0.0f;
      while (t <= 1.0f)
      {
        t += Time.deltaTime / duration;
        var value = Mathf.Clamp(t, 0.0f, 1.0f);

        if (bottom != null)
        {
          bottom.anchoredPosition = new Vector2(0, Mathf.SmoothStep(0, -slideOffset, value));
        }

        if (top != null)
        {
          top.anchoredPosition = new Vector2(0, Mathf.SmoothStep(0, slideOffset, value));
        }

        yield return null;
      }

      // Snaps to the exact offscreen positions, whatever the last frame's clamped value was.
      if (bottom != null)
      {
        bottom.anchoredPosition = new Vector2(0, -slideOffset);
      }

      if (top != null)
      {
        top.anchoredPosition = new Vector2(0, slideOffset);
      }
    }

    /// <summary>
    /// Mirrors Hide but leaves input as it is during the slide and decides at the end whether to
    /// enable it.
    /// </summary>
    private IEnumerator Show(float duration)
    {
      var bottom = GetCanvasGroup("bottom").GetComponent<RectTransform>();
      var top = GetCanvasGroup("top").GetComponent<RectTransform>();

      var t = 0.0f;
      while (t <= 1.0f)
      {
        t += Time.deltaTime / duration;
        var value = Mathf.Clamp(t, 0.0f, 1.0f);

        if (bottom != null)
        {
          bottom.anchoredPosition = new Vector2(0, Mathf.SmoothStep(-slideOffset, 0, value));
        }

        if (top != null)
        {
          top.anchoredPosition = new Vector2(0, Mathf.SmoothStep(slideOffset, 0, value));
        }

        yield return null;
      }

      if (bottom != null)
      {
        bottom.anchoredPosition = Vector2.zero;
      }

      if (top != null)
      {
        top.anchoredPosition = Vector2.zero;
      }

      // A scene completed while the bars slid in keeps its input off.
      if (IsCompleted)
      {
        yield break;
      }

      // When IsFirstTimeScene is false, the HUD stays disabled and help is requested; the help
      // dialog's close, hooked in Init, enables it. When true, the HUD and items are enabled at
      // once.
      SetIsEnabled(PlayerData.IsFirstTimeScene);
      if (!PlayerData.IsFirstTimeScene)
      {
        messageService.Send("ShowSceneHelp");
      }
      else
      {
        messageService.Send<object>("EnableItems", true);
      }
    }

    /// <summary>
    /// The payload must be a boxed int, or the cast throws. Exactly 1 picks the singular key; 0 or
    /// 5 pick the plural one.
    /// </summary>
    private void SetItemCount(object itemCount)
    {
      itemsLeft = (int)itemCount;
      itemsLeftCountLabel.text = itemsLeft.ToString(CultureInfo.InvariantCulture);
      itemsLeftLabel.text = locale.GetText(itemsLeft == 1 ? "@itemleft" : "@itemsleft");
    }

    /// <summary>
    /// Reached from ShowTime when the Blitz clock shows 00:00. Setting IsCompleted freezes the
    /// clock, ignores clicks, ends any hint countdown and keeps Show from enabling input; nothing
    /// is saved here.
    /// </summary>
    private void OnSceneOutOfTime()
    {
      LogEx.Method(log);

      Analytics.TrackEvent("Scene Fail", new System.Collections.Generic.Dictionary<string, object>()
      {
        { "scene", PlayerData.CurrentSceneName }
      });

      // disable input
      SetInteractable(false);
      IsCompleted = true;

      messageService.Send("OnSceneOutOfTime");
    }

    private void OnSceneComplete()
    {
      LogEx.Method(log);

      StopCoroutine("ShowTimerAlert");

      // disable input
      SetInteractable(false);
      IsCompleted = true;

      // save data
      // format: score, time, accuracy
      PlayerData.Accuracy = Mathf.Clamp01((float)itemClicks / (totalClicks + itemClicks));
      // Time taken: in Blitz with 180 s given and 45 s left this is 135.
      PlayerData.CurrentTime = PlayerData.CurrentGameMode == GameMode.Blitz ? blitzTime - time : time;
      PlayerData.CurrentScore = currentScore;
      PlayerData.TotalScore += currentScore;

      // get special
      if (PlayerData.CurrentGameMode == GameMode.Relaxed)
      {
        // Only in Relaxed mode, and only if a special item was hit, is it saved and the shield
        // achievement reported.
        if (!string.IsNullOrEmpty(specialItemId))
        {
          PlayerData.AddSpecialItem(specialItemId);

          var info = new AchievementInfo(PlayerData.CurrentSceneName, GetShieldPercentCompleted());
          messageService.Send("Social.ReportAchievement", info);
        }
      }

      // increase total played scene count
      PlayerData.SetScenePlayedCount(PlayerData.GetScenePlayedCount() + 1);

      // max item found
      if (isMaxFound)
      {
        // Raised once per completed scene in which a hidden item was hit; 3 of a total of 12
        // reports 25.
        PlayerData.SetMaxFoundCount(PlayerData.GetMaxFoundCount() + 1);

        var maxFoundCount = PlayerData.GetMaxFoundCount();

        // check if all max items for all scenes were found, save this flag then submit achievement
        PlayerData.SetIsMaxFound(true);
        float percentCompleted = maxFoundCount / (float)PlayerData.TotalMaxCount;

        var info = new AchievementInfo("everymax", (int)(percentCompleted * 100.0f));
        messageService.Send("Social.ReportAchievement", info);
      }

      // Saves after every PlayerData write above; the analytics below read the stored shield
      // count.
      PlayerData.Save();

      Analytics.TrackEvent("Scene Complete", new System.Collections.Generic.Dictionary<string, object>()
      {
        { "scene", PlayerData.CurrentSceneName },
        { "shields", PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName) },
        { "maxfound", isMaxFound }
      });
    }

    /// <summary>
    /// Read in OnSceneComplete after AddSpecialItem. The percentage truncates: 2 of 3 gives 66.
    /// </summary>
    private long GetShieldPercentCompleted()
    {
      var count = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName);
      return (int)((count / (float)PlayerData.MaxSpecialItemCount) * 100.0f);
    }

    /// <summary>
    /// Resets and then activates the HUD; it stays disabled until the loader fade-out runs Show.
    /// </summary>
    private void OnSceneDownloaded()
    {
      LogEx.Method(log);

      ResetHud();
      SetActive(true);
    }

    /// <summary>
    /// Set by a hidden-item hit, cleared in ResetHud and read in OnSceneComplete.
    /// </summary>
    private bool isMaxFound;

    /// <summary>
    /// Stamps the hit for Update's 0.2 s check, counts it, restarts the tip timer and adds a
    /// configured gain with no combo or speed bonus.
    /// </summary>
    private void OnHiddenItemClicked(HiddenItem hiddenItem)
    {
      LogEx.Method(log, hiddenItem.name);

      isMaxFound = true;

      hiddenItem.ClickedTime = time;
      itemClicked = hiddenItem;
      itemClicks++;

      // reset tip timer
      tipTimer = tipTimerStartTime;

      var gain = ConfigData.GetInt("scene.hiddenitem");
      currentScore += gain;

      messageService.Send("ShowScore", new FloatingTextInfo { Score = gain, Position = hiddenItem.transform.position });
      UpdateCurrentScore();
      messageService.Send("ShowMaxFound");
    }

    /// <summary>
    /// The gain depends on whether this hit would complete the set: with a maximum of 3 and 2
    /// saved, count is 3 and the larger gain applies. A later special hit replaces specialItemId.
    /// </summary>
    private void OnSpecialItemClicked(SpecialItem1 specialItem)
    {
      LogEx.Method(log, specialItem.name);

      specialItem.ClickedTime = time;
      itemClicked = specialItem;
      itemClicks++;

      // reset tip timer
      tipTimer = tipTimerStartTime;

      specialItemId = specialItem.Id;

      var count = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName) + 1;
      var gain = ConfigData.GetInt(count >= PlayerData.MaxSpecialItemCount ? "scene.allspecialitem" : "scene.specialitem");
      currentScore += gain;

      messageService.Send("ShowScore", new FloatingTextInfo { Score = gain, Position = specialItem.transform.position });
      UpdateCurrentScore();
    }

    /// <summary>
    /// Adds the base gain and, while no hint has been used, a bonus by mode. The items-left count
    /// drops only when the item's whole set is complete.
    /// </summary>
    private void OnItemClicked(Item item)
    {
      LogEx.Method(log, item.name);

      item.ClickedTime = time;
      itemClicked = item;
      itemClicks++;

      // reset tip timer
      tipTimer = tipTimerStartTime;

      var gain = ConfigData.GetInt("scene.item");
      currentScore += gain;

      messageService.Send("ShowScore", new FloatingTextInfo { Score = gain, Position = item.transform.position });

      // handle bonus only if a hint wasn't used
      if (!isHintUsed)
      {
        if (PlayerData.CurrentGameMode == GameMode.Blitz)
        {
          // combo bonus
          comboClickedCount++;

          // With an increment of 10, hits one to four give bonuses of 0, 10, 20 and 30; a miss in
          // Update starts the count over.
          if (comboClickedCount > 1)
          {
            comboBonus += comboBonusInc;
            currentScore += comboBonus;

            messageService.Send("ShowComboBonus",
              new FloatingTextInfo { Score = comboBonus, Position = item.transform.position, ComboCount = comboClickedCount });
          }
        }
        else
        {
          // With an increment of 5, a maximum of 20 and a 2 s window, quick hits give 5, 10, 15,
          // 20, 20; a slower hit earns nothing and resets the bonus. Time.time keeps running while
          // paused.
          if (lastTimeClicked > 0.0f)
          {
            if (Time.time - lastTimeClicked <= speedBonusTime)
            {
              speedBonus = Math.Min(speedBonus + speedBonusInc, speedBonusMax);
              currentScore += speedBonus;

              messageService.Send("ShowSpeedBonus", new FloatingTextInfo { Score = speedBonus, Position = item.transform.position });
            }
            else
            {
              speedBonus = 0;
            }
          }
          lastTimeClicked = Time.time;
        }
      }

      if (item.Set.IsCompleted)
      {
        // update items found label
        itemsLeft--;
        itemsLeftCountLabel.text = itemsLeft.ToString(CultureInfo.InvariantCulture);
        itemsLeftLabel.text = locale.GetText(itemsLeft == 1 ? "@itemleft" : "@itemsleft");

        // With one item or none left, a tip is shown at once instead of waiting for the tip timer.
        if (itemsLeft <= 1)
        {
          ShowTip();
        }
      }

      UpdateCurrentScore();
    }

    /// <summary>
    /// Restarts the count-up from the shown score, so a new gain mid-count eases on with no jump:
    /// shown 150 on the way to 200 with a new target of 300 counts from 150 to 300.
    /// </summary>
    private void UpdateCurrentScore()
    {
      startScore = score;
      scoreTime = 0.0f;
      StartCoroutine(ShowStars("left"));
      StartCoroutine(ShowStars("right"));
    }

    /// <summary>
    /// Skips if the overlay is already showing, so rapid gains don't stack flashes.
    /// </summary>
    private IEnumerator ShowStars(string star)
    {
      var overlay = GetImage("ui_star_" + star + "_overlay");
      if (overlay.IsActive())
      {
        yield break;
      }

      overlay.SetActive(true);
      yield return StartCoroutine(overlay.Scale(0.1f, 1.2f));
      yield return new WaitForSeconds(0.15f);
      yield return StartCoroutine(overlay.Scale(0.1f, 1.0f));
      yield return new WaitForSeconds(0.05f);
      overlay.SetActive(false);
    }

    /// <summary>
    /// The local shieldCount reads the saved count plus one, as OnSpecialItemClicked does, and
    /// hides the field. Reaching the maximum while scenes are still locked disables the HUD and
    /// items for the unlock dialog, whose close re-enables them.
    /// </summary>
    private IEnumerator ShowShield()
    {
      var shield = GetImage("dialog_shield_empty");
      // The starting scale is kept so the pulse returns to it.
      var currentScale = shield.transform.localScale.x;

      yield return StartCoroutine(shield.Scale(0.1f, 1.0f));
      yield return new WaitForSeconds(0.1f);
      yield return StartCoroutine(shield.Scale(0.1f, currentScale));

      // As in OnSpecialItemComplete, a completed scene shows no shield dialog; the unlock dialog's
      // close would turn its input back on.
      if (IsCompleted)
      {
        yield break;
      }

      var shieldCount = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName) + 1;

      if (shieldCount >= PlayerData.MaxSpecialItemCount && !MapSceneInfo.GetAreAllScenesUnlocked())
      {
        SetIsEnabled(false);
        messageService.Send<object>("EnableItems", false);
        messageService.Send("ShowSceneUnlocked");
      }
      else
      {
        messageService.Send("ShowShieldFound");
      }
    }

    /// <summary>
    /// Marks the hint as used, which ends bonuses, and locks the button until OnHintCountDown
    /// finishes.
    /// </summary>
    private void OnHintButtonClick()
    {
      LogEx.Method(log);

      isHintUsed = true;

      // start the hint countdown, set the highlight mask active
      hintOverlay.fillAmount = 1.0f;
      hintOverlay.enabled = true;
      hintButton.interactable = false;

      // call show the hints starting with least found item
      messageService.Send("ShowHint");

      // while the countdown is done, update hint button & scene status to allow clicking items again
      StartCoroutine(OnHintCountDown(ConfigData.GetFloat("scene.hinttime")));
    }

    /// <summary>
    /// Unity keeps running coroutines while the component is disabled, so the inner loop is what
    /// holds the countdown during a pause. The overlay drains from full to empty over duration
    /// seconds of unpaused time, ends early on completion, and always restores the button.
    /// </summary>
    private IEnumerator OnHintCountDown(float duration)
    {
      var t = 0.0f;
      while (t <= 1.0f && !IsCompleted)
      {
        // pause for hint countdown
        while (IsPaused)
        {
          yield return null;
        }

        t += Time.deltaTime / duration;
        hintOverlay.fillAmount = Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp(t, 0.0f, 1.0f));
        yield return null;
      }

      hintOverlay.fillAmount = 1.0f;
      hintOverlay.enabled = false;
      hintButton.interactable = true;
    }

    private void OnMenuButtonClick()
    {
      LogEx.Method(log);

      // Setting IsPaused first freezes the clock and hint countdown before the bars hide.
      IsPaused = true;

      StopCoroutine("ShowStars");
      StopCoroutine("ShowShield");
      messageService.Send("PlaySfx", "buttonClick");
      messageService.Send("PauseScene");
      messageService.Send<object>("EnableItems", false);

      Analytics.TrackEvent("Pause", new System.Collections.Generic.Dictionary<string, object>()
      {
        { "scene", PlayerData.CurrentSceneName }
      });
      Pause();
    }

    /// <summary>
    /// Hide turns input off and slides the bars out over 0.75 s, the same time Resume uses to bring
    /// them back.
    /// </summary>
    private void Pause()
    {
      StartCoroutine(Hide(0.75f));
    }
    #endregion
  }

  /// <summary>
  /// Returning false makes the UI raycaster skip graphics on this object and its children, so
  /// clicks pass through to what lies behind.
  /// </summary>
  public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
  {
    #region Methods

    public bool IsRaycastLocationValid(Vector2 sp, UnityEngine.Camera eventCamera)
    {
      return false;
    }

    #endregion
  }
}
