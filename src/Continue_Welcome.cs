/*
 * Runs the course hub panel. Each time the panel is enabled it reloads the avatar and scores,
 * picks the game-state mode, refreshes the days-remaining, progress and replay indicators, and
 * sends a status summary through the hub feedback channel. While the panel is active, Update
 * resizes the progress bar, switches to the progress-download panel when a reset is pending, and
 * queues a reset query every ten seconds. A coroutine polls every five seconds for newer server
 * questions. Buttons navigate by setting nextObject and calling PanelButtonPressed, and two tabs
 * swap between the schedule and exhibitor panels.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using static HUB_Feedback;

public class Continue_Welcome : IntroPanel
{
  /// <summary>
  /// Set by the first Awake to run. Later instances leave it unchanged and skip the feedback-data
  /// setup and button caching.
  /// </summary>
  public static Continue_Welcome instance;
  public BeaconConnect beaconConnect;
  public ExhibitorSelect exhibitorSelect;
  public GameObject schedulePanel;
  public GameObject exhibitorPanel;

  /// <summary>
  /// Inspector-assigned text, image and colour targets. avatarImage, progress, daysRemainingText,
  /// progressRatio, progressPercentage and replayWarning may be left unassigned, and they are
  /// null-checked before use.
  /// </summary>
  [Serializable]
  public class Information
  {
    // Information
    public UnityEngine.UI.Image avatarImage;
    public TextMeshProUGUI userName;
    public TextMeshProUGUI globalTitleText;
    public TextMeshProUGUI topTitleText; //required (non level completed)
    public TextMeshProUGUI topText; //required (non level completed)
    public TextMeshProUGUI bottomTitleText;
    public TextMeshProUGUI bottomText;
    public Color continueColor;
    public Color completeColor;
    public Color topicCompleteColor;
    public Color replayColor;

    // LevelCompletedPanel Story
    public StarsAndScore stars;

    public TextMeshProUGUI welcomeText;

    public RectTransform progress;
    public Color progressColor;
    public TextMeshProUGUI progressRatio;
    public TextMeshProUGUI progressPercentage;
    public TextMeshProUGUI daysRemainingText;
    public Image daysWarning;
    public GameObject replayWarning;

    public Image backdrop;
    public Color backdropStandardColor;
    public Color backdropReplayColor;

    public List<Color> replayButtonColors;
    public List<Color> replayTextColors;

    public List<Color> continueButtonColors;
    public List<Color> continueTextColors;

    public GameObject[] ninjaBanners;
  }

  [HeaderAttribute("General")]
  public GameObject getProgressPanel;
  public GameObject replayVideoPanel;
  public GameObject replayLevelPanel;
  public GameObject highScorePanel;
  public GameObject[] continuePanels;
  public GameObject avatarSelectPanel;
  public GameObject updateNowInfo;
  public GameObject getServerQuestions;
  public GameObject endOfGamePanel;

  [HeaderAttribute("Core")]
  public Information information;
  public Selectable buttonDummy;

  public GameObject[] roundIntros;
  public Image[] awards;

  /// <summary>
  /// Filled by FindAllButtons in the first instance's Awake. DisableAllButtons checks it for null,
  /// but EnableAllButtons iterates it directly, so it must be filled before OnEnable runs.
  /// </summary>
  private Button[] buttons;

  /// <summary>
  /// Lets OnEnable repeat the question-version check only after Start has already done it once, so
  /// the first enable does not run it twice.
  /// </summary>
  private bool startCalled;

  /// <summary>
  /// Chooses which way OnClickContinue goes: finished courses go to high scores or the first round
  /// intro, and unfinished courses go to quick registration.
  /// </summary>
  public bool courseFinished;
  Feedback hubFeedback = new Feedback();
  /// <summary>
  /// Created in Awake with zeroed numbers. CoreHandleGameMode overwrites mnemonic, progress, day
  /// and status before each send.
  /// </summary>
  Feedback.Data hubFeedbackData;

  public TMPro.TextMeshProUGUI continueButtonText;
  /// <summary>
  /// OnClickQuickRegistration compares the continue button's current label against this exact text
  /// to choose high scores over registration.
  /// </summary>
  public const string hallOfFame = "Hall of Fame";
  /// <summary>
  /// Game time after which Update may queue the next reset query. It starts at zero, so the first
  /// check passes at once.
  /// </summary>
  private float nextSendtime = 0.0f;
  public bool testSurvey = false;

  List<Selectable> selectableList = new List<Selectable>();

  public ScheduleItem scheduleItem;
  public ExhibitorItem exhibitorItem;
  public Button scheduleButton = null;
  public Button exhibitorButton = null;
  public Sprite buttonFull = null;
  public Sprite buttonEmpty = null;
  public Image scheduleArrow = null;
  public Image exhibitorArrow = null;
  public void Awake()
  {
    base.Awake();
    // The beacon and exhibitor popups are hidden by deactivating their parent objects, and the
    // click handlers reopen them the same way.
    beaconConnect.transform.parent.gameObject.SetActive(false);
    exhibitorSelect.transform.parent.gameObject.SetActive(false);
    if (instance == null)
    {
      hubFeedbackData = new Feedback.Data(GeneralData.CourseMnemonic,
                                          APPTYPE.CORE,
                                          0, 0, 0, 0, 0);
      instance = this;
      FindAllButtons();
      // In debug builds with a debug start panel, the first instance shows that panel and
      // deactivates itself.
      if (Debug.isDebugBuild && GeneralData.Instance.debugStartPanel != null)
      {
        GeneralData.Instance.debugStartPanel.SetActive(true);
        gameObject.SetActive(false);
      }
    }
  }

  public void Start()
  {
    startCalled = true;
    GeneralData.CheckForVersionOfServerQuestions(CheckLatestQuestions);
    // Both list panels start closed: MakeClosed is used when an open/close motion exists, and
    // plain deactivation otherwise. OnShowExhibitor then makes the exhibitor tab the default.
    if (schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true).MakeClosed();
    }
    else
    {
      schedulePanel.SetActive(false);
    }
    if (exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true).MakeClosed();
    }
    else
    {
      exhibitorPanel.SetActive(false);
    }
    OnShowExhibitor();

  }

  private void OnDisable()
  {
    base.OnDisable();
  }

  public void OnEnable()
  {
    // Scores are initialised and recalculated, and the next topic recomputed, before the mode is
    // chosen and HandleGameMode reads the counts.
    LoggedInCheck.PerformLoggedInCheck();
    foreach (Image image in awards)
    {
      image.enabled = false;
    }

    StudentPreferences.GetAvatar();
    ScoreSystem.scoreValues.InitialiseScores();
    GeneralData.RecalculateEverythingFromScoreValues();
    ComplianceGame.RecalcualteNextTopicID();

    System.GC.Collect();

    // Each enable uses up one soak-test topic, and soak testing switches off when the count
    // reaches zero.
    if (GeneralData.debugInfo.gameSoakTest && GeneralData.numberOfTopicsForSoak != 0)
    {
      GeneralData.numberOfTopicsForSoak--;
      if (GeneralData.numberOfTopicsForSoak == 0)
      {
        GeneralData.debugInfo.gameSoakTest = false;
      }
    }

    //-----

    if (GeneralData.SalesVersion || StudentTags.IsDemo())
    {
      GeneralData.SetupDataForFailure();
    }

    base.OnEnable();

    // Push IDs are requested only outside sales and demo modes, and the callback queues them for
    // the server.
    if (!GeneralData.SalesVersion && !GeneralData.SalesVersion_Login && !StudentTags.IsDemo())
    {
      OneSignal.IdsAvailable(OneSignalIdsAvailable);
    }
    GeneralData.GetScoreData();


    GeneralData.Instance.serverPanel.Hide(false);

    GeneralData.Instance.serverPanel.errorScreen.gameObject.SetActive(false);

    // After a topic replay, the topic is restored and the total score of entry 0 is forced into
    // the score system and posted to leaderboard 0 with its total time. The latest entry for the
    // current topic is then reset.
    if (ComplianceGame.ReplayingTopic())
    {
      ComplianceGame.RestoreTopic();
      int score = GeneralData.ScoreEntry_GetTotalScores(0u);

      ScoreSystem.ForceScoreAfterLoad(score);
      ServerDataSender.Add_Leaderboard(0u, 
                                       score, 
                                       GeneralData.ScoreEntry_GetTotalTimes(0u));
      GeneralData.ScoreEntry_ResetLatest(ComplianceGame.GetCurrentTopicID());
    }

    if (information.avatarImage)
    {
      information.avatarImage.sprite = GeneralData.AvatarSprite_global;
      information.userName.text = GeneralData.UserName;
    }

    if (updateNowInfo)
    {
      updateNowInfo.SetActive(false);
    }

    // Passed takes precedence over FirstTime, which applies only when no topic is completed.
    // Otherwise the stored mode is kept.
    if (ComplianceGame.HasPlayerPassedAllTopics())
    {
      GeneralData.SetGameStateModeTo_Passed();
    }
    else if (GeneralData.ScoreEntry_CountTopicsCompleted() == 0)
    {
      GeneralData.SetGameStateModeTo_FirstTime();
    }
    HandleGameMode();
    EnableAllButtons();

    if (startCalled)
    {
      GeneralData.CheckForVersionOfServerQuestions(CheckLatestQuestions);
    }
    // A new polling coroutine starts on each enable. Deactivating the GameObject stops it, so one
    // runs per active period.
    StartCoroutine(CheckForLatestQuestions());

    // A reset query is queued only when none is awaiting confirmation. The game-complete query is
    // always queued.
    if (!ServerDataSender.AnyPending_Reset_Confirms())
    {
      ServerDataSender.AddResetQuery();
    }

    ServerDataSender.AddGamecompleteQuery();
  }

  /// <summary>
  /// Loops for as long as the object stays active. Each pass waits 5 seconds, then asks for a
  /// version check that calls CheckLatestQuestions.
  /// </summary>
  IEnumerator CheckForLatestQuestions()
  {
    while (true)
    {
      yield return new WaitForSeconds(5.0f);
      GeneralData.CheckForVersionOfServerQuestions(CheckLatestQuestions);
    }
  }
  private void Update()
  {
    if (ScheduleList.Instance)
    {
    }
    if (information.progress && ComplianceGame.GetNumberOfTopics() > 0)
    {
      // Integer division: 3 of 8 topics gives 300/8 = 37. The width comes from the grandparent's
      // own RectTransform, because GetComponentInChildren returns the object's own component
      // first. For example, 400 × 0.37 = 148, which is raised to the 150 minimum.
      float progressPercent = (GeneralData.ScoreEntry_CountTopicsCompleted() * 100) / ComplianceGame.GetNumberOfTopics();
      Vector2 sizeDelta = information.progress.transform.parent.transform.parent.GetComponentInChildren<RectTransform>(true).sizeDelta;
      sizeDelta.x *= progressPercent / 100.0f;

      if (sizeDelta.x < 150)
      {
        sizeDelta.x = 150;
      }

      // At 0% the bar keeps its minimum width but is coloured black. Any progress uses
      // progressColor.
      if (progressPercent == 0)
      {
        information.progress.GetComponentInChildren<Image>(true).color = Color.black;
      }
      else
      {
        information.progress.GetComponentInChildren<Image>(true).color = information.progressColor;
      }
      information.progress.sizeDelta = sizeDelta;
    }

    // A pending server reset clears the saved avatar, resets the canvas manager and clears the
    // flag so this runs once, then hands over to the progress-download panel. This is skipped in
    // sales, offline-dev and skipped-login modes.
    if (!GeneralData.SalesVersion &&
        !GeneralData.devVersion_NoInternet && !GeneralData.skippedLoginError &&
         ResetRequestHandler.needToDoAReset && getProgressPanel != null)
    {
      GeneralData.savedData.avatarSprite = string.Empty;

      CanvasManager.Instance.Reset();
      ResetRequestHandler.needToDoAReset = false;
      getProgressPanel.SetActive(true);
      gameObject.SetActive(false);
    }
    else if (nextSendtime < Time.time)
    {
      // The 10-second timer advances even without LAN access, so an offline pass just waits for
      // the next interval.
      if(GeneralData.HaveLANInternetAccess())
      {
        if(!ServerDataSender.AnyPending_Reset_Confirms())
        {
          ServerDataSender.AddResetQuery();
        }
      }
      nextSendtime = Time.time + 10.0f;
    }
  }

  private void OneSignalIdsAvailable(string userID, string pushToken)
  {
    Debug.Log("UserID:" + userID);
    Debug.Log("pushToken:" + pushToken);
    ServerDataSender.AddOneSignalInfo(userID, pushToken);
  }

  public void HandleGameMode()
  {
    CoreHandleGameMode();
  }

  public void CoreHandleGameMode()
  {
    // TimeSpan.Days truncates toward zero: 2.9 days left shows 2, and half a day past the date
    // shows 0 remaining, not overdue.
    TimeSpan remainingTimeSpan = GeneralData.serverRegistrationData.completionDate - System.DateTime.Now;
    int remainingDays = remainingTimeSpan.Days;

    if (information.daysRemainingText)
    {
      string daysRemainingStr;
      if (remainingDays < 0)
      {
        information.daysWarning.enabled = true;
        // Overdue days are made positive and shown in red, and the warning image is enabled.
        remainingDays = -remainingDays;
        daysRemainingStr = "<color=red>" + translate.instance.ConvertString("Days Overdue") + " : " + remainingDays + "</color>";
      }
      else
      {
        daysRemainingStr = translate.instance.ConvertString("Days Remaining") + " : " + remainingDays;
        information.daysWarning.enabled = false;
      }
      information.daysRemainingText.text = daysRemainingStr;
    }

    //----
    if (information.progressRatio)
    {
      information.progressRatio.text = GeneralData.ScoreEntry_CountTopicsCompleted() + "/" + ComplianceGame.GetNumberOfTopics();
    }

    float percentage = 0.0f;
    if (ComplianceGame.GetNumberOfTopics() != 0)
    {
      // Integer percentage, as in Update. The translated "Progress: " string is used as a format
      // string, so the number only appears if that translation contains {0}.
      percentage = (GeneralData.ScoreEntry_CountTopicsCompleted() * 100) / ComplianceGame.GetNumberOfTopics();

      if (information.progressPercentage)
      {
        information.progressPercentage.text = string.Format(translate.instance.ConvertString("Progress: "), (int)percentage);
      }
    }
    //----

    if (GeneralData.ScoreEntry_CountTopicsPassed() != GeneralData.ScoreEntry_CountTopicsCompleted())
    {
      if (information.replayWarning)
      {
        information.replayWarning.SetActive(true);
      }
    }
    else if (information.replayWarning)
    {
      information.replayWarning.SetActive(false);
    }

    // Only FirstTime does anything here: it queues a player session.
    GeneralData.GameStateMode gameMode = GeneralData.GetGameStateMode();
    switch (gameMode)
    {
      case GeneralData.GameStateMode.FirstTime:
        {
          ServerDataSender.AddPlayerSession();
          break;
        }
      case GeneralData.GameStateMode.WelcomeBack:
        {
          break;
        }
      case GeneralData.GameStateMode.Continue:
        {
          break;
        }
      case GeneralData.GameStateMode.Passed:
      case GeneralData.GameStateMode.PassedDone:
        {
          break;
        }
      default: break;
    }

    hubFeedbackData.mnemonic = GeneralData.CourseMnemonic;
    hubFeedbackData.progress = (int)percentage;
    // Ticks of the completion date at midnight.
    hubFeedbackData.day = GeneralData.serverRegistrationData.completionDate.Date.Ticks;

    // Passed if all topics are passed. Failed if every topic is completed without all passing. In
    // progress otherwise.
    if (ComplianceGame.HasPlayerPassedAllTopics())
    {
      hubFeedbackData.status = Status.passed;
    }
    else if (GeneralData.ScoreEntry_CountTopicsCompleted() == ComplianceGame.GetNumberOfTopics())
    {
      hubFeedbackData.status = Status.failed;
    }
    else
    {
      hubFeedbackData.status = Status.inProgress;
    }

    hubFeedback.Send(hubFeedbackData);
  }

  // Core Standard
  private void SetPassFailInfo(string extra = "")
  {
    // When completed equals passed, shows "UP NEXT" with extra plus the current topic's bold
    // heading (empty if the topic is not found). Otherwise it switches the backdrop to the replay
    // colour and lists up to two completed-but-failed topics: with 5 failed, two names appear
    // followed by "and 3 more...".
    if (GeneralData.ScoreEntry_CountTopicsCompleted() == GeneralData.ScoreEntry_CountTopicsPassed())
    {
      information.bottomTitleText.gameObject.SetActive(true);
      information.bottomTitleText.text = translate.instance.ConvertString("UP NEXT");
      information.bottomTitleText.color = information.continueColor;

      information.bottomText.gameObject.SetActive(true);
      information.bottomText.text = extra;

      QD_Topic topic = QuizQuestionsData.GetTopicFromTopicID(ComplianceGame.GetCurrentTopicID());
      string title = string.Empty;
      if (topic != null)
      {
        title = topic.heading;
      }

      information.bottomText.text += "<b>" + title + "</b>";
    } 
    else
    {
      information.backdrop.color = information.backdropReplayColor;
      information.bottomTitleText.gameObject.SetActive(true);
      information.bottomTitleText.text = translate.instance.ConvertString("YOU MUST REPLAY");
      information.bottomTitleText.color = information.replayColor;
      information.bottomText.gameObject.SetActive(true);
      information.bottomText.text = string.Empty;

      int howMany = 0;
      for (int i = 0; i < ComplianceGame.GetNumberOfTopics(); i++)
      {
        if (GeneralData.ScoreEntry_IsCompleted(i) && !GeneralData.ScoreEntry_IsPassed(i))
        {
          howMany++;
          if (howMany <= 2)
          {
            information.bottomText.text += GeneralData.GetScoreEntryTopic(i) + "\n";
          }
        }
      }

      if (howMany > 2)
      {
        information.bottomText.text += string.Format(translate.instance.ConvertString("and {0} more..."), howMany - 2);
      }
    }
  }

  public void OnClickDebug(GameObject next)
  {
    // Records an analytics marker, then navigates to the given panel.
    GAWrapper.Marker("Continue", "Debug Button");

    nextObject = next;
    PanelButtonPressed();
  }

  public static string ToOrdinal(int number)
  {
    // Negative numbers come back unchanged. Endings 11–13 take "th" (112 → "112th"); otherwise the
    // last digit decides: 101 → "101st", 22 → "22nd", 0 → "0th".
    if (number < 0)
    { return number.ToString(); }

    int rem = number % 100;
    if (rem >= 11 && rem <= 13)
      return number + "th";

    switch (number % 10)
    {
      case 1:
        return number + "st";
      case 2:
        return number + "nd";
      case 3:
        return number + "rd";
      default:
        return number + "th";
    }
  }

  public int CurrentLeaderboard { get; set; }

  // Quick Quiz Registration
  public void OnClickContinue()
  {
    // All topics completed leads to high scores; otherwise the first round intro opens.
    if(courseFinished)
    {
      if (GeneralData.ScoreEntry_CountTopicsCompleted() == ComplianceGame.GetNumberOfTopics())
      {
        nextObject = highScorePanel;
        PanelButtonPressed();
      }
      else
      {
        nextObject = roundIntros[0];
        PanelButtonPressed();
      }
    }
    else
    {
      OnClickQuickRegistration();
    }
  }

  public GameObject GetContinuePanel()
  {
    // Both branches set the start round first. Ninja picks from roundIntros. Other modes pick from
    // continuePanels, and when there are no round-one questions the lookup runs with Round set to
    // 0, then the previous Round is restored.
    GameMode gameMode = GeneralData.GameMode;
    switch (gameMode)
    {
      case GameMode.Ninja:
        {
          GeneralData.SetGameStartRound();
          return ComplianceGame.GetPanelFromCurrectTopicID(roundIntros);
        }
      default:
        {
          GeneralData.SetGameStartRound();
          if (QuizQuestionsData.NoRoundOneQuestions())
          {
            int round = GeneralData.Round;
            GeneralData.Round = 0;
            GameObject contPanel = ComplianceGame.GetPanelFromCurrectTopicID(continuePanels);
            GeneralData.Round = round;
            return contPanel;
          }

          return ComplianceGame.GetPanelFromCurrectTopicID(continuePanels);
        }
    }
  }

  //For sales version of the course
  public void OnClickLicenseExpiredContinue()
  {
    GAWrapper.Marker("Continue", "License Expired Contine");

    // Clears the login and returns to the sign-in panel.
    GeneralData.Instance.ResetLogin();
    nextObject = GeneralData.Instance.signInPanel;
    PanelButtonPressed();
  }

  public void OnClickReplayLevel()
  {
    // Nudge mode targets the replay video panel and other modes the replay level panel. Nothing
    // happens if that panel is unassigned. Buttons are disabled before navigating so further
    // presses are ignored.
    if (NudgeData.IsNudgeMode())
    {
      if (replayVideoPanel)
      {
        GAWrapper.Marker("Continue", "Replay Button");

        DisableAllButtons();
        nextObject = replayVideoPanel;
        PanelButtonPressed();
      }
    }
    else
    {
      if (replayLevelPanel)
      {
        GAWrapper.Marker("Continue", "Replay Button");

        nextObject = replayLevelPanel;
        DisableAllButtons();
        PanelButtonPressed();
      }
    }
  }

  public void OnClickHighScores()
  {
    GAWrapper.Marker("Continue", "Highscore Button");
    DisableAllButtons();

    // Requests leaderboard 2 data, then registers this panel as the high-score panel's return
    // target.
    GeneralData.GetLeaderboardDataNow(2u);
    nextObject = highScorePanel;

    IntroPanel panel = highScorePanel.GetComponent<IntroPanel>();
    Debug.Assert(panel != null);
    if (panel != null)
    {
      panel.SetReturnPanel(gameObject);
    }
    PanelButtonPressed();
  }

  public void OnClickChangeAvatar()
  {
    GAWrapper.Marker("Continue", "Change Avatar");

    // As with high scores, the avatar panel is given this panel as its return target.
    ButtonAudio.instance.Neutral();
    DisableAllButtons();
    nextObject = avatarSelectPanel;
    IntroPanel panel = avatarSelectPanel.GetComponent<IntroPanel>();
    Debug.Assert(panel != null);
    if (panel != null)
    {
      panel.SetReturnPanel(gameObject);
    }
    PanelButtonPressed();
  }

  public void DisableAllButtons()
  {
    // Only the Button components are disabled, so the objects stay visible.
    if (buttons != null)
    {
      foreach (Button button in buttons)
      {
        button.enabled = false;
      }
    }
  }

  public void EnableAllButtons()
  {
    // Null entries are skipped.
    foreach (Button button in buttons)
    {
      if (button != null)
      {
        button.enabled = true;
      }
    }
  }

  public void FindAllButtons()
  {
    // Includes inactive children, but only those present at call time.
    buttons = GetComponentsInChildren<Button>(true);
  }

  public void DoneCloseAnimation(GameObject go)
  {
    go.SetActive(false);
  }

  /// <summary>
  /// Version-check callback: reveals the update prompt when the server data is newer.
  /// </summary>
  public void CheckLatestQuestions()
  {
    if(GeneralData.IsServerQuestionDataNewer())
    {
      if (updateNowInfo)
      {
        updateNowInfo.SetActive(true);
      }
    }
  }

  public void GetLatestQuestions()
  {
    GAWrapper.Marker("Continue", "Update Now Button");

    // Both lists are reset and the stored question version is cleared before the download panel
    // takes over from this one.
    GeneralData.Instance.exhibitorList.Reset();
    GeneralData.Instance.scheduleList.Reset();
    GameDataJSON_Data.data.ClearVersion();

    getServerQuestions.SetActive(true);
    gameObject.SetActive(false);
  }

  public void OnClickQuickRegistration()
  {
    if (continueButtonText.text == hallOfFame)
    {
      OnClickHighScores();
    }
    else
    {
      // Set(null) opens the beacon popup without a session. OnClickSession passes the chosen item
      // instead.
      beaconConnect.transform.parent.gameObject.SetActive(true);
      beaconConnect.Set(null);
    }
  }

  public void OnClickSession(ScheduleItem scheduleItem)
  {
    // The chosen item is kept in a field before the popup opens.
    this.scheduleItem = scheduleItem;
    beaconConnect.transform.parent.gameObject.SetActive(true);
    beaconConnect.Set(scheduleItem);
  }

  public void OnClickExhibitor(ExhibitorItem exhibitorItem)
  {
    this.exhibitorItem = exhibitorItem;
    exhibitorSelect.transform.parent.gameObject.SetActive(true);
    exhibitorSelect.Set(exhibitorItem);
  }

  public void OnShowExhibitor()
  {
    // Uses Close(false)/Open(false) when the panel has a motion component, and plain activation
    // otherwise.
    if (schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true).Close(false);
    }
    else
    {
      schedulePanel.SetActive(false);
    }
    if (exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true).Open(false);
    }
    else
    {
      exhibitorPanel.SetActive(true);
    }
    ShowButtonsExhibitor();
  }

  public void ShowButtonsExhibitor()
  {
    // The active tab's button gets buttonEmpty and the other gets buttonFull. Only the active
    // tab's arrow is shown.
    scheduleButton.image.sprite = buttonFull;
    exhibitorButton.image.sprite = buttonEmpty;
    scheduleArrow.enabled = false;
    exhibitorArrow.enabled = true;
  }

  public void OnShowSchedule()
  {
    if (schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      schedulePanel.GetComponentInChildren<EMOpenCloseMotion>(true).Open(false);
    }
    else
    {
      schedulePanel.SetActive(true);
    }
    if (exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true) != null)
    {
      exhibitorPanel.GetComponentInChildren<EMOpenCloseMotion>(true).Close(false);
    }
    else
    {
      exhibitorPanel.SetActive(false);
    }
    ShowButtonsSchedule();
  }

  public void ShowButtonsSchedule()
  {
    // Mirror of ShowButtonsExhibitor for the schedule tab.
    scheduleButton.image.sprite = buttonEmpty;
    exhibitorButton.image.sprite = buttonFull;
    scheduleArrow.enabled = true;
    exhibitorArrow.enabled = false;
  }

  /// <summary>
  /// Generic navigation to any target panel.
  /// </summary>
  public void OnClickNext(GameObject nextObject)
  {
    this.nextObject = nextObject;
    PanelButtonPressed();
  }

}
