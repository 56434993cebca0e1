using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Net;
using TMPro;
using BestHTTP;
using Newtonsoft.Json;
using System.IO;

public class GeneralData : MonoBehaviour {
	public enum GameStateMode { Continue, WelcomeBack, FirstTime, Passed, PassedDone};
	public enum RoundNumber { SAMPLE = 0, GRADED = 1, PRACTICE = 2 };
	[NonSerialized]
    public static bool justSigningIn = false;


    [NonSerialized]
    public static string AvatarParameter = string.Empty;
    #region savedData
    // Anything that you want to save to a file should in this data portion.
    // After setting data in here you can run Save_SavedData() to save it.

    public bool compareQuiz;

    public Survey survey;
    public ExhibitorList exhibitorList;
    public ScheduleList scheduleList;
    public ServerPanel serverPanel;
    public ServerPanel serverPanelLight;
    public videoclipPanel videoPanel;
    public GameObject documentPanel;
    public Survey surveyPanel;
    public GameObject debugStartPanel;

    public static GeneralData_SavedData savedData = new GeneralData_SavedData(string.Empty);
    private static GeneralData_NotSavedData localOnlySavedData = new GeneralData_NotSavedData();
    public static ServerRegistrationData serverRegistrationData = new ServerRegistrationData();

    [System.Serializable]
    private class GeneralData_NotSavedData
    {
        public string userName = string.Empty;
        public string userEmailAddress = string.Empty;
        public string userEnteredPin;
        public bool keepLoggedIn = true;
        public bool isStudentTagsDemo;
        public bool loggedIn;
        public int versionNumber = -1;
        public System.DateTime nextNotificationPrompt;
        public HUB_CourseList hubCourseData;
    }

    [System.Serializable]
    public class GeneralData_SavedData
    {
        public bool showSubtitles;
        public int topicIndex;
        public int topicID;
        public float PlayTime_lastPlaytime;
        public float PlayTime_lastPlaytime_focused;
        public int[] MG_questionIndexes;
        public int MG_questionIndex;
        public ShuffledQuestions shuffledQuestionsData;
        public DataWeekDay[] dataWeek;
        public string dateTimeSaved = string.Empty;
        public GeneralData.GameStateMode gameStateMode = GeneralData.GameStateMode.FirstTime;
        public int rememberedTopic = -1;
        public GameMode gameMode = global::GameMode.Undefined;
        public string avatarSprite = string.Empty;
        public List<GeneralData.ScoreEntry> scoresList = new List<GeneralData.ScoreEntry>();
        public List<GeneralData.ScoreEntry> lastPlayedScoresList = new List<GeneralData.ScoreEntry>();
        public NudgeData.SaveData nudge = new NudgeData.SaveData();
        public string[] courseStatus = new string[0];
        public string[] exhibitorStatus = new string[0];
        public Survey.SurveySendData surveySendData = new Survey.SurveySendData();

        public GeneralData_SavedData(string from = "")
        {
            if (from != string.Empty)
            {
                Debug.Log("GeneralData_SavedData created from " + from);
            }

            GameDataJSON_Data.DataWeekly(this);
        }
    }

    public static bool SilentLogin
    {
        get; 
        set;
    } = false;

    public static bool LaunchedFromHub
    {
        get;
        set;
    } = false;

    public static string UserName
    {
        get
        {
            return localOnlySavedData.userName;
        }
        set
        {
            localOnlySavedData.userName = value;
        }
    }
    public static string UserEmailAddress
    {
        get
        {
            return localOnlySavedData.userEmailAddress;
        }
        set
        {
            localOnlySavedData.userEmailAddress = value;
        }
    }
    public static string UserEnteredPin
    {
        get
        {
            return localOnlySavedData.userEnteredPin;
        }
        set
        {
            localOnlySavedData.userEnteredPin = value;
        }
    }
    public static bool KeepLoggedIn
    {
        get
        {
            return localOnlySavedData.keepLoggedIn;
        }
        set
        {
            localOnlySavedData.keepLoggedIn = value;
        }
    }
    public static bool LoggedIn
    {
        get
        {
            return localOnlySavedData.loggedIn;
        }
        set
        {
            localOnlySavedData.loggedIn = value;
        }
    }
    public static DateTime NextNotificationPrompt
    {
        get
        {
            return localOnlySavedData.nextNotificationPrompt;
        }
        set
        {
            localOnlySavedData.nextNotificationPrompt = value;
        }
    }
    public static HUB_CourseList HubCourseData
    {
        get
        {
            return localOnlySavedData.hubCourseData;
        }
        set 
        {
            localOnlySavedData.hubCourseData = value;
        }
    }

    public bool CheckLatestVersion()
    {
        //Minversion is minimum version of the app that is "allowed" to tell server to start accepting data.
        if (SalesVersion == false && GeneralData.devVersion_NoInternet == false)
        {
            char[] delimiterChars = { '.' };

            string[] minversion = GeneralData.serverQuestionDataVersion.min_app_version.Split(delimiterChars);
            string[] current = Instance.courseDataLoader.min_app_version.Split(delimiterChars);

            bool bNeedToUpdate = false;
            int appreleaseoverride = 0;

            //If minor release number is greater need to update
            if (minversion.Length > 1)
            {
                appreleaseoverride = int.Parse(minversion[1]);
            }

            if (minversion.Length > 0)
            {
                int cv0 = int.Parse(current[0]);
                int mv0 = int.Parse(minversion[0]);

                if (cv0 < mv0)
                {
                    bNeedToUpdate = true;
                }
                else if (cv0 == mv0)
                {
                    int cv1 = int.Parse(current[1]);

                    if (cv1 < appreleaseoverride)
                    {
                        bNeedToUpdate = true;
                    }
                }

                if (bNeedToUpdate)
                {
                    Instance.updateVersion.SetActive(true);
                    return true;
                }
            }
        }

        return false;
    }
    
    public void GetLatestVersion()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + courseDataLoader.appPage);

        Quit();
    }

    public static bool NeedToDoPassFailPanel()
    {
        if (passFail.recieved == true)
        {
            if (IsNinjaMode())
            {
                if (passFail.completed_ninja == false)
                {
                    if (ScoreEntry_CountTopicsCompleted() != ScoreEntry_CountTopicsPassed())
                    {
                        return true;
                    }

                    if (ScoreEntry_CountTopicsCompleted() == ScoreEntry_CountTopics() && ComplianceGame.HasPlayerPassedAllTopics())
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (passFail.completed_normal == false)
                {
                    if (ScoreEntry_CountTopicsCompleted() == ScoreEntry_CountTopics())
                    {
                        return true;
                    }
                }
                else if (ScoreEntry_CountTopicsCompleted() == ScoreEntry_CountTopics() &&
                      ComplianceGame.HasPlayerPassedAllTopics() && passFail.passed_normal == false)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region extras saved data, static getter, setters
    public static int Round { get; set; }

    public static void SetGameStartRound()
    {
        if (QuizQuestionsData.NoRoundOneQuestions())
        {
            //Jump to round 2
            Round = (int)RoundNumber.GRADED;
        }
        else
        {
            Round = (int)RoundNumber.SAMPLE;
        }
    }

    static int VersionNumber
    {
        get
        {
            return Instance.courseDataLoader.courseData.internalVersionNumber;
        }
    }

    public static string CourseMnemonic
    {
        get
        {
            try
            {
                return Instance.courseDataLoader.courseData.CourseMnemonic;
            }
            catch
            {
                return null;
            }
        }
    }

    public static GameMode GameMode
    {
        get
        {
            return savedData.gameMode;
        }
        set
        {
            savedData.gameMode = value;
        }
    }

    public static Survey.SurveySendData surveySendData
    {
        get
        {
            return savedData.surveySendData;
        }
        set
        {
            savedData.surveySendData = value;
        }
    }

    public void SetCourseData(string mnemonic)
    {
        foreach (CourseDataLoader cdata in courseDataLoaders)
        {
            if (cdata.courseData.CourseMnemonic == mnemonic)
            {
                courseDataLoader = cdata;
                break;
            }
        }
    }

    CourseDataLoader[] courseDataLoaders;
    public CourseDataLoader courseDataLoader;
    VariantName[] variantNames;
    public void SetVariantNames(string text)
    {
        foreach (VariantName vn in variantNames)
        {
            vn.GetComponentInChildren<TextMeshProUGUI>().text = text;
        }
    }

    public static bool ShowSubtitles
    {
        get
        {
            return savedData.showSubtitles;
        }
        set
        {
            savedData.showSubtitles = value;
        }
    }

    public static string DemoVideoMnemonic
    {
        get
        {
            if (GeneralData.CourseMnemonic == "amll")
            {
                return "aml";
            }

            return GeneralData.CourseMnemonic;
        }
    }

    public static string _stringUID = string.Empty;
    public static string UniqueID
    {
        get
        {
            string uid = GetMacAddress();

            if (uid == string.Empty)
            {
                if (_stringUID == string.Empty)
                {
                    _stringUID = System.Guid.NewGuid().ToString();
                }
                uid = _stringUID;

                if (uid == null || uid == string.Empty)
                {
                    Debug.LogWarning("Failed to get mac address or UID ");
                }
            }

            return uid;
        }
    }

    static string GetMacAddress()
    {
        string macAddresses = string.Empty;

        System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

        foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
        {
            System.Net.NetworkInformation.PhysicalAddress address = adapter.GetPhysicalAddress();

            if (address.ToString() != string.Empty)
            {
                macAddresses = address.ToString();
                return macAddresses;
            }
        }

        return string.Empty;
    }

    #endregion

    #region General Singleton stuff

    // In scene that this script is on will be the singleton instance through out the game.
    public static GeneralData Instance
    {
        get;
        private set;
    }

    public int PreviousBest { get; set; }

    private static string publicID;

    public static string Public_id
    {
        get
        {
            return publicID;
        }
        set
        {
            if (publicID != value)
            {
                publicID = value;
                savedData = new GeneralData.GeneralData_SavedData("publicID - Resetting GeneralData_SavedData");
                Delete_Save_SavedData();
            }
            else
            {
                Debug.Log("publicID - Not resetting GeneralData_SavedData");
            }
        }
    }

    public static string dummyDebugPin = "67933";
    public static string URL_HEADER = "https://expo-api.quizhost.example";

    public static int debugTopicIndex = 0;
    public static bool SalesVersion = false;
    public static bool devVersion_NoInternet = false;
    public static bool SalesVersionAllTopics = false;
    public static bool SalesVersion_Login = false;
    public static bool ShowDebugButton = false;
    public static bool resetProgress = false;
    public static bool skippedLoginError = false;
    public static bool videoSoakTest = false;
    public static int numberOfTopicsForSoak = 1;
    public static bool forceVideoLoad = false;
    public static DebugInfo debugInfo = new DebugInfo();

    public static Sprite AvatarSprite_global;
    public Image[] avatarImages;

    [Header("Panel used to display internal error issues")]
    public internalError internalErrorPanel;
    [Header("Use this gameObject as where to send the app when you are signed out")]
    public SignIn signInScript;
    public GameObject signInPanel;
    public GameObject signInFirstPanel;
    public GameObject panelMinigame;
    public GameObject panelMinigameIntro;
    public GameObject endOfNudgeScore;
    public ChooseAvatar chooseAvatar;
    public UpdateQuestions updateQuestions;
    [Header("Use this gameObject as the main screen in the app play loop.")]
    public Continue_Welcome panelContinueWelcome;
    [Header("The header")]
    public PanelHeader header;
    [Header("Plays the correct/incorrect/neutral sounds")]
    public ButtonAudio buttonAudio;
    [Header("Screen to go to if we need to update version")]
    public GameObject updateVersion;
    [Header("Screen to go to if we need to update version for PC")]
    public GameObject updateVersionPC;
    public TextMeshProUGUI updateVersionPCText;
    public GameObject quitDialog;
    public GameObject logoutDialog;
    public GameObject[] forceOn;
    public GameObject[] forceOff;
    public GameObject staging;
    public Image headerColour;
    public float statusbarHeight;
    public bool silentQuit;

    public static string FirstTimeLogon_url
    {
        get
        {
            return URL_HEADER + "/player_registrations";
        }
    }

    public static string VerifyPin_url
    {
        get
        {
            return URL_HEADER + "/player_verify";
        }
    }

    public static string TopicScore_URL
    {
        get
        {
            return URL_HEADER + "/topic_scores";
        }
    }

    public static string HighScore_URL
    {
        get
        {
            return URL_HEADER + "/scores";
        }
    }

    public static string AvatarURL
    {
        get
        {
            return URL_HEADER + "/avatars";
        }
    }

    public static string OneSignalURL
    {
        get
        {
            return URL_HEADER + "/player/onesignal_registration";
        }
    }

    public static string StatsURL
    {
        get
        {
            return URL_HEADER + "/stats";
        }
    }

    public static string QuestionsURL
    {
        get
        {
            return URL_HEADER + "/questions";
        }
    }

    public static string Minigame_stats_URL
    {
        get
        {
            return URL_HEADER + "/minigame_stats";
        }
    }

    public static string PassFail_URL
    {
        get
        {
            return URL_HEADER + "/player_registration_results";
        }
    }

    public static string PlayerSessionURL
    {
        get
        {
            return URL_HEADER + "/session";
        }
    }

    public static string VideoViewingStatsURL
    {
        get
        {
            return URL_HEADER + "/video_stats";
        }
    }

    public static string TimezoneURL
    {
        get
        {
            return URL_HEADER + "/timezone";
        }
    }

    public static string ResetSettingsURL
    {
        get
        {
            return URL_HEADER + "/device_reset";
        }
    }

    public static string AckResetSettingsURL
    {
        get
        {
            return URL_HEADER + "/clearReset";
        }
    }

    //stats for the marketing survey
    public static string SurveyURL
    {
        get
        {
            return URL_HEADER + "/questions";
        }
    }

    //send the stats for the marketing survey
    public static string SurveyAnswers
    {
        get
        {
            return URL_HEADER + "/survey";
        }
    }

    //stats for the Contact form
    public static string ContactURL
    {
        get
        {
            return URL_HEADER + "/contact";
        }
    }

    public static string ContactInfoURL
    {
        get
        {
            return URL_HEADER + "/user_messages";
        }
    }

    public static string NudgeVersions_URL
    {
        get
        {
            return URL_HEADER + "/nudges/questions/version";
        }
    }
    public static string NudgeScore_URL
    {
        get
        {
            return URL_HEADER + "/nudges/scores";
        }
    }
    public static string NudgeSession_URL
    {
        get
        {
            return URL_HEADER + "/nudges/session";
        }
    }
    public static string GameMarkers_URL
    {
        get
        {
            return URL_HEADER + "/nudges/session";
        }
    }

    public static string ErrorLogURL = "https://logger.quizhost.example/YOUR_LOGGER_ID/app.log";

    public static string PingAPIURL
    {
        get
        {
            return URL_HEADER + "/ping";
        }
    }

    public static string StudentProgress_URL
    {
        get
        {
            return URL_HEADER + "/progress";
        }
    }

    public static string StudentTags_URL
    {
        get
        {
            return URL_HEADER + "/student_tags";
        }
    }

    private void Start()
    {
        //We never want to run full screen
        Screen.fullScreen = false;

        PerformSelfTest();

        //Ensure pingAPI exists
        PingAPI pga = this.gameObject.GetComponentInChildren<PingAPI>(true);
        if (pga == null)
        {
            this.gameObject.AddComponent<PingAPI>();
        }
    }

    #region General interface
    public static string PostURL
    {
        get
        {
            return GeneralData.FirstTimeLogon_url;
        }
    }
    public static string PutURL
    {
        get
        {
            return GeneralData.FirstTimeLogon_url + "/" + GeneralData.Public_id;
        }

    }
    #endregion
    #endregion

    #region Extras for general data
    public static bool IsNinjaMode()
    {
        return GameMode == global::GameMode.Ninja;
    }

    public static bool DontAccessInternet()
    {
        if (SalesVersion || devVersion_NoInternet)
        {
            return true;
        }
        return false;
    }

    public static bool CannotAccessInternet()
    {
        NetworkReachability nr = Application.internetReachability;
        if (nr == NetworkReachability.NotReachable)
        {
            return true;
        }

        return false;
    }

    //Check if we have ethernet only
    public static bool HaveLANInternetAccess()
    {
        NetworkReachability nr = Application.internetReachability;

        if (nr == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }

        return false;
    }

    #endregion

    public static void SetupDataForFailure()
    {
        gameStateMode = GameStateMode.FirstTime;

        ScoreEntry_ResetValues();
        QuizQuestionsData.SetTopicIndex(0);
        if (ShowDebugButton && debugTopicIndex != -1)
        {
            QuizQuestionsData.SetTopicIndex(debugTopicIndex);
        }

        int newScore = GeneralData.ScoreEntry_CalculateRealTotalScore(0);
        ScoreSystem.ForceScoreAfterLoad(newScore);
    }

    private void Awake()
    {
        courseDataLoaders = GetComponentsInChildren<CourseDataLoader>(true);
        foreach (CourseDataLoader cdl in courseDataLoaders)
        {
            if (cdl.tag == "CourseData")
            {
                courseDataLoader = cdl;
                break;
            }
        }

        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // Singleton object only needed on the first scene to load in.
        Instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (GameObject go in forceOn)
        {
            if (go == null)
            {
                Debug.LogError("ObjectInitialState missing: " + name);
                continue;
            }
            go.SetActive(true);
        }

        foreach (GameObject go in forceOff)
        {

            if (go == null)
            {
                Debug.LogError("ObjectInitialState missing: " + name);
                continue;
            }
            go.SetActive(false);
        }

        if (staging)
        {
            staging.SetActive(false);
        }

        if (headerColour)
        {
            headerColour.color = Color.black;
        }

        if (serverPanel)
        {
            serverPanel.gameObject.SetActive(true);
        }

        if (serverPanelLight)
        {
            serverPanelLight.gameObject.SetActive(true);
        }

        if (SalesVersion || StudentTags.IsDemo())
        {
            PlayerPrefs.DeleteAll();
        }

        LoadPersistentGameData();
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

        MinigameSetup();
        variantNames = GetComponentsInChildren<VariantName>(true);
        Statusbar();
    }

    System.Collections.IEnumerator MinigameAssetbundle()
    {
        while (GeneralDataAssetBundle.instance == null)
        {
            yield return null;
        }

        yield return StartCoroutine(GeneralDataAssetBundle.instance.GetAssetBundle("minigames"));

        Minigame[] minigames = GetComponentsInChildren<Minigame>(true);
        foreach (Minigame m in minigames)
        {
            if (m.gameObject.name.EndsWith(CourseMnemonic, System.StringComparison.CurrentCultureIgnoreCase))
            {
                m.LoadAssets();
                break;
            }
        }

        yield return null;
    }

    private void MinigameSetup()
    {
        //Code here saves device from loading unused assets
        Minigame[] minigames = GetComponentsInChildren<Minigame>(true);
        foreach (Minigame m in minigames)
        {
            if (m.gameObject.name.EndsWith(CourseMnemonic, System.StringComparison.CurrentCultureIgnoreCase))
            {
                panelMinigame = m.gameObject;
                panelMinigame.SetActive(false);
                m.LoadAssets();
                break;
            }
        }

        MinigameIntro[] minigameIntros = GetComponentsInChildren<MinigameIntro>(true);
        foreach (MinigameIntro m in minigameIntros)
        {
            if (m.gameObject.name.EndsWith(CourseMnemonic, System.StringComparison.CurrentCultureIgnoreCase))
            {
                panelMinigameIntro = m.gameObject;
                panelMinigameIntro.SetActive(false);
                break;
            }
        }

        if (panelMinigameIntro)
        {
            panelMinigameIntro.GetComponentInChildren<PlaceholderPanel>(true).nextObject = panelMinigame;
        }
    }

    public void MinigameSetupCore()
    {
        //Code here saves device from loading unused assets

        Minigame[] minigames = GetComponentsInChildren<Minigame>(true);
        foreach (Minigame m in minigames)
        {
            m.gameObject.SetActive(false);

            if (m.gameObject.name.EndsWith(CourseMnemonic, System.StringComparison.CurrentCultureIgnoreCase))
            {
                panelMinigame = m.gameObject;
                m.LoadAssets();
            }
        }

        MinigameIntro[] minigameIntros = GetComponentsInChildren<MinigameIntro>(true);
        foreach (MinigameIntro m in minigameIntros)
        {
            m.gameObject.SetActive(false);

            if (m.gameObject.name.EndsWith(CourseMnemonic, System.StringComparison.CurrentCultureIgnoreCase))
            {
                panelMinigameIntro = m.gameObject;
            }
        }

        if (panelMinigameIntro)
        {
            panelMinigameIntro.GetComponentInChildren<PlaceholderPanel>(true).nextObject = panelMinigame;
        }
    }

    private void Statusbar()
    {
        Taskbar[] taskbars = gameObject.GetComponentsInChildren<Taskbar>(true);
        foreach (Taskbar tb in taskbars)
        {
            tb.gameObject.SetActive(false);
        }
    }

    public DateTime Now;
    void Update()
    {
        Now = DateTime.Now;

        float timeDelta = Time.deltaTime;

        PlayTime_playtime += timeDelta;
        if (Application.isFocused)
        {
            PlayTime_playtime_focused += timeDelta;
        }


        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quitDialog.SetActive(!quitDialog.gameObject.activeSelf); //Toggle activity of dialog
        }
    }

    public void SignOutFromApp()
    {
        Debug.LogWarning("SignOutFromApp called");

        LoggedIn = false;
        KeepLoggedIn = false;
        UserEmailAddress = string.Empty;
        UserEnteredPin = string.Empty;
        WriteAndSavePlayerPrefs("QuitSignOut");
    }

    public void QuitSignOut()
    {
        SignOutFromApp();

        Quit();
    }

    public void QuitQuit()
    {
        if (!KeepLoggedIn)
        {
            UserEmailAddress = string.Empty;
            UserEnteredPin = string.Empty;
        }

        WriteAndSavePlayerPrefs("QuitQuit");
        Quit();
    }

    static public bool quit
    {
        get;
        private set;
    }

    public void Quit()
    {
        quit = true;
        Application.Quit();
    }

    private static bool WantsToQuit()
    {
        if (quit)
        {
            return true;
        }

        Debug.LogError("Instance.silentQuit " + Instance.silentQuit);
        if (Instance.silentQuit == false)
        {
            translate.instance.ProcessAllStrings();
            Instance.quitDialog.SetActive(!Instance.quitDialog.gameObject.activeSelf); //Toggle activity of dialog            
            return false;
        }

        return true;
    }

    [RuntimeInitializeOnLoadMethod]
    static void RunOnStart()
    {
        Application.wantsToQuit += WantsToQuit;
        quit = false;
    }

    void OnApplicationQuit()
    {
    }

    public void ResetLogin()
    {
        contactingServer cS = signInPanel.GetComponentInChildren<contactingServer>(true);
        if (cS)
        {
            cS.firstTimeLogin = true;
        }

        LoggedIn = false;
        SilentLogin = false;
        UserEmailAddress = string.Empty;
        UserEnteredPin = string.Empty;
        UserName = string.Empty;
    }

    public void QuitContinue()
    {
        quitDialog.SetActive(!quitDialog.gameObject.activeSelf); //Toggle activity of dialog               
    }

    public void Logout_OnClick()
    {
        if (logoutDialog && !logoutDialog.activeSelf)
        {
            logoutDialog.SetActive(true);
        }
    }

    public static void WriteAndSavePlayerPrefs(string from)
    {
        try
        {
            SavePersistentGameData();
        }
        catch (Exception e)
        {
            Debug.LogWarning("Exception on SavePersistentGameData() "+e.Message +" from "+from);
        }

        try
        {
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            Debug.LogWarning("Exception on PlayerPrefs.Save() " + e.Message + " from " + from);
        }
    }

    void OnApplicationPause(System.Boolean pauseStatus)
    {
        if (pauseStatus)
        {
            // Saves changes in the application when the user leaves. Can be called at other times too.
            WriteAndSavePlayerPrefs("OnApplicationPause");
        }
    }

    public static string GetFullPath()
    {
        return Application.persistentDataPath;
    }

    void OnDestroy()
    {
        // Saves changes in the application when the user leaves. Can be called at other times too.
        WriteAndSavePlayerPrefs("OnDestroy");

        if (TopicVideoManagerMP4.Instance)
        {
            TopicVideoManagerMP4.Instance.SaveVideoData();
        }

        //clear all saved data when quitting application only if the bool is set
        if (resetProgress)
        {
            PlayerPrefs.DeleteAll();
            List<string> filePaths = new List<string>();
            filePaths.AddRange(Directory.GetFiles(GetFullPath()));

            foreach (string file in filePaths)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception deleting file " + file + " - " + e.Message);
                }
            }

            string[] dirs = System.IO.Directory.GetDirectories(GetFullPath());
            foreach (string dir in dirs)
            {
                try
                {
                    System.IO.Directory.Delete(dir, true);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception deleting directory " + dir + " - " + e.Message);
                }
            }
        }
    }

    #region Load/Save/Delete data
    private static void Delete_Save_SavedData()
    {
        playerPrefsLoadSave.DeleteKey("GeneralData_SavedData");
    }

    public static void SaveAvatarData()
    {
        savedData.avatarSprite = AvatarSprite_global!=null?AvatarSprite_global.name:string.Empty;
    }

    public static void Save_SavedData()
    {
        SaveAvatarData();
        savedData.dateTimeSaved = System.DateTime.Now.ToString("O");
        
        playerPrefsLoadSave.Save<GeneralData_SavedData>("GeneralData_SavedData", savedData, false);
    }

    public static void Load_SavedData()
    {
        savedData = playerPrefsLoadSave.Load<GeneralData_SavedData>("GeneralData_SavedData", false, false);
        if (savedData == null)
        {
            savedData = new GeneralData_SavedData("Load_SavedData");
        }

        if (AvatarParameter !=null && AvatarParameter!=string.Empty)
        {
            savedData.avatarSprite = AvatarParameter;
        }

        if (AvatarNameMapping.Instance)
        {
            AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(savedData.avatarSprite);
        }

        ServerDataSender.Load();
    }

    public static void Delete_SavePersistentGameData()
    {
        Delete_Save_SavedData();

        ServerDataSender.Delete_Save();

        playerPrefsLoadSave.DeleteKey("shuffledQuestionsData");

        playerPrefsLoadSave.DeleteKey("nudge");

        QuizQuestionsData.DeleteSaveData();
        Leaderboards.Delete_Save();

        Delete_DebuggingPersistentGameData();

        Delete_UpdateHandler_Save();
    }

    private static void SavePersistentGameData()
    {
        WriteDebuggingPersistentGameData();

        if (SalesVersion || StudentTags.IsDemo())
        {
            return;
        }

        Save_SavedData();

        ServerDataSender.Save();

        playerPrefsLoadSave.Save<ShuffledQuestions>("shuffledQuestionsData", savedData.shuffledQuestionsData, false);

        QuizQuestionsData.SaveData();
        WriteServerResponseData();

        try
        {
            Leaderboards.Save();
            UpdateHandler_Save();
        }
        catch (System.Exception)
        {
        }
    }

    private static void LoadPersistentGameData()
    {
        GetPlayerDetailsForThisDevice();

        if (VersionNumber != GeneralData.localOnlySavedData.versionNumber)
        {
            PlayerPrefs.DeleteAll();
            GetPlayerDetailsForThisDevice();
        }

        ReadDebuggingPersistentGameData();
    }

    public static void SaveNudgeData()
    {
    }

    public static void LoadNudgeData()
    {
    }

    public static void LoadShuffledQuestionData()
    {
        savedData.shuffledQuestionsData = playerPrefsLoadSave.Load<ShuffledQuestions>("shuffledQuestionsData", false, false);
    }

    public static void ValidateShuffledQuestionData()
    {
        //For safety
        try
        {
            if ((savedData.shuffledQuestionsData == null) || (savedData.shuffledQuestionsData.ValidateDataStructure(GameDataJSON_Data.data) == false))
            {
                savedData.shuffledQuestionsData = new ShuffledQuestions(GameDataJSON_Data.data);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static string GetPlayerPrefID(string stringID)
    {
        Debug.Assert(CourseMnemonic != string.Empty);

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            return stringID + "_" + CourseMnemonic;
        }

        return stringID;
    }
    private static string key_DebugSettings = "DebugSettings";

    private static void WriteServerResponseData()
    {
        PlayerPrefs.SetString(GetPlayerPrefID("public_id"), Public_id);
        playerPrefsLoadSave.Save<ServerRegistrationData>("ServerRegistrationData", serverRegistrationData, false);

        SaveLocalOnlyData();
    }

    public static void ReadServerResponseData()
    {
        serverRegistrationData = playerPrefsLoadSave.Load<ServerRegistrationData>("ServerRegistrationData", false, false);
        if (serverRegistrationData == null)
        {
            serverRegistrationData = new ServerRegistrationData();
        }
    }

    public static void SaveLocalOnlyData()
    {
        GeneralData.localOnlySavedData.isStudentTagsDemo = StudentTags.IsDemo();
        playerPrefsLoadSave.Save<GeneralData_NotSavedData>("localOnlySavedData", GeneralData.localOnlySavedData, false);
    }

    public static void LoadLocalOnlyData()
    {
        localOnlySavedData.versionNumber = VersionNumber;
        localOnlySavedData = playerPrefsLoadSave.Load<GeneralData_NotSavedData>("localOnlySavedData", false, true);
        if (localOnlySavedData == null)
        {
            localOnlySavedData = new GeneralData_NotSavedData();

            //Load from previous
            UserName = PlayerPrefs.GetString("userName", string.Empty);
            UserEmailAddress = PlayerPrefs.GetString("userEmailAddress", string.Empty);
            UserEnteredPin = PlayerPrefsX.GetString("userEnteredPin", string.Empty);
            KeepLoggedIn = PlayerPrefsX.GetBool("keepLoggedIn", KeepLoggedIn);
            LoggedIn = PlayerPrefsX.GetBool("loggedIn", false);

            localOnlySavedData.versionNumber = PlayerPrefs.GetInt("versionNumber", VersionNumber);
        }

        StudentTags.SetDemoFromLocal(localOnlySavedData.isStudentTagsDemo);
    }

    public static void GetPlayerDetailsForThisDevice()
    {
        publicID = PlayerPrefs.GetString(GetPlayerPrefID("public_id"));
        LoadLocalOnlyData();

        if (IsDesktop() == false)
        {
            //Ensure phone/tablet stays logged in
            localOnlySavedData.keepLoggedIn = true;
        }

        if (localOnlySavedData.keepLoggedIn == false)
        {
            //Clear the loggedIN state if we don't keep us logged in
            LoggedIn = false;
        }

        if (Public_id == string.Empty)
        {
            LoggedIn = false;
        }
    }

    public static void WriteDebuggingPersistentGameData()
    {
        playerPrefsLoadSave.Save<DebugInfo>(key_DebugSettings, debugInfo, false);
    }
    private static void Delete_DebuggingPersistentGameData()
    {
        playerPrefsLoadSave.DeleteKey(key_DebugSettings);
    }
    public static void ReadDebuggingPersistentGameData()
    {
        debugInfo = playerPrefsLoadSave.Load<DebugInfo>(key_DebugSettings, false, false);
        if (debugInfo == null)
        {
            debugInfo = new DebugInfo();
        }
    }   

    static void GetDebuggingPersistentGameData()
    {
    }

    [Serializable]
    public class DebugInfo
    {
        public DebugQuestionMode debugQuestionMode;
        public bool oneTopicOnly = false;
        public bool alwaysPass = false;
        public bool offlineSimulateHS = false;
        public bool addDummyHighscore = false;
        public bool unlockAllLevels = false;
        public bool alwaysCorrect = false;
        public float percentCorrect = 1f;

        public bool gameSoakTest = false;
        public DebugInfo()
        {
        }

        public bool Correct()
        {
            if (alwaysCorrect && UnityEngine.Random.Range(0.0f, 1.0f) <= percentCorrect)
            {
                return true;
            }

            return false;
        }

    }

    #endregion

    public static System.DateTime ConvertStringToDateTime(string date)
    {
        //yyyy-MM-dd'T'HH:mm:ss
        if (date != null)
        {
            string[] dateParse = date.Split('T'); ///Remove the time
            System.DateTime tempDate;
            if (System.DateTime.TryParseExact(dateParse[0], "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out tempDate))
            {
                return tempDate;
            }
        }
        return System.DateTime.Now + TimeSpan.FromDays(180);
    }

    #region Support functions for server return
    public static bool IsDesktop()
    {
        if (IsWebGLBuild)
        {
            return true;
        }

        if (IsMobileBuild)
        {
            return false;
        }

        if (IsEditorBuild)//Just pick
        {
            return true;
        }

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.tvOS:
                return false;

            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
                return true;

            default:
                Debug.LogError("Unknown build " + Application.platform.ToString());
                return true;
        }
    }

    public static void ReportFail(HTTPRequest request, HTTPResponse response)
    {
        PingAPI.NetworkError();
        switch (request.State)
        {
            case HTTPRequestStates.Finished:

                FailData fd = new FailData();
                try
                {
                    if (response.DataAsText != null)
                    {
                        JsonUtility.FromJsonOverwrite(response.DataAsText, fd);
                    }

                    if (fd.error != string.Empty)
                    {
                        if (request.Tag != null)
                            Debug.LogError(fd.error + "\n\rObject " + request.Tag.ToString() + " (Status code: " + fd.status + " - " + response.StatusCode + ")");
                        else
                            Debug.LogError(fd.error + " (Status code: " + fd.status + " - " + response.StatusCode + ")");
                    }
                    else
                    {
                        Debug.LogError(response.Message + "\n\r(Status code:" + response.StatusCode + ")");
                    }
                }
                catch (Exception e)
                {
                    if (response != null)
                    {
                        Debug.LogError("Url:" + request.CurrentUri + " Message:" + response.Message + " (Status code:" + response.StatusCode + ") " + e.Message);
                        Debug.LogError("Response Text " + response.DataAsText);
                    }
                    else
                    {
                        Debug.LogError("Response is null");
                    }
                }
                break;

            default:
                try
                {
                    if (request.Exception != null)
                    {
                        Debug.LogError("Url:" + request.CurrentUri + " Msg: " + request.Exception.Message + " (State:" + request.State.ToString()+")");
                    }
                    else
                    {
                        Debug.LogError("Url:" + request.CurrentUri + " (State:" + request.State.ToString() + ")");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Url:" + request.CurrentUri + " exception in error" + e.Message);
                }
                break;
        }
    }
#endregion

    #region Extras for debuggiing 
    static public bool IsWebGLBuild
    {
        get
        {
#if UNITY_WEBGL
            return true;
#else
            return false;
#endif
        }
    }

    static public bool IsStandaloneBuild
    {
        get
        {
#if UNITY_STANDALONE
            return true;
#else
            return false;
#endif
        }
    }

    static public bool IsMobileBuild
    {
        get
        {
            return true;
        }
    }
    static public bool IsEditorBuild
    {
        get
        {
            return false;
        }
    }

    public void AddInternalErrorMessage(string message)
    {
        if (internalErrorPanel)
        {
            if (!internalErrorPanel.gameObject.activeSelf)
            {
                internalErrorPanel.gameObject.SetActive(true);
            }
            internalErrorPanel.AddText(message);
        }
        else
        {
            Debug.LogError(message);
        }
    }

    public void Test(bool passed, string errormessage)
    {
        if (!passed)
        {
            AddInternalErrorMessage(errormessage);
        }
    }

    public void PerformSelfTest()
    {
        Test(signInPanel != null, "GeneralData.signInPanel is null - will cause issues if server says we are signed out");
        Test(quitDialog != null, "quitDialog ==null, will cause issues on android and pc if we try to quit");
        Test(logoutDialog != null, "logoutDialog ==null, will cause issues on WebGL and pc if we try to logout");
        Test(courseDataLoader != null, "courseDataLoader==null, will cause issues running this");
        Test(courseDataLoader.tag != "EditorOnlyme", "courseDataLoader tag is editor only - won't work on device");
        Test(CanvasManager.Instance.firstPanel != null, "CanvasManager.Instance.firstPanel==null, wont run");
        Test(Instance.header != null, "GeneralData.Instance.header ==null, score will not work");
        Test(CanvasManager.Instance.firstPanel == signInPanel, "First panel and signing panel are different - they should be the same.");
    }

    public void SendHighScores()
    {
        for (int table = 0; table < 2; table++)
        {
            UpdateLeaderboardsAndScore((uint)table);
            Leaderboards.AddMyGlobalScore((uint)table, ScoreEntry_GetTotalScoreByTopicID((uint)table), 0, 0f, false);
        }

        ServerDataSender.AddPlayerSession();
    }

    #endregion

    #region Colours and dates
    private static Color darkText = Color.black;
    private static Color lightText = Color.white;
    private static float lightThreshold = 0.75f;

    public static Color StringToColor(string hexstring)
    {
        if (hexstring.StartsWith("#"))
        {
            hexstring = hexstring.Substring(1);
        }

        byte r = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    public static Color InverseColor(Color color)
    {
        if (color.r > lightThreshold)
        {
            return darkText;
        }

        if (color.g > lightThreshold)
        {
            return darkText;
        }

        if (color.b > lightThreshold)
        {
            return darkText;
        }

        return lightText;
    }

    public static string LongDate(DateTime dateTime)
    {
        return dateTime.ToString("dddd, dd MMMMM yyyy");
    }
    #endregion

    #region Error logging
    //These values are set by UpdateHandler_SentError
    public static bool GetServerData_Error = false;
    public static int GetServerData_ErrorCode = 0;
    public static string GetServerData_ErrorMessage = string.Empty;

    public static int passFailData_lastError_StatusCode = (int)HttpStatusCode.OK;

    private static bool passFailDataSentOK = true;
    public static string passFailData_lastErrorMessage = string.Empty;

    public static BestHTTP.HTTPRequest loginRequest = null;

    public static string lastErrorMessage;

    #endregion
    #region Pass fail info

    public class PassFail
    {
        public bool recieved = false;
        public bool recievedNewFormat = false;

        public bool completed_ninja = false;
        public bool passed_ninja = false;

        public bool completed_normal = false;
        public bool passed_normal = false;

        public PassFailQuery fromServer = new PassFailQuery();
    };
    public static PassFail passFail = new PassFail();

    [Serializable]
    public class PassFailQuery
    {
        public bool course_complete = false;
        public bool course_passed = false;
        public string last_completed_at = string.Empty;
        public string completed_ninja = string.Empty;
        public string completed_normal = string.Empty;

        public string passed_ninja = string.Empty;
        public string passed_normal = string.Empty;
    }

    #endregion

    #region Server Version

    [Serializable]
    public class ServerVersionInfo
    {
        public int version;
        public int score_version;
        public string min_app_version = "000.000.000";
        public string date = string.Empty;
    };
    public static ServerVersionInfo serverQuestionDataVersion = new ServerVersionInfo();
    public delegate void NewerVersionCallback();
    private static NewerVersionCallback newerVersionCallback = null;

    public class SendServerDataResponse
    {
        public string status;
        public int version;
    }

    #endregion

    #region Minigames
    public static int minigameUnlocked = -12345;
    #endregion
    public static bool addNinjaMinigame = true;
    #region singleTopicAnswers extra scores

    static List<List<QuizQuestionsGame.AnswerResult>> singleTopicStats_quiz = null;

    public static List<List<QuizQuestionsGame.AnswerResult>> singleTopicStats
    {
        get
        {
            if (NudgeData.IsNudgeMode())
            {
                return savedData.nudge.singleTopicStats;
            }
            else
            {
                return singleTopicStats_quiz;
            }
        }
        set
        {
            if (NudgeData.IsNudgeMode())
            {
                savedData.nudge.singleTopicStats = value;
            }
            else
            {
                singleTopicStats_quiz = value;
            }
        }
    }

    #endregion

    #region Sending Scores to the server
    public static bool SendToServer_Error = false;
    public static int SendToServer_ErrorCode = 0;
    public static string SendToServer_ErrorMessage = string.Empty;

    public static int lastErrorCode = (int)HttpStatusCode.OK;

    #endregion

    #region New send/retry functions
    [System.Serializable]
    public class SendData
    {
        public uint uTopicID;

        //Have we sent it OK
        public bool bSent;

        //Has not been send but we have retried sending it
        public bool bRetried;

        public int nScore;
        public int nTime;
        public bool bPassed;
        public bool bNinja;
        public int starCount;
        public string extraJSONData;

        public SendData(uint uTopicID,
                        int nScore,
                        int nTime,
                        bool bPassed,
                        bool bNinja,
                        int starCount,
                        string extraJSONData = null)
        {
            this.uTopicID = uTopicID;
            this.nScore = nScore;
            this.nTime = nTime;
            this.bPassed = bPassed;
            this.bNinja = bNinja;
            this.starCount = starCount;
            this.extraJSONData = extraJSONData;
        }

        public bool IsSentOk()
        {
            return (bSent == true);
        }
    }

    static Dictionary<uint, SendData> sentScores = new Dictionary<uint, SendData>();
    #endregion

    #region Player score data handling

    static List<ScoreEntry> ScoresList
    {
        get
        {
            return savedData.scoresList;
        }
        set
        {
            savedData.scoresList = value;
        }
    }

    static List<ScoreEntry> LastPlayedScoresList
    {
        get
        {
            return savedData.lastPlayedScoresList;
        }
        set
        {
            savedData.lastPlayedScoresList = value;
        }
    }

    [Serializable]
    public class ScoreEntry
    {
        public uint topicID;
        public string topic;
        public int numStars;
        public bool bRound3Played;
        public bool bTopicCompleted;
        public bool bTopicPassed;

        public int[] roundScores;
        public float[] roundTimes;
        public int[] correctAnswers;
        public int[] wrongAnswers;
        public int[] timeOutAnswers;
        public int[] dontKnowAnswers;

        public int[] percentage;
        public float[] percentageRatio;
        public float[] adjustedPercentage;

        public float[] answerTimes;

        public ScoreEntry(uint newtopicID = 0)
        {
            this.roundScores = new int[3];
            this.roundTimes = new float[3];
            this.correctAnswers = new int[3];
            this.wrongAnswers = new int[3];
            this.timeOutAnswers = new int[3];
            this.dontKnowAnswers = new int[3];

            this.percentage = new int[2];
            this.percentageRatio = new float[2];
            this.adjustedPercentage = new float[2];

            topicID = newtopicID;
            topic = string.Empty;
            ResetValues();
        }

        public void ResetValues()
        {
            numStars = -1;

            bRound3Played = false;
            bTopicCompleted = false;
            bTopicPassed = false;

            roundScores[0] = 0;
            roundScores[1] = 0;
            roundScores[2] = 0;

            correctAnswers[0] = -1;
            correctAnswers[1] = -1;
            correctAnswers[2] = -1;

            roundTimes[0] = 0f;
            roundTimes[1] = 0f;
            roundTimes[2] = 0f;

            wrongAnswers[0] = 0;
            wrongAnswers[1] = 0;
            wrongAnswers[2] = 0;

            percentage[0] = 0;
            percentage[1] = 0;

            percentageRatio[0] = 0.0f;
            percentageRatio[1] = 0.0f;

            adjustedPercentage[0] = 0.0f;
            adjustedPercentage[1] = 0.0f;

            CreateAnswerTimes();
        }

        public void CreateAnswerTimes()
        {
            if (NeedAnswerTimes())
            {
                answerTimes = new float[3 * QuizQuestionsData.MaxQuestionsPerRound];
                for (int i = 0; i < answerTimes.Length; ++i)
                {
                    answerTimes[i] = -1.0f;
                }
            }
        }

        public void GetCalculatedAdjustedPercentages(out float[] outadjustedPercentage)
        {
            outadjustedPercentage = adjustedPercentage;
        }

        public void GetRoundScores(out int[] outroundScores)
        {
            outroundScores = roundScores;
        }

        public void GetRoundCorrectAnswers(out int[] outcorrectAnswers)
        {
            outcorrectAnswers = correctAnswers;
        }

        public void GetRoundAskedQuestions(out int[] outaskedQuestions)
        {
            outaskedQuestions = new int[3];
            for (int i = 0; i < 3; ++i)
            {
                outaskedQuestions[i] = GetFailedAnswersForRound(i) + correctAnswers[i];
            }
        }

        public static bool NeedAnswerTimes()
        {
            return GameDataJSON_Data.data.score_version != 0;
        }

        public bool HasAnswerTimes()
        {
            if ((answerTimes == null) || (answerTimes.Length < 1))
            {
                return false;
            }
            return true;
        }

        public int GetStars()
        {
            return numStars;
        }

        public int GetMaxScore()
        {
            int maxscore = 0;

            if (!this.bTopicCompleted)
            {
                return maxscore;
            }

            if(ComplianceGame.IsNudge(topicID))
            {
                maxscore += roundScores[0];
            }
            else
            {
                for (int i = 0; i < (this.roundScores.Length - 1); ++i)
                {
                    //Calc max score - or score if we are not going to calc it!
                    int maxRoundScore = 0;
                    if (i < correctAnswers.Length)
                    {
                        if (!HasAnswerTimes())
                        {
                            maxscore += roundScores[i];
                            continue;
                        }
                        else
                        {
                            if (GameDataJSON_Data.data.score_version == 0)
                            {
                                maxscore += roundScores[i];
                                continue;
                            }

                            maxRoundScore += QuizQuestionsData.MaxQuestionsPerRound * ScoreSystem.scoreValues.round[i].correct;
                            maxRoundScore += QuizQuestionsData.MaxQuestionsPerRound * ScoreSystem.scoreValues.round[i].timeAddScore[0];
                            maxscore += maxRoundScore;
                        }
                    }
                }

                for (int i = 0; i < ScoreSystem.scoreValues.starValues.Count; ++i)
                {
                    maxscore += ScoreSystem.scoreValues.starValues[i];
                }
            }
            return maxscore;
        }

        public int GetTotalScore()
        {
            return roundScores[0] + roundScores[1] + roundScores[2];
        }


        public float GetTotalTime()
        {
            float totalTime = 0f;
            for (int i = 0; i < roundScores.Length; i++)
            {
                if (correctAnswers[i] != -1)
                {
                    totalTime += roundTimes[i];
                }
            }
            return totalTime;
        }


        public bool HasStartedRound()
        {
            if (correctAnswers[0] != -1 || correctAnswers[1] != -1 || correctAnswers[2] != -1)
            {
                return true;
            }
            return false;
        }

        public void ForceRoundData_Minigame(int roundScore, int correctAnswer, int wrongAnswer, int timeOutAnswer, float roundTime, int supplimental = 0)
        {
            int nRound = 0;

            correctAnswers[0] = 0;
            correctAnswers[1] = supplimental;
            correctAnswers[2] = 0;

            if (nRound < roundScores.Length)
            {
                roundScores[nRound] = roundScore;
            }

            if (nRound < roundScores.Length)
            {
                correctAnswers[nRound] = correctAnswer;
            }

            if (nRound < wrongAnswers.Length)
            {
                wrongAnswers[nRound] = wrongAnswer;
            }

            if (nRound < timeOutAnswers.Length)
            {
                timeOutAnswers[nRound] = timeOutAnswer;
            }

            if (nRound < dontKnowAnswers.Length)
            {
                dontKnowAnswers[nRound] = 0;
            }

            if (nRound < roundTimes.Length)
            {
                roundTimes[nRound] = roundTime;
            }

            //Recalculate above changes.
            bTopicCompleted = HasCompletedTopic();
            bRound3Played = NeededToPlayRound3();

            RecalculateMinigameScores();
        }

        public void ForceFCA(int score)
        {
            roundScores[0] = score;
        }

        public void RecalculateMinigameScores()
        {
            if (bTopicCompleted)
            {

                bTopicPassed = false;
                numStars = 0;

                int wrongAnswer = wrongAnswers[0];
                int timeOutAnswer = timeOutAnswers[0];
                int correctAnswer = correctAnswers[0];

                if (bTopicCompleted)
                {
                    int totalWrongTimeouts = wrongAnswer + timeOutAnswer;

                    if (totalWrongTimeouts == 0)
                    {
                        numStars = 3;
                    }
                    else if (correctAnswer >= totalWrongTimeouts)
                    {
                        numStars = 2;
                    }
                    else
                    {
                        float f = (float)correctAnswer / (float)totalWrongTimeouts;

                        if (f >= 0.25)
                        {
                            numStars = 1;
                        }
                        else
                        {
                            numStars = 0;
                        }
                    }
                }

                if (numStars > 0)
                {
                    bTopicPassed = true;
                }
            }

        }

        public void RecalculateNudgeScores()
        {
        }

        public void ForceRoundData(QD_Topic topic, int nRound, int roundScore, int correctAnswer, int wrongAnswer, int timeOutAnswer, int dontKnowAnswer, float roundTime)
        {
            if (nRound < roundScores.Length)
            {
                roundScores[nRound] = roundScore;
            }

            if (nRound < roundScores.Length)
            {
                correctAnswers[nRound] = correctAnswer;
            }

            if (nRound < wrongAnswers.Length)
            {
                wrongAnswers[nRound] = wrongAnswer;
            }

            if (nRound < timeOutAnswers.Length)
            {
                timeOutAnswers[nRound] = timeOutAnswer;
            }

            if (nRound < dontKnowAnswers.Length)
            {
                dontKnowAnswers[nRound] = dontKnowAnswer;
            }

            if (nRound < roundTimes.Length)
            {
                roundTimes[nRound] = roundTime;
            }

            CalculateData(topic.round1PassPercent, topic.round2PassPercent);
        }

        public void RecalculateRoundData(QD_Topic topic)
        {
            if (topic != null)
            {
                CalculateData(topic.round1PassPercent, topic.round2PassPercent);
            }
            else
            {
                Debug.LogError("RecalculateRoundData topic passed as null");
            }
        }

        public void CalculateData(int round1PassPercent, int round2PassPercent)
        {
            bTopicCompleted = HasCompletedTopic();
            bRound3Played = NeededToPlayRound3();


            //Try recovering
            numStars = 0;
            bTopicPassed = false;

            if (bTopicCompleted)
            {
                int wrongAnswerR1 = GetFailedAnswersForRound(0);
                int wrongAnswerR2 = GetFailedAnswersForRound(1);
                int correctAnswer0 = correctAnswers[0];
                int correctAnswer1 = correctAnswers[1];

                if (QuizQuestionsData.NoRoundOneQuestions())
                {
                    wrongAnswerR1 = 0;  //Force perfect since round 1 failure not possible
                    correctAnswer0 = 1;  //Force perfect since round 1 failure not possible
                }

                int totalQuestionsRound1 = correctAnswer0 + wrongAnswerR1;
                int totalQuestionsRound2 = correctAnswer1 + wrongAnswerR2;

                if (bRound3Played)
                {
                    int correctAnswer2 = correctAnswers[2];
                    wrongAnswerR2 = wrongAnswerR2 - correctAnswer2;
                    correctAnswer1 = correctAnswer1 + correctAnswer2;

                    Debug.Assert((correctAnswer1 + wrongAnswerR2) == totalQuestionsRound2);
                }

                if (totalQuestionsRound1 == 0)
                {
                    percentage[0] = 0;
                }
                else
                {
                    percentage[0] = (int)((float)correctAnswer0 * 100.0f / (float)totalQuestionsRound1);
                }

                if (totalQuestionsRound2 == 0)
                {
                    percentage[1] = 0;
                }
                else
                {
                    percentage[1] = (int)((float)correctAnswer1 * 100.0f / (float)totalQuestionsRound2);
                }

                percentageRatio[0] = (float)round1PassPercent / (float)(round1PassPercent + round2PassPercent);
                percentageRatio[1] = (float)round2PassPercent / (float)(round1PassPercent + round2PassPercent);

                adjustedPercentage[0] = percentage[0] * percentageRatio[0];
                adjustedPercentage[1] = percentage[1] * percentageRatio[1];

                if (wrongAnswerR1 == 0 && wrongAnswerR2 == 0)
                {
                    bTopicPassed = true;
                    numStars = 3;
                }
                else if (percentage[0] >= round1PassPercent && percentage[1] >= round2PassPercent)
                {
                    bTopicPassed = true;
                    numStars = 2;
                }
                else if (percentage[0] >= round1PassPercent / 2 && percentage[1] >= round2PassPercent / 2)
                {
                    numStars = 1;
                }
                else
                {
                    numStars = 0;
                }
            }
        }

        public int GetFailedAnswersForRound(int nRound)
        {
            if (correctAnswers[nRound] == -1)
            {
                return -1;
            }

            int wrongTimeoutDontKnow = wrongAnswers[nRound] + timeOutAnswers[nRound] + dontKnowAnswers[nRound];

            return wrongTimeoutDontKnow;
        }

        public void GetWrongAndTimeoutAnswersForRounds(out int[] result)
        {
            result = new int[3];
            for (int i = 0; i < 3; i++)
            {
                if (correctAnswers[i] == -1)
                {
                    result[i] = -1;
                }
                else
                {
                    result[i] = wrongAnswers[i] + timeOutAnswers[i];
                }
            }
        }

        public int GetDontKnowAnswers(int nRound)
        {
            if (correctAnswers[nRound] == -1)
            {
                return -1;
            }
            return dontKnowAnswers[nRound];
        }

        public int GetWrongAndTimeoutAnswersForRounds_Scores(int nRound, int scoreForWrong, int scoreForTimeout)
        {
            if (correctAnswers[nRound] == -1)
            {
                return 0;
            }

            return wrongAnswers[nRound] * scoreForWrong
                + timeOutAnswers[nRound] * scoreForTimeout;
        }

        public bool HasCompletedTopic()
        {
            if (!QuizQuestionsData.NoRoundOneQuestions())
            {
                if (correctAnswers[0] == -1) //Must have got at least 1 answer correct
                {
                    return false;
                }
            }

            if (correctAnswers[1] == -1) //Must have got at least 1 answer correct
            {
                return false;
            }

            if (GetFailedAnswersForRound(1) == 0)
            {
                return true;// Cool we got all round 2 correct first time
            }

            if (correctAnswers[2] == -1)
            {
                return false;
            }

            return true;
        }

        public bool NeededToPlayRound3()
        {
            if (!QuizQuestionsData.NoRoundOneQuestions())
            {
                if (correctAnswers[0] == -1) //Must have got at least 1 answer correct
                {
                    return false;
                }
            }

            if (correctAnswers[1] == -1) //Must have got at least 1 answer correct
            {
                return false;
            }

            if (GetFailedAnswersForRound(1) == 0)
            {
                return false;// Cool we got all round 2 correct first time
            }

            return true;
        }
    }

    private static GeneralData.ScoreEntry FindFirstNotCompleted()
    {
        foreach (GeneralData.ScoreEntry se in ScoresList)
        {
            if (se.HasCompletedTopic() == false)
            {
                return se;
            }
        }

        return null;
    }

    public static bool IsCompleted(uint topicID)
    {
        if (GeneralData.SalesVersion == true)
        {
            if (GeneralData.SalesVersionAllTopics == true)
            {
                return true;
            }
        }

        foreach (GeneralData.ScoreEntry se in ScoresList)
        {
            if (se.topicID == topicID)
            {
                return se.HasCompletedTopic();
            }
        }

        Debug.LogError("topic not found - ID:" + topicID);

        return false;
    }

    public static void ValidateScoreList(List<GeneralData.ScoreEntry> list)
    {
        for (int s = 0; s < list.Count;)
        {
            GeneralData.ScoreEntry si = list[s];

            if (ComplianceGame.IsTopicValid(si.topicID) == false)
            {
                list.Remove(si);
            }
            else
            {
                s++;
            }
        }
    }

    public static void SetupScoreDataFromTopics()
    {
        if (QuizQuestionsData.AreQuestionsLoaded() == false)
        {
            return;
        }

        for (int i = 0; i < QuizQuestionsData.GetTopicCount(); ++i)
        {
            string topicName = QuizQuestionsData.GetCurrentTopicHeading(i);
            uint topicID = QuizQuestionsData.GetTopicID(i);

            AddNewScoreIfDoesNotExist(ScoresList, topicID, topicName);
            AddNewScoreIfDoesNotExist(LastPlayedScoresList, topicID, topicName);
        }
    }


    public static void AddNewScoreIfDoesNotExist(List<GeneralData.ScoreEntry> list, uint topicID, string topic)
    {
        GeneralData.ScoreEntry se = list.Find(t => t.topicID == topicID);
        if (se == null)
        {
            GeneralData.ScoreEntry ns = new ScoreEntry(topicID) { topic = topic };
            list.Add(ns);
        }
        else
        {
            se.topic = topic;
        }

        ValidateScoreList(list);
    }
    public static void ScoreEntry_ResetValues()
    {
        for (int i = 0; i < ScoresList.Count; i++)
        {
            ScoresList[i].ResetValues();
        }

        for (int i = 0; i < LastPlayedScoresList.Count; ++i)
        {
            LastPlayedScoresList[i].ResetValues();
        }
    }

    public static int GetScoreDataEntryLength()
    {
        return ScoresList.Count;
    }

    public static string GetScoreEntryTopic(int index)
    {
        if (index < ScoresList.Count)
        {
            return ScoresList[index].topic;
        }

        return "Internal Error";
    }

    public static uint ScoreEntry_GetScoreEntryTopicID(int nTopicIndex)
    {
        if (nTopicIndex < ScoresList.Count)
        {
            return ScoresList[nTopicIndex].topicID;
        }

        return 0;
    }



    public static int ScoreEntry_GetTotalScore(int nTopicIndex)
    {
        if (nTopicIndex < ScoresList.Count)
        {
            return ScoresList[nTopicIndex].GetTotalScore();
        }

        return -1;
    }

    public static int ScoreEntry_GetTotalScoreByTopicID(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            return se.GetTotalScore();
        }

        return 0;
    }

    public static int ScoreEntry_GetTotalStarsByTopicID(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            return se.GetStars();
        }

        return 0;
    }

    public static int ScoreEntry_CalculateRealTotalScore(uint topicID)
    {
        int score = 0;

        if(NudgeData.IsNudgeMode())
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                if (ScoresList[index].topicID == topicID)
                {
                    score += ScoresList[index].GetTotalScore();
                    break;
                }
            }
        } else
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                score += ScoresList[index].GetTotalScore();
            }
        }
        return score;
    }

    public static int ScoreEntry_CalculateMaxScore(uint topicID = 0)
    {
        int score = 0;

        if (NudgeData.IsNudgeMode())
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                if (ScoresList[index].topicID == topicID)
                {
                    score += ScoresList[index].GetMaxScore();
                    break;
                }
            }
        }
        else
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                score += ScoresList[index].GetMaxScore();
            }
        }
        return score;
    }

    public static int ScoreEntryTotalStars(uint topicID)
    {
        int stars = 0;

        if (NudgeData.IsNudgeMode())
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                if (ScoresList[index].topicID == topicID)
                {
                    stars += ScoresList[index].GetStars();
                    break;
                }
            }
        }
        else
        {
            for (int index = 0; index < ScoresList.Count; index++)
            {
                stars += ScoresList[index].GetStars();
            }
        }

        return stars;
    }

    public static int ScoreEntry_GetTotalScores(uint topicID)
    {
        int score = 0;

        if (NudgeData.IsNudgeMode())
        {
            for (int index = 0; index < GetScoreDataEntryLength(); index++)
            {
                if (ScoresList[index].topicID == topicID)
                {
                    score += ScoreEntry_GetTotalScore(index);
                    break;
                }
            }
        }  else
        {
            for (int index = 0; index < GetScoreDataEntryLength(); index++)
            {
                score += ScoreEntry_GetTotalScore(index);
            }
        }

        return score;
    }


    public static float ScoreEntry_GetTotalTime(int nTopicIndex)
    {
        if (nTopicIndex < ScoresList.Count)
        {
            return ScoresList[nTopicIndex].GetTotalTime();
        }

        return -1.0f;
    }

    public static float ScoreEntry_GetTotalTimes(uint topicID)
    {
        float time = 0.0f;

        if (NudgeData.IsNudgeMode())
        {
            for (int index = 0; index < GetScoreDataEntryLength(); index++)
            {
                if (ScoresList[index].topicID == topicID)
                {
                    time += ScoreEntry_GetTotalTime(index);
                    break;
                }
            }
        }
        else
        {
            for (int index = 0; index < GetScoreDataEntryLength(); index++)
            {
                time += ScoreEntry_GetTotalTime(index);
            }
        }

        return time;
    }

    public static float ScoreEntry_GetTime(int nTopicIndex)
    {
        if (nTopicIndex < ScoresList.Count)
        {
            return ScoresList[nTopicIndex].GetTotalTime();
        }

        return -1.0f;
    }

    public static float ScoreEntry_GetTotalTimeByTopicID(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            return se.GetTotalTime();
        }

        return 0.0f;
    }

    public static void ScoreEntry_ResetLatest(uint topicID)
    {
        GeneralData.ScoreEntry ls = GetLatestScoreEntryFromTopicID(topicID);
        ls.ResetValues();
    }

    public static int ScoreEntry_GetTotalTimeByTopicIDinMilliseconds(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            return (int)(se.GetTotalTime() * 1000.0f);
        }

        return 0;
    }

    public static ScoreEntry GetScoreEntryFromTopicID(uint topicID)
    {
        if (ScoresList == null)
        {
            return new ScoreEntry(0);
        }

        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (ScoresList[i].topicID == topicID)
            {
                return ScoresList[i];
            }
        }

        return new ScoreEntry(topicID);
    }

    public static T DeepCopy<T>(T obj)
    {
        string json = JsonConvert.SerializeObject(obj);
        JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    private static void SetScoreEntryForTopicID(uint topicID, ScoreEntry newEntry)
    {
        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (ScoresList[i].topicID == topicID)
            {
                ScoresList[i] = DeepCopy(newEntry);
                return;
            }
        }
    }

    public static ScoreEntry GetLatestScoreEntryFromTopicID(uint topicID)
    {
        if (LastPlayedScoresList == null)
        {
            return new ScoreEntry(topicID);
        }

        for (int i = 0; i < LastPlayedScoresList.Count; ++i)
        {
            if (LastPlayedScoresList[i].topicID == topicID)
            {
                return LastPlayedScoresList[i];
            }
        }

        return new ScoreEntry(topicID);
    }

    public static int GetLatestScore_Stars(uint topicID)
    {
        GeneralData.ScoreEntry ls = GetLatestScoreEntryFromTopicID(topicID);
        if (ls != null)
        {
            return ls.numStars;
        }
        return 0;
    }

    public static int GetScoreEntryStars(int index)
    {
        if (index < ScoresList.Count)
        {
            return ScoresList[index].numStars;
        }

        return 0;
    }

    public static bool ScoreEntry_IsPassed(int index)
    {
        if (index < ScoresList.Count)
        {
            return ScoresList[index].bTopicPassed;
        }

        return false;
    }

    public static bool ScoreEntry_IsCompleted(int index)
    {
        if (index < ScoresList.Count)
        {
            return ScoresList[index].bTopicCompleted;
        }
        return false;
    }

    public static bool ScoreEntry_IsPassed_BytopicID(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            return se.bTopicPassed;
        }

        return false;
    }

    public static int GetScoreEntryStars_BytopicID(uint topicID)
    {
        try
        {
            ScoreEntry se = GetScoreEntryFromTopicID(topicID);
            if (se != null)
            {
                return se.numStars;
            }
            return 0;
        }
        catch (Exception e)
        {
            Debug.LogError("GetScoreEntryStars_BytopicID - " + e.Message);
        }

        return 0;
    }

    public static string GetExtraTopicDataJSON(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);

        return JsonUtility.ToJson(se, true);
    }

    public static bool ScoreEntry_HasStarted(int index)
    {
        if (index < ScoresList.Count)
        {
            if (ScoresList[index].HasStartedRound())
            {
                return true;
            }
        }

        return false;
    }

    public static int ScoreEntry_CountTopicsPassed()
    {
        int count = 0;
        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (ScoreEntry_IsPassed(i) == true)
            {
                count++;
            }
        }
        return count;
    }

    public static void PassAllTopics(bool pass)
    {
        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (devVersion_NoInternet || SalesVersion || StudentTags.IsDemo())
            {
                ScoresList[i].bTopicPassed = pass;
                ScoresList[i].bTopicCompleted = pass;
                ScoresList[i].correctAnswers[0] = 1;
                ScoresList[i].correctAnswers[1] = 1;
            }
        }
    }

    public static int ScoreEntry_CountTopicsCompleted()
    {
        int count = 0;
        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (ScoresList[i].HasCompletedTopic() == true)
            {
                count++;
            }
        }
        return count;
    }

    public static int ScoreEntry_CountTopics()
    {
        return ScoresList.Count;
    }

    public static bool ScoreEntry_HaveAllPlayedPassed()
    {
        for (int i = 0; i < ScoresList.Count; ++i)
        {
            if (ScoresList[i].HasCompletedTopic() == true)
            {
                if (ScoreEntry_IsPassed(i) == false)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static void ScoreEntry_RecalculateAllValues()
    {
        foreach (GeneralData.ScoreEntry s in ScoresList)
        {
            uint topic = s.topicID;

            if(ComplianceGame.IsNudge(topic))
            {
                s.RecalculateNudgeScores();
            }
            else
            {
                s.RecalculateRoundData(QuizQuestionsData.GetTopicFromTopicID(topic));
            }
        }
    }


    /// <summary>
    /// for mini games
    /// </summary>
    public static int MinigameQuestionTimeToScore(float timerRatio)
    {
        int score = 0;
        if (timerRatio >= 0)
        {
            if (timerRatio < 0.25f)
            {
                score = ScoreSystem.scoreValues.round[3].timeAddScore[0];
            }
            else if (timerRatio < 0.5f)
            {
                score = ScoreSystem.scoreValues.round[3].timeAddScore[1];
            }
            else if (timerRatio < 1f)
            {
                score = ScoreSystem.scoreValues.round[3].timeAddScore[2];
            }
        }
        return score;

    }


    public static void ScoreEntrySetStatsFCA(uint topicID, int score)
    {
        try
        {
            ScoreEntry t = GetLatestScoreEntryFromTopicID(topicID);

            if (t != null)
            {
                t.ForceFCA(score);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("ScoreEntry_SetStats_Minigame " + e.Message);
        }
    }


    public static void ScoreEntry_SetStats_Minigame(uint topicID, int roundScore, int correctAnswers, int wrongAnswers, int timeOutAnswers, float roundTime, int supplimental)
    {
        try
        {
            ScoreEntry t = GetLatestScoreEntryFromTopicID(topicID);

            if (t != null)
            {
                t.ForceRoundData_Minigame(roundScore, correctAnswers, wrongAnswers, timeOutAnswers, roundTime, supplimental);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("ScoreEntry_SetStats_Minigame " + e.Message);
        }
    }

    public static void ScoreEntry_SetStats(QD_Topic topic, int round, int correctAnswers, int wrongAnswers, int dontKnowAnswers, int timeOutAnswers, int roundScore, float roundTime)
    {
        try
        {
            ScoreEntry t = GetLatestScoreEntryFromTopicID(topic.topicID);
            if (t != null)
            {
                t.ForceRoundData(topic, round, roundScore, correctAnswers, wrongAnswers, timeOutAnswers, dontKnowAnswers, roundTime);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("ScoreEntry_SetStats " + e.Message);
        }
    }

    public static void ScoreEntry_WipeLatestRound3Scores(QD_Topic topic)
    {
        try
        {
            ScoreEntry Ls = GetLatestScoreEntryFromTopicID(topic.topicID);

            if (Ls == null)
            {
                Debug.LogError("Ls == null");
            }

            Ls.ForceRoundData(topic, 2, 0, -1, 0, 0, 0, 0f);
        }
        catch (System.Exception error)
        {
            Debug.LogError("Error in ScoreEntry_WipeLatestRound3Scores - " + error.Message);
        }
    }

    public static void ScoreEntry_UpdateToLastIfBetter(uint topicID, bool force = false)
    {
        try
        {
            ScoreEntry Ls = GetLatestScoreEntryFromTopicID(topicID);
            ScoreEntry Se = GetScoreEntryFromTopicID(topicID);

            int lastScore = Ls.GetTotalScore();
            float lastTime = Ls.GetTotalTime();
            int currentScore = Se.GetTotalScore();
            float currentTime = Se.GetTotalTime();

            if (force || ((currentScore == 0) && (currentTime == 0)))
            {
                SetScoreEntryForTopicID(topicID, Ls);
            }
            else if ((lastScore > currentScore) || 
                ((lastScore == currentScore) && (lastTime < currentTime)))
            {
                SetScoreEntryForTopicID(topicID, Ls);
            }
        }
        catch (Exception error)
        {
            Debug.Log("ScoreEntry_UpdateToLastIfBetter - " + error.Message);
        }
    }

    public static string FormatSeconds(float elapsed)
    {
        int totalHundredths = (int)(elapsed * 100.0f);
        int hours = totalHundredths / (60 * 100 * 60);

        int minutes = (totalHundredths / (100 * 60)) % 60;
        int seconds = (totalHundredths % (100 * 60)) / 100;
        int hundredths = totalHundredths % 100;

        if (hours > 0)
        {
            return String.Format("{0:00}:{1:00}:{2:00}.{3:00}", hours, minutes, seconds, hundredths);
        }
        else
        {
            return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, hundredths);
        }
    }

    public static void ScoreEntry_GetCalculatedAdjustedPercentages(uint topicID, out float[] adjustedPercentage)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            se.GetCalculatedAdjustedPercentages(out adjustedPercentage);
        }
		else
		{
			adjustedPercentage = new float[2];
		}
    }


    public static float ScoreEntry_GetCalculatedAdjustedPercentages(uint topicID)
    {
        ScoreEntry se = GetScoreEntryFromTopicID(topicID);
        if (se != null)
        {
            float[] adjustedPercentage;
            se.GetCalculatedAdjustedPercentages(out adjustedPercentage);
            return adjustedPercentage[0] + adjustedPercentage[1];
        }
        return 0.0f;
    }

    public static void ScoreEntry_GetLastRoundScores(int index, out int[] roundScores)
    {
        if (index < LastPlayedScoresList.Count)
        {
            LastPlayedScoresList[index].GetRoundScores(out roundScores);
        }
        else
        {
            roundScores = new int[3];
        }
    }

    public static int ScoreEntry_GetLastRoundScores(int index)
    {
        if (index < LastPlayedScoresList.Count)
        {
            int[] roundScores;

            LastPlayedScoresList[index].GetRoundScores(out roundScores);
            return roundScores[0] + roundScores[1] + roundScores[2];
        }

        return 0;
    }

    public static void ScoreEntry_GetRoundCorrectAnswers(int topicIndex, out int[] correctAnswers)
    {
        if (topicIndex < ScoresList.Count)
        {
            ScoresList[topicIndex].GetRoundCorrectAnswers(out correctAnswers);
        }
        else
        {
            correctAnswers = new int[3];
        }
    }

    public static void ScoreEntry_GetRoundAskedQuestions(int topicIndex, out int[] askedQuestions)
    {
        if (topicIndex < ScoresList.Count)
        {
            ScoresList[topicIndex].GetRoundAskedQuestions(out askedQuestions);
        }
        else
        {
            askedQuestions = new int[3];
        }
    }

    public static void ScoreEntry_GetWrongAndTimeoutAnswersForRound(int topicIndex, out int[] wrondandtimeout)
    {
        if (topicIndex < ScoresList.Count)
        {
            ScoresList[topicIndex].GetWrongAndTimeoutAnswersForRounds(out wrondandtimeout);
        }
        else
        {
            wrondandtimeout = new int[3];
        }
    }

    public static int ScoreEntry_GetWrongAndTimeoutScore(int topicIndex, int nRound, int scoreForWrong, int scoreForTimeout)
    {
        if (topicIndex < ScoresList.Count)
        {
            return ScoresList[topicIndex].GetWrongAndTimeoutAnswersForRounds_Scores(nRound, scoreForWrong, scoreForTimeout);
        }

        return -1;
    }

    public static int ScoreEntry_GetDontKnowAnswers(int topicIndex, int nRound)
    {
        if (topicIndex < ScoresList.Count)
        {
            return ScoresList[topicIndex].GetDontKnowAnswers(nRound);
        }
        return -1;
    }

    public static void ScoreEntry_SetTopicAnswersInfo(List<QuizQuestionsGame.AnswerResult> answersArray, int round, int day)
    {
        if (singleTopicStats == null)
        {
            singleTopicStats = new List<List<QuizQuestionsGame.AnswerResult>>();
        }
        singleTopicStats.Add(answersArray);
    }

    public static void ScoreEntry_SetTopicAnswersInfo(List<QuizQuestionsGame.AnswerResult> answersArray, int round)
    {
        if (singleTopicStats == null || singleTopicStats.Count < 3)
        {
            singleTopicStats = new List<List<QuizQuestionsGame.AnswerResult>>();
            for (int i = 0; i < 3; ++i)
            {
                singleTopicStats.Add(null);
            }
        }
        singleTopicStats[round] = answersArray;
    }

    public static List<QuizQuestionsGame.AnswerResult> ScoreEntry_GetTopicAnswersInfo(int round)
    {
        if (round >= singleTopicStats.Count)
        {
            return new List<QuizQuestionsGame.AnswerResult>(QuizQuestionsData.MaxQuestionsPerRound);
        }
        return singleTopicStats[round];
    }

    public static List<List<QuizQuestionsGame.AnswerResult>> ScoreEntry_GetTopicAnswers()
    {
        return singleTopicStats;
    }

    private static GameStateMode gameStateMode
    {
        get
        {
            return savedData.gameStateMode;
        }
        set
        {
            savedData.gameStateMode = value;
        }
    }

    public static string GetLastCompletedTopic()
    {
        return nameofTopicCompleted;
    }

    public static int GetLastCompletedTopicIndex()
    {
        return indexOfTopicCompleted;
    }

    static string nameofTopicCompleted = "";
    static int indexOfTopicCompleted = -1;

    public static void SetGameStateModeTo_Passed()
    {
        if (gameStateMode == GameStateMode.FirstTime) //playing first time - first action
        {
            ServerDataSender.AddPlayerSession();
        }

        if (gameStateMode != GameStateMode.PassedDone)
        {
            gameStateMode = GameStateMode.Passed;
        }
    }

    public static void SetGameStateModeTo_PassedSubsequent()
    {
        if (gameStateMode == GameStateMode.Passed)
        {
            ServerDataSender.AddPlayerSession();
        }

        gameStateMode = GameStateMode.PassedDone;
    }

    public static void SetGameStateModeTo_Continue(string topicCompletedName, int indexOfTopic)
    {
        nameofTopicCompleted = topicCompletedName;
        indexOfTopicCompleted = indexOfTopic;

        if (gameStateMode != GameStateMode.PassedDone) //Override this until you restart via a different method.
        {
            gameStateMode = GameStateMode.Continue;
        }

    }
    public static void SetGameStateModeTo_FirstTime()
    {
        gameStateMode = GameStateMode.FirstTime;
    }

    public static void SetGameStateModeTo_WelcomeBack()
    {
        if (gameStateMode != GameStateMode.PassedDone) //Override this until you restart via a different method. passed stops a saying Welcome.
        {
            gameStateMode = GameStateMode.WelcomeBack;
        }
    }

    public static GameStateMode GetGameStateMode()
    {
        return gameStateMode;
    }


    //If we get a score updated event we now know to wipe off our score - server turn
    public static void ScoreUpdated(uint topicID)
    {
        Instance.BroadcastMessage("ScoreUpdateFromServer", topicID, SendMessageOptions.DontRequireReceiver);
    }

    private static float lastTimeScoreRetrieved = 0f;
    private static float lastTimeScoreRetrieved_Error = 0f;
    private static float timeToNextRetrieveOfServerScore = 5f;
    private static float timeToNextRetrieveOfServerScoreError = 10f;

    public static void GetScoreDataNow()
    {
        if ((LoggedIn == true) || (DontAccessInternet() == true))
        {
            Leaderboards.GetLeaderboardFromServer(0, 100);
            Leaderboards.GetLeaderboardFromServer(1, 100);
            Leaderboards.GetLeaderboardFromServer(2, 100);

            QuizQuestionsData.GetLeaderboardsForTopics();
        }
    }

    public static void GetLeaderboardDataNow(uint table = 0)
    {
        if ((LoggedIn == true) || (DontAccessInternet() == true))
        {
            Leaderboards.GetLeaderboardFromServer(table, 100);
        }
    }

    public static void GetScoreData()
    {
        float now = Time.realtimeSinceStartup;

        float nextRetrieveTime = lastTimeScoreRetrieved;
        if (GeneralData.GetServerData_Error == true)
        {
            nextRetrieveTime = lastTimeScoreRetrieved_Error;
        }

        if (now > nextRetrieveTime)
        {
            lastTimeScoreRetrieved = now + timeToNextRetrieveOfServerScore;
            lastTimeScoreRetrieved_Error = now + timeToNextRetrieveOfServerScoreError;

            GetScoreDataNow();
        }
    }
    #endregion

    #region Functions to send highscore to server

    public static void PassFailData_SendResult()
    {
        if (DontAccessInternet())
        {
            GeneralData.passFailDataSentOK = true;
            return;
        }

        passFailDataSentOK = false;
        PassFail_SentError((int)HttpStatusCode.OK, string.Empty);
        UpdateHandler_SentError((int)HttpStatusCode.OK, string.Empty);

        string strurl = PassFail_URL;

        try
        {
            BestHTTP.HTTPRequest request = new HTTPRequest(new Uri(strurl), BestHTTP.HTTPMethods.Post, ProcessPassFailResponse);

            if (request != null)
            {
                if (serverRegistrationData != null && Public_id != null)
                {
                    request.AddField("public_id", Public_id);
                }

                request.AddField("score", ScoreEntry_CalculateRealTotalScore(0).ToString());
                request.AddField("app_duration", ((int)PlayTime_GetTime()).ToString());

                bool bPassed = ComplianceGame.HasPlayerPassedAllTopics();
                request.AddField("passed", bPassed.ToString());

                passFail.recievedNewFormat = false;
                if (IsNinjaMode())
                {
                    passFail.completed_ninja = true;
                    passFail.passed_ninja = bPassed;
                }
                else
                {
                    passFail.completed_normal = true;
                    passFail.passed_normal = bPassed;
                }

                request.AddField("completed_ninja", passFail.completed_ninja.ToString());
                request.AddField("passed_ninja", passFail.passed_ninja.ToString());

                request.AddField("completed_normal", passFail.completed_normal.ToString());
                request.AddField("passed_normal", passFail.passed_normal.ToString());

                if (ComplianceGame.HasPlayerPassedAllTopics())
                {
                    passFail.fromServer.course_passed = true;
                }

                request.AddField("ninja", IsNinjaMode().ToString());
                request.Send();
            }
        }
        catch (Exception e)
        {
            PassFail_SentError((int)HttpStatusCode.MultipleChoices, e.Message);
        }
    }

    public static void PassFail_SentError(int StatusCode, string errorMessage)
    {
        passFailData_lastError_StatusCode = StatusCode;
        passFailData_lastErrorMessage = errorMessage;

        if(IsStatusAnError(passFailData_lastError_StatusCode))
        {
            Debug.LogError("Status code "+ StatusCode + " Msg:" + errorMessage);
        }
    }

    static void ProcessPassFailResponse(HTTPRequest request, HTTPResponse response)
    {
        try
        {
            if (request != null)
            {
                if (request.Exception != null)
                {
                    SendToServer_ErrorMessage = request.Exception.Message;
                }
                else
                {
                    SendToServer_ErrorMessage = string.Empty;
                }
            }
            else
            {
                SendToServer_ErrorMessage = string.Empty;
            }

            if (response != null)
            {
                SendToServer_ErrorCode = response.StatusCode;
                PassFail_SentError(response.StatusCode, response.Message);
            }
            else
            {
                SendToServer_ErrorCode = (int)HttpStatusCode.OK;
                PassFail_SentError(SendToServer_ErrorCode, "Unknown error");
            }

            switch (request.State)
                {
                    case HTTPRequestStates.Finished:
                    if (response != null && (
                        (response.StatusCode == (int)HttpStatusCode.OK) ||
                        (response.StatusCode == (int)HttpStatusCode.NotModified)
                     )) //200 ok, 304 not modified
                    {
                        GeneralData.passFailDataSentOK = true;
                        PassFail_SentError(response.StatusCode, response.Message);
                    }
                    else
                    {
                        GeneralData.passFailDataSentOK = false;
                        Debug.LogError("Request Error!\n" + response.DataAsText +
                            "\n Response Code: " + response.StatusCode +
                            " Message:" + response.Message);
                        PassFail_SentError(response.StatusCode, response.Message);
                    }
                        break;

                    case HTTPRequestStates.Error:
                    case HTTPRequestStates.Aborted:
                    case HTTPRequestStates.ConnectionTimedOut:
                    case HTTPRequestStates.TimedOut:
                    passFailDataSentOK = false;
                    if (response != null)
                    {
                        PassFail_SentError(response.StatusCode, response.Message);
                    }
                    else
                    {
                        PassFail_SentError((int)HttpStatusCode.MultipleChoices, "Unknown error");
                    }
                    break;
                }
        }
        catch (Exception e)
        {
            PassFail_SentError((int)HttpStatusCode.MultipleChoices, e.Message);
            passFailDataSentOK = false;
        }
    }

    public static void PassFail_Reset()
    {
        GeneralData.passFailDataSentOK = false;
    }

    public static bool PassFail_SentOK()
    {
        if (DontAccessInternet())
        {
            return true;
        }
        return GeneralData.passFailDataSentOK;
    }

    public static bool PassFail_IsError()
    {
        return IsStatusAnError(passFailData_lastError_StatusCode);
    }

    public static bool IsStatusAnError(int statusCode)
    {
        if (DontAccessInternet())
        {
            return false;
        }
        //If 200-299 or 304 then it is ok
        if (((statusCode >= 200) && (statusCode <= 299)) ||
            (statusCode == 304))
        {
            return false;
        }

        return true;
    }

    //Returns true if recieved new data
    public static bool PassFail_DecodeQueryPayload(string jsonString)
    {
        try
        {
            passFail.fromServer = JsonConvert.DeserializeObject<PassFailQuery>(jsonString);
            passFail.recieved = true;
            passFail.recievedNewFormat = false;

            if (passFail.fromServer.completed_ninja != null)
            {
                bool.TryParse(passFail.fromServer.completed_ninja, out passFail.completed_ninja);
                bool.TryParse(passFail.fromServer.passed_ninja, out passFail.passed_ninja);

                bool.TryParse(passFail.fromServer.completed_normal, out passFail.completed_normal);
                bool.TryParse(passFail.fromServer.passed_normal, out passFail.passed_normal);

                passFail.recievedNewFormat = true;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("PassFail_DecodeQueryPayload " + e.Message);
            passFail.recieved = false;
        }

        return true;
    }

    public static void RequestServerProgressData(OnRequestFinishedDelegate callback, string publicID = "")
    {
        RENSANOR.Url url = PlayerSessionURL;

        if (publicID == string.Empty)
        {
            url += "/" + Public_id;
        }
        else
        {
            url += "/" + publicID;
        }

        if (serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
            return;
        }

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);

        if (request != null)
        {
            request.DisableCache = true;
            request.Send();
        }
    }

    public static void ResetPlayerSession()
    {
        savedData = new GeneralData_SavedData("ResetPlayerSession");
    }

    public static void ProcessPlayerSession(string dataAsText)
    {
        Debug.Log("ProcessPlayerSession" + dataAsText);
        ProcessPlayerSessionSave(dataAsText);
    }

    public static void ProcessPlayerSessionSave(string dataAsText)
    {
        GeneralData_SavedData savedDataFromServer = new GeneralData_SavedData("ProcessPlayerSession");

        JsonUtility.FromJsonOverwrite(dataAsText, savedDataFromServer);

        if (savedDataFromServer != null)
        {
            if (savedData.shuffledQuestionsData == null)
            {
                savedData = savedDataFromServer;
                return;
            }

            if (savedDataFromServer.dateTimeSaved == string.Empty)
            {
                Debug.LogError("Server returned old time format data");
                return;
            }

            if (savedData.dateTimeSaved == string.Empty)
            {
                if (IsWebGLBuild)
                {
                    Debug.Log("Using Server saved data for WebGL build");
                }
                else
                {
                    Debug.LogWarning("savedData.dateTimeSaved == empty.  First time on device but played before?");
                }

                savedData = savedDataFromServer;
                return;
            }

            try
            {
                System.DateTime t1 = DateTime.ParseExact(savedDataFromServer.dateTimeSaved, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
                System.DateTime t2 = DateTime.ParseExact(savedData.dateTimeSaved, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);

                int res = System.DateTime.Compare(t1, t2);

                if (res > 0)
                {
                    Debug.Log("Using server saveData as server time is " + savedDataFromServer.dateTimeSaved + " and local is "+ savedData.dateTimeSaved);
                    savedData = savedDataFromServer;
                }
                else
                {
                    Debug.Log("Using local saveData as server time is " + savedDataFromServer.dateTimeSaved + " and local is "+ savedData.dateTimeSaved);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("ProcessPlayerSession Exception :" + e.Message);
            }
        }
    }

    public static void RecalculateEverythingFromScoreValues()
    {
        ScoreSystem.scoreValues.InitialiseScores();
        int totalScore = ScoreEntry_GetTotalScores(0);
        ScoreSystem.ForceScoreAfterLoad(totalScore);
        SetupScoreDataFromTopics();
        ScoreEntry_RecalculateAllValues();
        QuizQuestionsData.CalculateNextTopicIndex();
        ComplianceGame.RecalcualteNextTopicID();

        if (AvatarNameMapping.Instance)
        {
            AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(savedData.avatarSprite);
        }

        UpdateHighScore();
    }

    public static void UpdateHighScore()
    {
        if (NudgeData.IsNudgeMode())
        {
            return;
        }

        LeaderboardScores ls = Leaderboards.GetLeaderboardFromTopicID(0);
        LeaderboardScores.ScoreEntry se = null;
        if(ls != null)
        {
            ls.FindMyScore(Public_id, out se);
        }

        if (se != null)
        {
            int temp = ScoreEntry_CalculateRealTotalScore(0);
            if (se.score != temp)
            {
                temp = se.score;
                Debug.LogError("Score mismatch - calculated " + temp + " high score table " + se.score);

                Leaderboards.AddMyGlobalScore(0, temp, GeneralData.ScoreEntryTotalStars(0), GeneralData.ScoreEntry_GetTotalTimes(0), true);
                ScoreSystem.SetScore(temp);
            }
        }
    }

    public static string PlayerSessionToString()
    {
        SaveAvatarData();
        savedData.dateTimeSaved = System.DateTime.Now.ToString("O");
        string sessionJson = JsonUtility.ToJson(savedData);
        return sessionJson;
    }

    #endregion

    #region Play time

    private static float PlayTime_playtime
    {
        get
        {
            return savedData.PlayTime_lastPlaytime;
        }
        set
        {
            savedData.PlayTime_lastPlaytime = value;
        }
    }

    public static float PlayTime_GetTime()
    {
        return PlayTime_playtime;
    }

    private static float PlayTime_playtime_focused
    {
        get
        {
            return savedData.PlayTime_lastPlaytime_focused;
        }
        set
        {
            savedData.PlayTime_lastPlaytime_focused = value;
        }
    }

    public static float PlayTime_GetTime_focused()
    {
        return PlayTime_playtime_focused;
    }

    #endregion

    #region Server questions

    public static void CheckForVersionOfServerQuestions(NewerVersionCallback callback = null)
    {
        newerVersionCallback = callback;

        if (DontAccessInternet())
        {
            if (newerVersionCallback != null)
            {
                newerVersionCallback();
            }
            return;
        }

        if (PingAPI.CannotReachE3Servers())
        {
            Debug.LogWarning("CheckForVersionOfServerQuestions - no internet");
            if (newerVersionCallback != null)
            {
                newerVersionCallback();
            }
            return;
        }

        string url = QuestionsURL + "/version/" + Public_id;
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnGotQuestionsVersion);
        request.Send();
    }

    static void OnGotQuestionsVersion(HTTPRequest originalRequest, HTTPResponse response)
    {
        switch (originalRequest.State)
        {
            case HTTPRequestStates.Finished:
                if (response == null)
                {
                    Debug.LogError("response == null");
                }
                else if (response.StatusCode == (int)HttpStatusCode.OK || response.StatusCode == (int)HttpStatusCode.NotModified)
                {
                    if (response.DataAsText != null)
                    {
                        Debug.Log(response.DataAsText);
                        try
                        {
                            serverQuestionDataVersion = new ServerVersionInfo();
                            JsonUtility.FromJsonOverwrite(response.DataAsText, serverQuestionDataVersion);
                            Instance.CheckLatestVersion();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("OnGotQuestionsVersion error " + e.Message);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("OnGotQuestionsVersion state Code " + response.StatusCode);
                }
                break;

            default:
                if (originalRequest != null)
                {
                    if (originalRequest.Exception != null)
                    {
                        Debug.LogError("originalRequest.State=" + originalRequest.State + "Msg :" + originalRequest.Exception.Message);
                    }
                    else
                    {
                        Debug.LogError("originalRequest.State=" + originalRequest.State + " Msg: is null");
                    }
                }
                else
                {
                    Debug.LogError("originalRequest==null");
                }
                break;
        }

        if (newerVersionCallback != null)
        {
            newerVersionCallback();
        }
    }

    public static bool IsServerQuestionDataNewer()
    {
        if (GameDataJSON_Data.data == null)
        {
            return false;
        }

        if (serverQuestionDataVersion == null)
        {
            return false;
        }

        if (DontAccessInternet())
        {
            return false;
        }

        if (PingAPI.CannotReachE3Servers())
        {
            return false;
        }

        if (GameDataJSON_Data.data.version < serverQuestionDataVersion.version)
        {
            return true;
        }

        return false;
    }

    public static void FromJsonOverwrite_NJ(string serverData, object data)
    {
        JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DefaultValueHandling = DefaultValueHandling.Populate
        };
        JsonConvert.PopulateObject(serverData, data, settings);
    }

    public static void FromJsonOverwrite(string serverData, object data)
    {
        FromJsonOverwrite_NJ(serverData, data);
    }

    public static bool DecodeServerJsonToQuestions(string serverData)
    {
        GameDataJSON_Data.DataFromJson(serverData);

        if (Instance.CheckLatestVersion())
        {
            return false;
        }

        CreateTopics(1);
        return true;
    }

    public static void CreateTopics(int miningameShuffleIndex = 1)
    {
        savedData.shuffledQuestionsData = new ShuffledQuestions(GameDataJSON_Data.data);
    }

    public static bool GetServerQuestionsData(OnRequestFinishedDelegate callback, string publicID = "")
    {
        if (serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
            return false;
        }

        RENSANOR.Url url = QuestionsURL + "/";
        if (publicID != string.Empty)
        {
            url += publicID;
        }
        else
        {
            url += Public_id;
        }

        url.AddField("version", GameDataJSON_Data.data.version.ToString());
        url.AddField("public_id", Public_id);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);

        if (request != null)
        {
            request.DisableCache = true;
            request.Send();
        }

        return true;
    }

    public static bool GetServerNudgesVersionsData(OnRequestFinishedDelegate callback)
    {
        RENSANOR.Url url = NudgeVersions_URL + "/" + Public_id;

        if (serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerNudgesVersionsData skipped");
            return false;
        }

        Debug.Log(url);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);

        if (request != null)
        {
            request.DisableCache = true;
            request.Send();
        }

        return true;
    }

    public static void SendServerQuestionsData(OnRequestFinishedDelegate callback)
    {
        string url = QuestionsURL + "/" + GameDataJSON_Data.data.id + "/" + Public_id;
        Debug.Log(url);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, callback);

        if (request != null)
        {
            string quiz = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);
            request.AddField("question[id]", GameDataJSON_Data.data.id.ToString());
            request.AddField("question[quiz]", quiz);
            request.AddField("question[active]", "false");
            request.AddField("question[description]", System.DateTime.Now.ToString());
            request.Send();
        }
    }

    public static void DumpQuestionsData()
    {
        string quiz = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);
        Debug.Log(quiz);
    }

    public static bool DecodeSendServerJsonResponse(string serverData)
    {
        SendServerDataResponse response = new SendServerDataResponse();
        FromJsonOverwrite(serverData, response);
        GameDataJSON_Data.data.version = response.version;
        return true;
    }

    public static string GetServerDataVersionString()
    {
        return "V: " + serverQuestionDataVersion.version.ToString() + " (" + serverQuestionDataVersion.date + ")";
    }

    #endregion

    #region Leaderboard sending

    public static void SendToServer_Leaderboard(uint topicID, SendData sd)
    {
        if (SalesVersion || SalesVersion_Login || devVersion_NoInternet)
        {
            UpdateHandler_GotResult(topicID);
            return;
        }

        if (PingAPI.CannotReachE3Servers())
        {
            sentScores[topicID].bRetried = true;
            return;
        }

        string url;
        if (NudgeData.IsNudgeMode())
        {
            url = NudgeScore_URL;
            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, ProcessServerData);

            if (request != null && serverRegistrationData != null && Public_id != null)
            {
                request.Tag = topicID;
                request.SetHeader("Content-Type", "application/json; charset=UTF-8");
                request.AddField("public_id", Public_id);
                request.AddField("score", sd.nScore.ToString());
                request.AddField("stars", sd.starCount.ToString());
                request.AddField("table", topicID.ToString());
                request.Send();
            }
        }
        else
        {
            url = topicID != 0 ? TopicScore_URL : HighScore_URL;
            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, ProcessServerData);

            if (request != null && serverRegistrationData != null && Public_id != null)
            {
                request.Tag = topicID;
                request.SetHeader("Content-Type", "application/json; charset=UTF-8");
                request.AddField("public_id", Public_id);

                if (topicID != 0)
                {
                    request.AddField("topic_id", topicID.ToString());
                }

                request.AddField("score", sd.nScore.ToString());
                request.AddField("app_duration", sd.nTime.ToString());
                request.AddField("passed", sd.bPassed.ToString());
                request.AddField("ninja", sd.bNinja.ToString());

                if (topicID != 0)
                {
                    request.AddField("star_count", sd.starCount.ToString());
                    request.AddField("topic_stats", sd.extraJSONData);
                }

                request.Send();
            }
        }
    }

    private static void ErrorMessage(string error)
    {
        Debug.LogError(error);
    }

    static void ProcessServerData(HTTPRequest request, HTTPResponse response)
    {
        SendToServer_ErrorMessage = request.Exception != null ? request.Exception.Message : string.Empty;

        if (response != null)
        {
            SendToServer_ErrorCode = response.StatusCode;
        }
        else
        {
            SendToServer_ErrorCode = -1;
        }

        if (request.Tag != null)
        {
            sentScores[(uint)request.Tag].bRetried = true;
        }

        if (response != null)
        {
            UpdateHandler_SentError(response.StatusCode, response.Message);
        }

        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                Debug.Log("Request Finished Successfully!\n" + response.DataAsText + "\n Response Code: " + response.StatusCode);
                SendToServer_Error = true;

                if (response.IsSuccess)
                {
                    SendToServer_Error = false;
                    if (request.Tag != null)
                    {
                        UpdateHandler_SentOK((uint)request.Tag);
                    }
                }
                else
                {
                    SendToServer_Error = true;
                    if (response.StatusCode == 401 || response.StatusCode == 403 || response.StatusCode == 450)
                    {
                        ErrorMessage(translate.instance.ConvertString("You appear not to be logged in. You will be asked to log in again.") + " " + translate.instance.ConvertString("(Code : ") + response.StatusCode + ")");
                    }
                    else
                    {
                        ErrorMessage(translate.instance.ConvertString("An error occured.") + " " + response.Message + " " + translate.instance.ConvertString("Code : ") + " " + response.StatusCode + ")");
                    }
                }

                UpdateHandler_SentError(response.StatusCode, response.Message);
                break;

            case HTTPRequestStates.Error:
            case HTTPRequestStates.Aborted:
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                SendToServer_Error = true;
                string errorDetails = string.Empty;

                if (request != null && request.Exception != null)
                {
                    if (request.Exception.Message != null)
                    {
                        errorDetails = errorDetails + "Error Message:<" + request.Exception.Message + ">";
                    }

                    if (request.Exception.StackTrace != null)
                    {
                        errorDetails = errorDetails + "Stack Track:<" + request.Exception.StackTrace + ">";
                    }
                }

                Debug.LogError("ProcessServerData Request Finished with Error! " + errorDetails + " State:" + request.State.ToString() + " URI:" + request.Uri);
                UpdateHandler_SentError(SendToServer_ErrorCode, SendToServer_ErrorMessage);
                break;
        }
    }

    #endregion

    #region Login

    private class FirstTimeLoginData_CantStart
    {
        public string error = "Error 0xBADC0DE1 occured";
        public double course_starts_in = -1d;
    }

    private static FirstTimeLoginData_CantStart cantStartCourseData;
    private static DateTime courseStartDate;

    public static void SendLoginRequest(OnRequestFinishedDelegate callback, bool forceHubSendEmailRequest = false, bool supressEmailRequest = false)
    {
        SendLoginRequest(callback, CourseMnemonic, forceHubSendEmailRequest, supressEmailRequest);
    }

    public static void SendLoginRequest(OnRequestFinishedDelegate callback, string mnemonic, bool forceSendEmailRequest = false, bool supressEmailRequest = false)
    {
        Debug.Log("SendLoginRequest");

        loginRequest = new HTTPRequest(new Uri(FirstTimeLogon_url), HTTPMethods.Post, callback);

        if (supressEmailRequest)
        {
            if (!forceSendEmailRequest)
            {
                loginRequest.AddField("suppress_pin_confirm", "true");
            }
        }
        else if (forceSendEmailRequest)
        {
            loginRequest.AddField("send_pin_confirm", "true");
        }

        loginRequest.AddField("email", UserEmailAddress);
        loginRequest.AddField("name", UserName);

        if (mnemonic != null)
        {
            loginRequest.AddField("course_mnemonic", mnemonic);
        }

        loginRequest.AddField("model", SystemInfo.deviceModel);
        loginRequest.AddField("type", SystemInfo.deviceType.ToString());
        loginRequest.AddField("operating_system", SystemInfo.operatingSystem);
        loginRequest.AddField("uid", UniqueID);
        loginRequest.AddField("processor_count", SystemInfo.processorCount.ToString());
        loginRequest.AddField("processor_frequency", SystemInfo.processorFrequency.ToString());
        loginRequest.AddField("processor_name", SystemInfo.processorType);
        loginRequest.AddField("systemMemorySize", SystemInfo.systemMemorySize.ToString());
        loginRequest.AddField("app_version", Application.version);

        string deviceDebugData = "{\"graphicsDeviceName\":\"" + SystemInfo.graphicsDeviceName +
            "\",\"graphicsDeviceID\":\"" + SystemInfo.graphicsDeviceID +
            "\",\"graphicsDeviceVendor\":\"" + SystemInfo.graphicsDeviceVendor +
            "\",\"graphicsDeviceVersion\":\"" + SystemInfo.graphicsDeviceVersion +
            "\",\"graphicsMemorySize\":\"" + SystemInfo.graphicsMemorySize +
            "\",\"graphicsShaderLevel\":\"" + SystemInfo.graphicsShaderLevel +
            "\",\"graphicsDeviceType\":\"" + SystemInfo.graphicsDeviceType + "\"}";
        loginRequest.AddField("device_debug_data", deviceDebugData);

        loginRequest.DisableCache = true;
        loginRequest.Send();
    }

    public static bool DecodeLoginRequest(string responseString)
    {
        FirstTimeLoginData loginData = new FirstTimeLoginData();
        try
        {
            loginData = JsonConvert.DeserializeObject<FirstTimeLoginData>(responseString);
            serverRegistrationData.licenseExpiryDate = ConvertStringToDateTime(loginData.licence_expiry);
            serverRegistrationData.completionDate = ConvertStringToDateTime(loginData.player_registration.target_completed_at);
            serverRegistrationData.licence_code = loginData.player_registration.licence_code;
            serverRegistrationData.rapid_response_code = string.Empty;
            Public_id = loginData.player_registration.public_id;
            WriteServerResponseData();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("DecodeLoginRequest " + e.Message);
            return false;
        }
    }

    public static TimeSpan TimeSpanToCourseStart()
    {
        TimeSpan timeToStart = courseStartDate - DateTime.Now;
        return timeToStart;
    }

    public static double TimeUntilCanStartCourse()
    {
        if (cantStartCourseData != null)
        {
            return cantStartCourseData.course_starts_in;
        }

        return -1d;
    }

    public static bool DecodeLoginRequest_CantStart(string responseString)
    {
        FirstTimeLoginData_CantStart cantStartData = new FirstTimeLoginData_CantStart();
        try
        {
            cantStartData = JsonConvert.DeserializeObject<FirstTimeLoginData_CantStart>(responseString);
            cantStartCourseData = cantStartData;
            courseStartDate = DateTime.Now + TimeSpan.FromMinutes(cantStartCourseData.course_starts_in);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("DecodeLoginRequest_CantStart " + e.Message);
            cantStartCourseData = new FirstTimeLoginData_CantStart();
            return false;
        }
    }

    public static void SendPinCode(OnRequestFinishedDelegate callback)
    {
        string url = FirstTimeLogon_url + "/" + Public_id;
        Debug.Log(url);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, callback);
        Debug.Log("Sending Pin");
        request.AddField("confirmation_code_response", UserEnteredPin);
        request.AddField("public_id", Public_id);
        request.DisableCache = true;
        request.Send();
    }

    public static bool DecodePinCodeResponse(string responseText)
    {
        FirstTimeLoginData loginData = new FirstTimeLoginData();
        loginData = JsonUtility.FromJson<FirstTimeLoginData>(responseText);

        LoggedIn = true;
        serverRegistrationData.licence_code = loginData.player_registration.licence_code;
        Public_id = loginData.player_registration.public_id;
        serverRegistrationData.rapid_response_code = loginData.player_registration.rapid_response_code;
        UserName = loginData.player_name;

        Debug.Log("public_id=" + Public_id);
        Debug.Log("UserEmailAddress=" + UserEmailAddress);

        serverRegistrationData.completionDate = ConvertStringToDateTime(loginData.player_registration.target_completed_at);
        WriteServerResponseData();
        return true;
    }

    #endregion

    #region Update handler

    public static void UpdateLeaderboardsAndScore(uint table = 0)
    {
        try
        {
            WriteAndSavePlayerPrefs("UpdateLeaderboardsAndScore");

            uint topicID = table;
            ScoreEntry_UpdateToLastIfBetter(QuizQuestionsData.GetCurrentTopic().topicID, true);
            Leaderboards.GetLeaderboardFromTopicID(topicID);

            int score = 0;
            switch (table)
            {
                case 0:
                case 1:
                    score = ScoreSystem.actualScore;
                    break;
                default:
                    break;
            }

            ScoreEntrySetStatsFCA(topicID, score);
            Leaderboards.AddMyScore(topicID, score, 0, 0f, false);
            ServerDataSender.Add_Leaderboard(topicID, score, 0f);
        }
        catch (Exception e)
        {
            Debug.LogError("UpdateLeaderboardsAndScore - " + e.Message);
        }
    }

    public static void UpdateHandler_WipeRetriedFlag()
    {
        List<SendData> sendList = new List<SendData>(sentScores.Values);
        foreach (SendData sd in sendList)
        {
            sd.bRetried = false;
        }
    }

    public static bool UpdateHandler_HaveAllRetried()
    {
        List<SendData> sendList = new List<SendData>(sentScores.Values);
        foreach (SendData sd in sendList)
        {
            if (!sd.bSent && !sd.bRetried)
            {
                return false;
            }
        }

        return true;
    }

    public static void UpdateHandler_GotResult(uint uTopicID)
    {
        sentScores[uTopicID].bSent = true;
    }

    private static void UpdateHandle_SendActualData(SendData data)
    {
        sentScores[data.uTopicID] = data;
        sentScores[data.uTopicID].bSent = false;
        sentScores[data.uTopicID].bRetried = false;

        SendToServer_Leaderboard(data.uTopicID, sentScores[data.uTopicID]);
    }

    public static void UpdateHandler_SentOK(uint uTopicID)
    {
        sentScores[uTopicID].bSent = true;
        sentScores[uTopicID].bRetried = true;
    }

    public static void UpdateHandler_SentError(int errorCode, string errorMessage)
    {
        lastErrorCode = errorCode;
        lastErrorMessage = errorMessage;
    }

    public static void UpdateHandler_Save()
    {
        playerPrefsLoadSave.Save<Dictionary<uint, SendData>>("sentScores", sentScores, false);
    }

    public static void Delete_UpdateHandler_Save()
    {
        playerPrefsLoadSave.DeleteKey("sentScores");
    }

    public static void UpdateHandler_Load()
    {
        sentScores = playerPrefsLoadSave.Load<Dictionary<uint, SendData>>("sentScores", false, false);
        if (sentScores == null)
        {
            sentScores = new Dictionary<uint, SendData>();
        }
    }

    public static bool UpdateHandler_IsThereUnsentData()
    {
        if (DontAccessInternet())
        {
            return false;
        }

        foreach (KeyValuePair<uint, SendData> entry in sentScores)
        {
            if (!entry.Value.IsSentOk())
            {
                return true;
            }
        }

        return false;
    }

    public static void UpdateHandler_SendUnsentData()
    {
        UpdateHandler_SentError((int)HttpStatusCode.OK, string.Empty);

        List<SendData> unsent = new List<SendData>();
        foreach (KeyValuePair<uint, SendData> entry in sentScores)
        {
            if (!entry.Value.IsSentOk())
            {
                unsent.Add(entry.Value);
            }
        }

        foreach (SendData sd in unsent)
        {
            UpdateHandle_SendActualData(sd);
        }
    }

    public static bool UpdateHandler_IsError()
    {
        return IsStatusAnError(lastErrorCode);
    }

    #endregion

    #region WebGL font fixes

    public static void WebGL_FixFont(ref Text uiTextItem, ref bool firstTime)
    {
        if (firstTime)
        {
            firstTime = false;
            uiTextItem.font.characterInfo = null;
        }

        uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);
    }

    public static void WebGL_FixFont_InOnEnable(ref Text uiTextItem)
    {
        uiTextItem.font.characterInfo = null;
        uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);
    }

    public static void WebGL_FixFont2(ref Text uiTextItem)
    {
        uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);
    }

    #endregion
}
