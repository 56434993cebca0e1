/*
 * Drives the course hub screen. It builds one card per registered course from
 * GeneralData.HubCourseData, filters and orders those cards, and hands control to a course when
 * its launch button is clicked. OnEnable and the filter toggles rebuild the list through
 * InitializeList. Update polls the server every 60 seconds, rebuilds when the static updateList
 * flag has been raised by the poll callback, reorders cards by progress when sortList is set, and
 * restores buttons whose external process has exited. sortedList is the shared state read by card
 * ordering, launching and the rolling info banner. Work arriving on other threads is queued to
 * UnityMainThreadDispatcher so that it reaches Unity objects and the button dictionary from the
 * main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Converters;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Derives from IntroPanel, whose Awake, OnEnable and OnDisable are called through base, and which
/// supplies the ocmList read by RollingInfoInit.
/// </summary>
public class HUB_Main : IntroPanel
{
    /// <summary>
    /// Set in Awake so static callbacks such as ShowUpdatingInformation can reach the live hub; it
    /// stays null until the first Awake runs.
    /// </summary>
    public static HUB_Main Instance = null;

    /// <summary>
    /// Starts at Progress, which shows every course; only the OnClick filter handlers change it,
    /// and each of them then rebuilds the list.
    /// </summary>
    private CourseFilter displayCoursefilter = CourseFilter.Progress;
    /// <summary>
    /// Mnemonics already added during the current InitializeList pass, used to skip duplicate
    /// registrations; ClearOldElement replaces it on every rebuild.
    /// </summary>
    private HashSet<string> mnemonicList = new HashSet<string>();
    public RollingInfo rollingInfo;
    public static ButtonAndTextColor clearButton;
    public StatusData[] statusData;

    public const string ContinueText = "Continue";
    public const string StartText = "Start";
    public const string UnavailableText = "Unavailable";
    public const string RunningText = "RUNNING";
    public const string DownloadText = "Download";
    public const string CheckingText = "Checking";
    public const string PassedText = "PASSED";
    public const string DoneText = "Done";
    public const string ViewText = "View";
    public const string PlayerMoreText = "Play More";


    /// <summary>
    /// Captured in Start and compared against the current thread by both MultithreadDebug
    /// overloads.
    /// </summary>
    private System.Threading.Thread mainThread;
    public TextMeshProUGUI userName;
    public GameObject avatarImageObject;
    public GameObject avatarPanel;
    public GridLayoutGroup gridLayout;
    /// <summary>
    /// Template card, kept inactive so each clone starts inactive and is only activated after it
    /// has been configured and parented.
    /// </summary>
    public GameObject itemPrefab;
    public ScrollRect scrollRect;
    public GameObject needUpdatePanel;
    public GameObject downloadCoursePanel;

    public UpdateQuestions updateQuestions;
    /// <summary>
    /// One-shot request read by SortList from Update; SortList clears it when consumed, so it must
    /// be set again for every reorder.
    /// </summary>
    public bool sortList;
    bool gridLayoutRectDon = false;
    /// <summary>
    /// Every card instance created by InitializeNewItem, so that ClearOldElement can destroy them
    /// all on rebuild.
    /// </summary>
    List<GameObject> gridObjectList = new List<GameObject>();
    public GameObject coreNextObject;
    public contactingServer contactingServerPanel;
    public GameObject blocker;
    /// <summary>
    /// Course entries that passed the current filter, in display order; SortList, LaunchApp and the
    /// rolling info banner all read it.
    /// </summary>
    List<HUB_InfoPair> sortedList = new List<HUB_InfoPair>();

    readonly float gridLayoutBorder = 60;

    /// <summary>
    /// Keyed by process file name followed directly by arguments, matching the key built in
    /// ExitProcessEventHandler; VerifyDisabledButtonList re-enables and drops entries flagged
    /// remove.
    /// </summary>
    public Dictionary<string, ButtonChangeInfo> disabledButtonList = new Dictionary<string, ButtonChangeInfo>();
    List<Process> activeApps = new List<Process>();
    /// <summary>
    /// Seconds between course list polls.
    /// </summary>
    const float TimeToNextUpdatePoll = 60f;
    /// <summary>
    /// Static so the static OnPollCourseList callback can request a rebuild, which Update then
    /// performs on the main thread.
    /// </summary>
    static bool updateList = false;
    /// <summary>
    /// A negative value means not yet scheduled; Update then schedules the first poll 60 seconds
    /// out.
    /// </summary>
    float nextPolltime = -1f;
    /// <summary>
    /// A negative value means the 5-second background window has not started yet; it is reset when
    /// focus is lost.
    /// </summary>
    float nextSleeptime = -1f;
    int rollingInfoIndex = -1;
    /// <summary>
    /// Drops by one on each unfocused frame with no active HTTP connection, and is put back to 5
    /// while any connection is active.
    /// </summary>
    int sleepcount;
    bool focus = false;
    /// <summary>
    /// Number of rolling info slots; rollingInfoIndex wraps from 5 back to 0.
    /// </summary>
    const int totalInfo = 6;

    /// <summary>
    /// All, Progress and Alphabetical show every course, while Primer, Core, Nudges and Pulse keep
    /// only courses of the matching APPTYPE.
    /// </summary>
    public enum CourseFilter
    {
        All = 0,
        Primer = 1,
        Core = 2,
        Nudges = 3,
        Pulse = 4,
        Progress = 5,
        Alphabetical = 6
    }


    void Awake()
    {
        base.Awake();
        Instance = this;
    }

    // Initialization
    // Use this for initialization
    void Start()
    {
        // Start runs on the Unity main thread, so this becomes the reference thread
        // MultithreadDebug compares against.
        mainThread = Thread.CurrentThread;
        UnityMainThreadDispatcher.Instance.CreateInstance();
        if (needUpdatePanel)
            needUpdatePanel.SetActive(false);
        if (downloadCoursePanel)
            downloadCoursePanel.SetActive(false);

        if (itemPrefab)
            itemPrefab.SetActive(false);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the child count does not shrink while this
    /// loop walks it.
    /// </summary>
    void ClearOldElement()
    {
        for (int i = 0; i < gridLayout.transform.childCount; i++)
        {
            Destroy(gridLayout.transform.GetChild(i).gameObject);
        }

        mnemonicList = new HashSet<string>();
        sortedList = new List<HUB_InfoPair>();
        if (gridObjectList != null)
        {
            for (int i = 0; i < gridObjectList.Count; i++)
            {
                Destroy(gridObjectList[i]);
                gridObjectList[i] = null;
            }

            gridObjectList.Clear();
        }
    }

    public static bool CheckFileAndCreateDirectoryIfNotPresent(BuildInfo buildInfo)
    {
        return false;
    }

    /// <summary>
    /// Returns the new card object, or null when there is no prefab or instantiation fails. On
    /// success the pair's card field is set, which SortList, LaunchApp and the rolling info rely
    /// on.
    /// </summary>
    GameObject InitializeNewItem(HUB_InfoPair infoPair)
    {
        HUB_PanelDataItem panelDataItem = infoPair.panelDataItem;
        if (itemPrefab != null)
        {
            GameObject newObject = Instantiate(itemPrefab);

            if (newObject)
            {
                // Inactive children are included because the clone of the inactive template is
                // itself still inactive here.
                HUB_CoreItemCard itemCard = newObject.GetComponentInChildren<HUB_CoreItemCard>(true);
                gridObjectList.Add(newObject);

                if (itemCard)
                {
                    itemCard.Initialise();
                    infoPair.card = itemCard;
                    itemCard.SetCourseType(panelDataItem.type);
                    itemCard.SetCourseText(panelDataItem.courseText, panelDataItem.courseExplanation);
                    BuildInfo buildInfo = BuildInfoHelper.FindFromType(panelDataItem.type, panelDataItem.productCodeCode); 
                    itemCard.SetBuildInfo(buildInfo, panelDataItem, infoPair.playerCourseData.public_id);

                    if (CheckFileAndCreateDirectoryIfNotPresent(buildInfo))
                    {
                        itemCard.Disablebutton(true);
                        itemCard.SetButtonText(CheckingText, clearButton, false);
                        itemCard.CheckServer(HUB_Main.UnavailableText, HUB_Main.DownloadText);
                    }

                    itemCard.panelDataItem = infoPair.panelDataItem;
                }

                newObject.name = panelDataItem.mnemonic;

                // Passing false keeps the prefab's local layout instead of its world position, so
                // the grid layout can place it; scale is reset after reparenting.
                newObject.transform.SetParent(gridLayout.transform, false);
                newObject.transform.localScale = Vector3.one;

                newObject.SetActive(true);

                return newObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds from scratch on each call. Old cards are destroyed, registrations are mapped to
    /// panel data by mnemonic, then filtered, de-duplicated, sorted by course title and
    /// instantiated in that order. It returns early, leaving an empty grid, when there is no course
    /// list or no registrations.
    /// </summary>
    void InitializeList()
    {
        ClearOldElement();

        HUB_CourseList courseList = GeneralData.HubCourseData;

        if (courseList == null)
        {
            return;
        }

        if (courseList.player_registrations == null)
        {
            return;
        }

        foreach (HUB_CourseWrapper item in courseList.player_registrations)
        {
            HUB_PanelDataItem panelDataItem = HUB_panelDataLookup.Lookup(item.course.mnemonic);


            if (panelDataItem != null)
            {
                // A continue inside this switch moves on to the next registration, so filtered-out
                // courses never reach sortedList.
                switch (displayCoursefilter)
                {
                    case CourseFilter.All:
                    case CourseFilter.Progress:
                    case CourseFilter.Alphabetical:
                        break;
                    case CourseFilter.Core:
                        if (panelDataItem.type != APPTYPE.CORE)
                            continue;
                        break;
                    case CourseFilter.Nudges:
                        if (panelDataItem.type != APPTYPE.NUDGE)
                            continue;
                        break;
                    case CourseFilter.Primer:
                        if (panelDataItem.type != APPTYPE.PRIMER)
                            continue;
                        break;
                    case CourseFilter.Pulse:
                        if (panelDataItem.type != APPTYPE.PULSE_SURVEY)
                            continue;
                        break;
                    default: break;
                }

                // Only the first registration for a mnemonic is kept; later ones are logged as
                // errors and skipped.
                if (mnemonicList.Contains(panelDataItem.mnemonic))
                    Debug.LogError("Mnemonic " + item.course.mnemonic + " is already in the list!");
                else
                {
                    mnemonicList.Add(panelDataItem.mnemonic);

                    HUB_InfoPair pair = new HUB_InfoPair();
                    pair.panelDataItem = panelDataItem;
                    pair.playerCourseData = item;
                    sortedList.Add(pair);
                }
            }
            else
                Debug.LogError("Mnemonic " + item.course.mnemonic + " is missing!");
        }

        // string.CompareTo compares using the current culture. This is the final order for
        // Alphabetical and the starting order that SortList reshuffles for Progress.
        sortedList.Sort((x, y) => x.panelDataItem.courseText.CompareTo(y.panelDataItem.courseText));

        foreach (HUB_InfoPair pair in sortedList)
        {
            InitializeNewItem(pair);
        }

        StudentPreferences.GetAvatar();
    }

    /// <summary>
    /// Runs every frame from Update. The reorder only happens when sortList is set and the filter
    /// is Progress, but the card sibling order is reapplied from sortedList on every call.
    /// </summary>
    void SortList()
    {
        if (sortList)
        {
            sortList = false;

            switch (displayCoursefilter)
            {
                case CourseFilter.Progress:
                    // Each pass moves the first out-of-order entry one slot later and then rescans
                    // from the start, stopping when a scan finds nothing. Courses with feedback
                    // data end up first in descending progress, and courses without data end up
                    // last. Example with progress 10, none, 50: a swap at index 1 gives 10, 50,
                    // none; a swap at index 0 gives 50, 10, none; the next scan finds nothing to
                    // swap.
                    int swapIndex = 0;

                    while (swapIndex != -1)
                    {
                        swapIndex = -1;

                        //try sorting
                        for (int itemIndex = 0; itemIndex < sortedList.Count - 1; itemIndex++)
                        {
                            HUB_InfoPair pair = sortedList[itemIndex];
                            HUB_InfoPair pairNext = sortedList[itemIndex + 1];

                            // Pairs where either card is missing are never compared, so those
                            // entries are not moved by this pass.
                            if (pair.card && pairNext.card)
                            {
                                HUB_Feedback.Feedback.Data itemData = pair.card.feedback.GetData();
                                HUB_Feedback.Feedback.Data itemDataNext = pairNext.card.feedback.GetData();
                                if (itemData == null && itemDataNext != null)
                                {
                                    swapIndex = itemIndex;
                                }
                                else if (itemData != null && itemDataNext != null)
                                {
                                    if (itemData.progress < itemDataNext.progress) 
                                        swapIndex = itemIndex;
                                }

                                if (swapIndex != -1)
                                    break;
                            }
                        }

                        if (swapIndex != -1)
                        {
                            var pair = sortedList[swapIndex];
                            sortedList.RemoveAt(swapIndex);
                            sortedList.Insert(swapIndex + 1, pair);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        // Making each card the last sibling in list order leaves the layout children in exactly
        // sortedList's order.
        for (int i = 0; i < sortedList.Count; i++)
        {
            sortedList[i].card.gameObject.transform.SetAsLastSibling();
        }
    }

    private void OnDisable()
    {
        base.OnDisable();
    }

    void UpdateGridLayout()
    {
    }

    /// <summary>
    /// Each time the hub becomes active it switches GeneralData back to the hub's own course data
    /// and rebuilds the card list, so returning from a course shows fresh cards.
    /// </summary>
    void OnEnable()
    {
        base.OnEnable();

        if (blocker)
            blocker.SetActive(false);
        if (panelUpdatingInformation != null)
            panelUpdatingInformation.SetActive(false);
        GeneralData.Instance.SetCourseData("com.solrolor.app.hub");
        UpdateGridLayout();

        if (userName)
            userName.text = GeneralData.UserName;
        // Background running is switched off only when the frame rate target is above 30; Update
        // and OnApplicationFocus turn it back on under the same condition.
        if (Application.targetFrameRate > 30)
            Application.runInBackground = false;
        // Physics is not stepped automatically while the hub is in use.
        Physics.autoSimulation = false;

        itemPrefab.SetActive(false);

        InitializeList();

        if (avatarImageObject != null)
        {
            avatarImageObject.SetActive(true);
            Sprite sprite = GeneralData.AvatarSprite_global;
            Image image = avatarImageObject.GetComponent<Image>();
            if (image)
            {
                image.sprite = sprite;
                image.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Opens the avatar panel and hides the hub; it does nothing when there is no avatar panel or
    /// the panel is already open.
    /// </summary>
    public void OnClickAvatar()
    {
        if (!avatarPanel)
            return;

        if (avatarPanel.activeSelf)
            return;

        avatarPanel.SetActive(true);
        gameObject.SetActive(false);

    }

    /// <summary>
    /// Toggle callbacks fire on both switch-on and switch-off. Only the toggle that turns on
    /// rebuilds, so a change within a toggle group rebuilds once.
    /// </summary>
    public void OnClickAll(Toggle thisToggle)
    {
        if (!thisToggle.isOn)
            return;

        displayCoursefilter = CourseFilter.All;
        InitializeList();
    }

    public void OnClickCore(Toggle thisToggle)
    {
        if (!thisToggle.isOn)
            return;

        displayCoursefilter = CourseFilter.Core;
        InitializeList();
    }

    public void OnClickNudges(Toggle thisToggle)
    {
        if (!thisToggle.isOn)
            return;

        displayCoursefilter = CourseFilter.Nudges;
        InitializeList();
    }

    public void OnClickPrimer(Toggle thisToggle)
    {
        if (!thisToggle.isOn)
            return;

        displayCoursefilter = CourseFilter.Primer;
        InitializeList();
    }

    public void OnClickPulse(Toggle thisToggle)
    {
        if (!thisToggle.isOn)
            return;

        displayCoursefilter = CourseFilter.Pulse;
        InitializeList();
    }

    public void OnClickProgess(Toggle thisToggle)
    {
        if (thisToggle.isOn)
        {
            displayCoursefilter = CourseFilter.Progress;
            InitializeList();
        }
    }

    public void OnClickAlphabetical(Toggle thisToggle)
    {
        if (thisToggle.isOn)
        {
            displayCoursefilter = CourseFilter.Alphabetical;
            InitializeList();
        }
    }

    /// <summary>
    /// The key has to match the one used when the button was added to disabledButtonList: the file
    /// name followed directly by the arguments, with no separator.
    /// </summary>
    public void ExitProcessEventHandler(object sender, EventArgs e)
    {
        Process process = sender as Process;
        string key = process.StartInfo.FileName + process.StartInfo.Arguments;
        UnityEngine.Debug.Log("Trying to find process " + process.StartInfo.FileName + process.StartInfo.Arguments);

        // Exit events can arrive on a thread other than the main one, so the dictionary lookup and
        // flagging are queued to the main thread. The button itself is re-enabled later by
        // VerifyDisabledButtonList.
        UnityMainThreadDispatcher.Instance.Enqueue(() => 
        {
            if (disabledButtonList.TryGetValue(key, out ButtonChangeInfo bci))
            {
                bci.remove = true;
                UnityEngine.Debug.Log("Set button intractable");
            }
        });

        UnityEngine.Debug.Log("Done!");
    }

    /// <summary>
    /// Called every frame from Update. Entries to drop are first gathered into a separate
    /// dictionary, because removing from disabledButtonList while enumerating it would throw.
    /// </summary>
    public void VerifyDisabledButtonList()
    {
        var remove = new Dictionary<string, ButtonChangeInfo>();
        foreach (var kvp in disabledButtonList)
        {
            ButtonChangeInfo bci = kvp.Value;

            // A null entry is dropped with no further action.
            if (bci == null)
            {
                Debug.LogError("bci==null for " + kvp.Key);
                remove.Add(kvp.Key, null);
                continue;
            }

            if (bci.remove == true)
            {
                if (bci.button)
                    bci.button.interactable = true;

                remove.Add(kvp.Key, bci);
            }
        }
        if (remove != null && remove.Count > 0)
        {
            foreach (var kvp in remove)
            {
                disabledButtonList.Remove(kvp.Key);
                var value = kvp.Value;
                if (value != null)
                {
                    // Only flagged entries reach this point with a value, so each restored button
                    // also runs PostRun on its card's feedback.
                    if (value.remove)
                    {
                        value.cardItem.feedback.PostRun();

                    }
                }
            }
        }
    }

    public void ErrorEventHandler(object sender, DataReceivedEventArgs e)
    {
        Debug.Log("Error!" + e.ToString());
    }


    /// <summary>
    /// Builds the path from the folder above the data folder, then the build's folder, then
    /// productName plus .exe, normalised by Path.GetFullPath. Example: data path C:/Hub/Hub_Data,
    /// folder X1 and product name Course give C:\Hub\X1\Course.exe on Windows. folderOverride
    /// replaces the build's folder whenever it is not null.
    /// </summary>
    public static string ConvertBuildInfoIntoExePath(BuildInfo bi, string folderOverride = null)
    {
        string dataPath = Application.dataPath;
        dataPath += "/../";

        string productCodeDir = string.Empty;
        try
        {
            if (folderOverride != null && folderOverride != null)
            {
                productCodeDir = folderOverride;
            }
            else
            {
                productCodeDir = bi.productCodeCode;
            }
        }
        catch (Exception e)
        {
            // If reading the folder throws, the exception is logged and the directory part stays
            // empty.
            Debug.LogException(e);
        }

        string exePath = dataPath + productCodeDir + "/" + bi.productName + ".exe";
        exePath = Path.GetFullPath(exePath);

        return exePath;
    }

    /// <summary>
    /// The logged-in check is suspended before either path. A course that needs a download only
    /// opens the download panel; otherwise the course is launched inside this application.
    /// </summary>
    public void OnClickLaunchButton(HUB_CoreItemCard triggeredItem)
    {
        LoggedInCheck.SuspendLoggedInCheck();

        if (triggeredItem.NeedToDownloadCourse())
        {
            DownloadApp(triggeredItem);
        }
        else
        {
            LaunchApp(triggeredItem);
        }
    }

    void DownloadApp(HUB_CoreItemCard triggeredItem)
    {
        if (downloadCoursePanel)
            downloadCoursePanel.SetActive(true);
    }

    void CheckAnyExists()
    {
        if (activeApps == null)
            return;

        foreach (Process process in activeApps)
        {
            if (process.HasExited)
                Debug.Log("Process exited " + process.Id);
        }
    }

    /// <summary>
    /// Switches GeneralData over to the chosen course. It blocks input, disables every launch
    /// button, sets the course mnemonic and public id with silent login, and makes sure the data
    /// folder exists. It then starts the login request and minigame setup, loads the course
    /// translation, and hides the hub one second later through Done.
    /// </summary>
    void LaunchApp(HUB_CoreItemCard triggeredItem)
    { 
        if (blocker)
            blocker.SetActive(true);

        foreach (var item in sortedList)
        {
            item.card.launchButton.interactable = false;
        }

        GeneralData.Instance.SetCourseData(triggeredItem.feedback.Mnemonic());
        GeneralData.Public_id = triggeredItem.feedback.public_id;
        GeneralData.SilentLogin = true;

        if (Directory.Exists(GeneralData.GetFullPath()) == false)
        {
            Directory.CreateDirectory(GeneralData.GetFullPath());
        }

        if (GeneralData.Instance.updateQuestions)
            GeneralData.Instance.updateQuestions.brandingLoaded = false;

        contactingServerPanel.signInScript.gameObject.SetActive(true);
        contactingServerPanel.SendFirstTimeLoginRequest();

        GeneralData.Instance.MinigameSetupCore();
        translate.instance.LoadCourseTranslation(GeneralData.Instance.courseDataLoader, new GameObject[] { GeneralData.Instance.panelMinigame, GeneralData.Instance.panelMinigameIntro });
        StartCoroutine(Done());
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time. Deactivating the hub also ends this coroutine,
    /// because coroutines do not run on inactive objects.
    /// </summary>
    IEnumerator Done()
    {
        yield return new WaitForSeconds(1f);

        gameObject.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Reactivating the hub triggers OnEnable, which restores the hub course data and rebuilds the
    /// cards.
    /// </summary>
    public void ReturnToHub()
    {
        GeneralData.WriteAndSavePlayerPrefs("ReturnToHub");
        GeneralData.Instance.panelContinueWelcome.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }


    /// <summary>
    /// Sends the login request; its response carries the course list that OnPollCourseList decodes.
    /// </summary>
    public static void PollCourseList()
    {
        GeneralData.SendLoginRequest(OnPollCourseList);
    }

    /// <summary>
    /// Runs as the HTTP callback. It swaps GeneralData.HubCourseData and leaves the card rebuild to
    /// Update by raising updateList; every exception is caught and logged.
    /// </summary>
    public static void OnPollCourseList(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response)
    {
        Debug.Log("OnPollCourseList");

        try
        {
            switch (request.State)
            {
                case BestHTTP.HTTPRequestStates.Finished:
                    Debug.Log("Finished " + response.StatusCode);

                    // Statuses 200 and 201 carry a course list and 202 is accepted with no change.
                    // Any other status is logged and reported as a failure.
                    if (response.StatusCode == 200 || response.StatusCode == 201)
                    {
                        HUB_CourseList courseList = new HUB_CourseList();
                        courseList.Decode(response.DataAsText);

                        bool changed = false;
                        // The comparison uses the != operator of HUB_CourseList; whenever it
                        // reports a difference, the new list replaces the stored one.
                        if (courseList != GeneralData.HubCourseData)
                            changed = true;

                        if (changed)
                        {
                            HUB_CourseList oldCourseList = GeneralData.HubCourseData;
                            Debug.Log("Courses changed \n" + response.DataAsText + "\n" + oldCourseList?.Encode());
                            GeneralData.HubCourseData = courseList;
                            updateList = true;
                        }

                        // Registrations still lacking a public id trigger silent login requests.
                        // The updating panel is shown only when at least one request was sent.
                        if (GetHubCourseListPublicIds())
                            ShowUpdatingInformation();
                        return;
                    }

                    if (response.StatusCode == 202)
                        return;

                    Debug.LogError("Unknown response " + response.StatusCode);
                    GAWrapper.Fail("Poll Courses", "Server Response:" + response.StatusCode.ToString());
                    break;

                case BestHTTP.HTTPRequestStates.Error:
                    GAWrapper.Fail("Poll Courses", " HTTPRequestStates.Error");
                    break;

                case BestHTTP.HTTPRequestStates.Aborted:
                    GAWrapper.Fail("Poll Courses", " HTTPRequestStates.Aborted");
                    break;

                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                    GAWrapper.Fail("Poll Courses", " HTTPRequestStates.ConnectionTimedOut");
                    break;

                case BestHTTP.HTTPRequestStates.TimedOut:
                    GAWrapper.Fail("Poll Courses", " HTTPRequestStates.TimedOut");
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Poll Courses" + e.Message);
        }
    }

    // Update is called once per frame

    void Update()
    {
        UpdateGridLayout();

        // The first frame schedules the first poll 60 seconds out rather than polling immediately.
        if (nextPolltime < 0)
            nextPolltime = UnityEngine.Time.realtimeSinceStartup + TimeToNextUpdatePoll;

        if (nextPolltime < UnityEngine.Time.realtimeSinceStartup)
        {
            nextPolltime = UnityEngine.Time.realtimeSinceStartup + TimeToNextUpdatePoll;

            PollCourseList();
        }

        // The rebuild happens here on the main thread after a poll callback has raised the flag.
        if (updateList)
        {
            InitializeList();
            updateList = false;
        }

        SortList();

        VerifyDisabledButtonList();

        // While unfocused, sleepcount is held at 5 whenever BestHTTP has an active connection and
        // drops by one on each idle frame. Background running is switched off five idle frames
        // after the last connection closes. It is switched back on only while sleepcount is
        // positive and within the 5 seconds after nextSleeptime was first set.
        if (!focus)
        {
            if (nextSleeptime < 0)
                nextSleeptime = UnityEngine.Time.realtimeSinceStartup + 5f;

            if (BestHTTP.HTTPManager.GetGeneralStatistics(BestHTTP.Statistics.StatisticsQueryFlags.All).ActiveConnections > 0)
                sleepcount = 5;
            else
                sleepcount -= 1;

            if (sleepcount <= 0)
            {
                if (Application.targetFrameRate > 30)
                    Application.runInBackground = false;
            }
            else if (nextSleeptime > UnityEngine.Time.realtimeSinceStartup)
            {
                if (Application.targetFrameRate > 30)
                    Application.runInBackground = true;
            }
        }
    }

    /// <summary>
    /// Regaining focus sets the poll time to now, so the next Update, once time has advanced, polls
    /// at once. Losing focus clears nextSleeptime, so Update starts a new 5-second window.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        this.focus = focus;

        if (focus)
        {
            if (Application.targetFrameRate > 30)
                Application.runInBackground = true;

            nextPolltime = UnityEngine.Time.realtimeSinceStartup;
        }
        else
        {
            nextSleeptime = -1;
        }
    }

    /// <summary>
    /// Links a course's panel data with its registration and, once InitializeNewItem has found one,
    /// its card.
    /// </summary>
    private class HUB_InfoPair
    {
        public HUB_PanelDataItem panelDataItem;
        public HUB_CourseWrapper playerCourseData;
        public HUB_CoreItemCard card;

        public HUB_InfoPair()
        {

        }
    }

    /// <summary>
    /// Tracks a launch button that is disabled while an external process runs; remove is set on the
    /// main thread when that process exits.
    /// </summary>
    public class ButtonChangeInfo
    {
        public Button button;
        public HUB_CoreItemCard cardItem;
        public bool remove;

        public ButtonChangeInfo()
        {

        }
    }

    [Serializable]
    public class ButtonAndTextColor
    {
        public Color image = Color.black;
        public Color text = Color.white;

        ButtonAndTextColor(Color image, Color text)
        {
            this.image = image;
            this.text = text;
        }
    }

    [Serializable]
    public class StatusData
    {
        public string panelText;
        public ButtonAndTextColor panelColor;
        public string buttonText;
        public ButtonAndTextColor buttonColor;

        public StatusData(string panelText, ButtonAndTextColor panelColor, ButtonAndTextColor buttonColor, string buttonText)
        {
            this.panelText = panelText;
            this.panelColor = panelColor;
            this.buttonColor = buttonColor;
            this.buttonText = buttonText;
        }

    }


    /// <summary>
    /// The colour strings are placed before titles that end in &lt;/color&gt;, so they are expected
    /// to hold the opening colour tags.
    /// </summary>
    [Serializable]
    public class RollingInfo
    {
        public EMOpenCloseMotion info;
        public GameObject textObject;
        public TextMeshProUGUI title;
        public TextMeshProUGUI text;

        public string red;
        public string green;
        public string blue;
        public string yellow;


    }

    /// <summary>
    /// Both overloads log directly on the main thread and queue the log to the dispatcher from any
    /// other thread. A failure while queuing is itself logged.
    /// </summary>
    void MultithreadDebug(Exception e)
    {
        try
        {
            if (mainThread != Thread.CurrentThread)
            {
                UnityMainThreadDispatcher.Instance.Enqueue(() =>
                {
                    Debug.LogException(e);
                });
            }
            else
                Debug.LogException(e);
        }
        catch (Exception f)
        {
            Debug.LogException(f);
        }
    }

    void MultithreadDebug(string message)
    {
        try
        {
            if (mainThread != Thread.CurrentThread)
            {
                UnityMainThreadDispatcher.Instance.Enqueue(() =>
                {
                    Debug.Log(message);
                });
            }
            else
                Debug.Log(message);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Logs the main module path of every process. InvalidOperationException is caught per process,
    /// so one failure does not end the scan.
    /// </summary>
    void FindRunningInstances()
    {
        Process[] processes = Process.GetProcesses();

        foreach (Process process in processes)
        {
            try
            {
                var filename = process.MainModule.FileName;
                Debug.Log(filename);
            }
            catch (InvalidOperationException)
            {
                UnityEngine.Debug.Log("***** InvalidOperationException was caught!");
            }
        }
    }

    public void OnClickChangeAvatar()
    {
    }


    /// <summary>
    /// Advances the banner only when the first motion in ocmList is closed.
    /// </summary>
    public void RollingInfoInit()
    {
        if (ocmList[0].motionState == MotionState.CLOSED)
        {
            RollingInfoForce();
        }
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so the index stays within the list. An
    /// empty list gives 0, which fails the bound check and returns null.
    /// </summary>
    HUB_InfoPair RollingInfoGetCourse()
    {
        int index = UnityEngine.Random.Range(0, sortedList.Count);
        if (index >= 0 && index < sortedList.Count)
            return sortedList[index];
        return null;
    }

    /// <summary>
    /// Banner text is chosen by rollingInfoIndex: -1 is the welcome, 0 the passed or incomplete
    /// counts, 1 the total score, and 2 to 5 a random course. The index starts at -1 and wraps to 0
    /// after 5, so the welcome shows only on the first call: -1, 0, 1, 2, 3, 4, 5, 0, 1 and so on.
    /// </summary>
    public void RollingInfoForce()
    {
        // Hidden first, so a slot that sets no text, such as a course with an unhandled status or
        // an empty list, opens with the text object hidden.
        rollingInfo.textObject.SetActive(false);

        switch (rollingInfoIndex)
        {
            case -1:
                rollingInfo.title.text = translate.instance.ConvertString("Welcome");
                rollingInfo.text.text = translate.instance.ConvertString("LANVITOR Compliance Training");
                rollingInfo.textObject.SetActive(true);
                break;

            case 0:

                // How many Course have been completed?
                int completedCount = 0;
                foreach (var pair in sortedList)
                {
                    var card = pair.card;
                    var data = card.feedback.GetData();
                    if (data != null)
                    {
                        switch (data.status)
                        {
                            case HUB_Feedback.Status.passed:
                                completedCount++;
                                break;
                        }

                    }
                }

                // Example: 3 passed out of 8 shows either PASSED with 3 out of 8, or INCOMPLETE
                // with 5 out of 8.
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        rollingInfo.title.text = rollingInfo.yellow + translate.instance.ConvertString(PassedText) + "</color>";
                        rollingInfo.text.text = string.Format(translate.instance.ConvertString("{0} out of {1}"), completedCount, sortedList.Count);
                        break;

                    case 1:
                        rollingInfo.title.text = rollingInfo.red + translate.instance.ConvertString("INCOMPLETE") + "</color>";
                        rollingInfo.text.text = string.Format(translate.instance.ConvertString("{0} out of {1}"), sortedList.Count - completedCount, sortedList.Count);
                        break;
                }

                rollingInfo.textObject.SetActive(true);
                break;

            case 1:
                int totalScore = 0;

                foreach (var pair in sortedList)
                {
                    var feedback = pair.card.feedback;
                    var data = feedback.GetData();
                    // Only last scores whose public id matches the course feedback's current
                    // public id are added to the total.
                    if (data != null && feedback.myLastScore != null && feedback.myLastScore.public_id == feedback.public_id)
                        totalScore += feedback.myLastScore.score;
                }

                rollingInfo.title.text = rollingInfo.yellow + translate.instance.ConvertString("TOTAL SCORE") + "</color>";
                rollingInfo.text.text = leaderboardItem.GetStringFromScore(totalScore);

                rollingInfo.textObject.SetActive(true);
                break;


            default:
                HUB_InfoPair shownPair = RollingInfoGetCourse();

                if (shownPair != null)
                {
                    var card = shownPair.card;
                    var data = card.feedback.GetData();
                    if (data != null)
                    {
                        switch (data.status)
                        {
                            case HUB_Feedback.Status.passed:

                                rollingInfo.title.text = rollingInfo.green + translate.instance.ConvertString("COURSE COMPLETE") + "</color>";

                                // Score and ranking are shown only when the last score belongs to
                                // the current public id.
                                if (card.feedback.myLastScore != null && card.feedback.myLastScore.public_id == card.feedback.public_id)
                                {
                                    switch (UnityEngine.Random.Range(0, 2))
                                    {
                                        case 0:
                                            rollingInfo.text.text = "<b>" + shownPair.panelDataItem.courseText + "</b>\n";
                                            rollingInfo.text.text += string.Format(translate.instance.ConvertString("Score: "), leaderboardItem.GetStringFromScore(card.feedback.myLastScore.score));
                                            break;
                                        case 1:
                                            rollingInfo.text.text = "<b>" + shownPair.panelDataItem.courseText + "</b>\n";
                                            // ranking is zero-based, so a ranking of 0 is shown as
                                            // the ordinal of 1.
                                            rollingInfo.text.text += string.Format(translate.instance.ConvertString("Ranking: "), Continue_Welcome.ToOrdinal(card.feedback.ranking + 1));
                                            break;

                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    rollingInfo.text.text = string.Format(translate.instance.ConvertString("You have passed"), shownPair.panelDataItem.courseText);
                                }


                                rollingInfo.textObject.SetActive(true);
                                break;

                            case HUB_Feedback.Status.inProgress:

                                rollingInfo.title.text = rollingInfo.blue + translate.instance.ConvertString("COURSE IN PROGRESS") + " </color>";


                                rollingInfo.text.text = "<b>" + shownPair.panelDataItem.courseText + "</b>\n";

                                RollingInfoDataRandom(data);

                                rollingInfo.textObject.SetActive(true);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        rollingInfo.title.text = rollingInfo.red + translate.instance.ConvertString("COURSE NOT STARTED") + " </color>";
                        rollingInfo.text.text = "<b>" + shownPair.panelDataItem.courseText + "</b>";
                        rollingInfo.textObject.SetActive(true);
                    }

                }
                break;
        }
        // After slot 5 the index reaches 6 and wraps to 0, so -1 never recurs.
        rollingInfoIndex++;
        if (rollingInfoIndex >= totalInfo)
            rollingInfoIndex %= totalInfo;

        rollingInfo.info.Open();
    }

    /// <summary>
    /// Appends one detail chosen at random: either the progress value, or the days until the
    /// deadline, which is stored in data.day as DateTime ticks.
    /// </summary>
    void RollingInfoDataRandom(HUB_Feedback.Feedback.Data data)
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                rollingInfo.text.text += string.Format(translate.instance.ConvertString("Progress: "), data.progress.ToString());
                break;
            case 1:
                DateTime deadline = new DateTime(data.day);
                // TimeSpan.Days truncates toward zero. A deadline 2.5 days ahead gives 2
                // remaining, 1.5 days past gives -1 and shows overdue 1, and half a day past gives
                // 0, shown as 0 days remaining.
                int days = (deadline - DateTime.Now).Days;
                if (days >= 0)
                    rollingInfo.text.text += rollingInfo.blue + string.Format(translate.instance.ConvertString("Days Remaining {0}"), days) + " </color>";
                else
                    rollingInfo.text.text += rollingInfo.red + string.Format(translate.instance.ConvertString("Days Overdue {0}"), -days) + " </color>";
                break;
        }
    }

    /// <summary>
    /// Fills only the first registration with this mnemonic that still has no public id;
    /// registrations that already have one are skipped.
    /// </summary>
    public static void PublicIDCallback(string mnemonic, string publicID)
    {
        foreach (var item in GeneralData.HubCourseData.player_registrations)
        {
            if (item.public_id != null && item.public_id != string.Empty)
                continue;

            if (item.course.mnemonic == mnemonic)
            {
                item.public_id = publicID;
                break;
            }
        }
    }

    /// <summary>
    /// Queues a silent login for each registration whose public id is null or empty, with
    /// PublicIDCallback filling in the id on reply. It returns whether any request was queued.
    /// </summary>
    public static bool GetHubCourseListPublicIds()
    {
        bool sentAnyRequests = false;
        if (GeneralData.HubCourseData.player_registrations != null)
        {
            foreach (var item in GeneralData.HubCourseData.player_registrations)
            {
                if (item.public_id != null && item.public_id != string.Empty)
                    continue;
                sentAnyRequests = true;
                ServerDataSender.Add_SilentLoginRequest(item.course.mnemonic, GeneralData.UserEmailAddress, GeneralData.UserEnteredPin, PublicIDCallback);
            }
        }

        return sentAnyRequests;
    }



    /// <summary>
    /// Static entry point for the poll callback; it goes through Instance, which Awake sets.
    /// </summary>
    public static void ShowUpdatingInformation()
    {
        Instance._ShowUpdatingInformation();
    }

    void _ShowUpdatingInformation()
    {
        // Wait until we are actually visible in the HUB_Main, because otherwise we would too much for the user!
        if (gameObject.activeInHierarchy && panelUpdatingInformation && !panelUpdatingInformation.activeSelf)
            panelUpdatingInformation.SetActive(true);
    }

    /// <summary>
    /// Shown by _ShowUpdatingInformation after public id requests are queued, and hidden again by
    /// OnEnable.
    /// </summary>
    public GameObject panelUpdatingInformation;
}
