/*
 * Drives the startup sync of a player's progress, one step per frame. Offline or demo, it loads
 * local quiz and score data and exits. A user who is not logged in is sent back to the sign-in
 * panel. Otherwise it advances a staged loading sequence that loads saved data, recalculates
 * scores, steps the reset check and flushes unsent updates, then schedules a server progress
 * request 0.75 seconds later. OnGetProgressDataCallback handles the reply: it processes the
 * session, retries, shows an error dialogue with a retry choice, or exits. Exiting recalculates
 * scores and hands off to the base class close animations.
 */
using UnityEngine;

using Object = System.Object;
using BestHTTP;


using System;

public class GetProgressFromServer : SimplePanel

{
    /// <summary>
    /// Time.time after which Update may send the progress request; it is set 0.75 seconds ahead
    /// each time a request is scheduled.
    /// </summary>
    float timeToGetData;
    /// <summary>
    /// Starts true, so no request is sent until TryGettingtheData or a failed reply clears it.
    /// </summary>
    bool triedToGetData = true;
    bool triggerExit=false;

    /// <summary>
    /// Index into the Loading switch; it is reset to 0 on each enable, and any value past 9 means
    /// loading has finished.
    /// </summary>
    int loadingStage = 0;

    void OnEnable()
    {
        // Resetting here restarts the whole sequence each time the panel is shown, together with a
        // fresh reset check that stage 5 then steps.
        loadingStage=0;
        ResetRequestHandler.Reset_CheckForReset();
    }

    // Update is called once per frame
    void Update()
    {
        // In offline or demo mode, local data is loaded and an exit requested on every frame this
        // panel stays active.
        if (GeneralData.DontAccessInternet() || StudentTags.IsDemo())
        {
            LoadSalesVersion();
            ExitThisPanel();
        }
        else
        {
            if (!GeneralData.LoggedIn && GeneralData.Instance.signInPanel != null)
            {
                // Toggling off then on runs the sign-in panel's enable logic again, even if it was
                // already active.
                GeneralData.Instance.signInPanel.SetActive(false);
                GeneralData.Instance.signInPanel.SetActive(true);
                gameObject.SetActive(false);
                return;
            }

            // Loading returns true only after its last stage, so the request and exit checks wait
            // for it.
            if (Loading())
            {
                // At most one request is sent per scheduling; the flag is set right after, so
                // later frames don't resend before a reply reschedules.
                if ((triedToGetData == false) && (Time.time > timeToGetData))
                {
                    GetProgressData();
                    triedToGetData = true;
                }

                if (triggerExit) //force garbage collection etc before moving on
                {
                    triggerExit = false;
                    ExitThisPanel();
                }
            }
        }
    }

    void TryGettingtheData()
    {
        GeneralData.Instance.serverPanel.Show();
        // Shows the server panel before scheduling, unlike TryGettingtheDataFromErrorScreen, which
        // only schedules.
        timeToGetData = Time.time + 0.75f;
        triedToGetData = false;
    }

    void TryGettingtheDataFromErrorScreen()
    {
        timeToGetData = Time.time + 0.75f;
        triedToGetData = false;
    }

    public void GetProgressData()
    {
        // When the servers can't be reached, the request is skipped and the panel exits with the
        // data loaded locally.
        if (PingAPI.CannotReachE3Servers())
        {
            ExitThisPanel();
        }
        else
        {
            GeneralData.RequestServerProgressData(OnGetProgressDataCallback, string.Empty);
        }
    }

    public void ExitThisPanel()
    {
        GeneralData.justSigningIn = false;
        // Scores are recalculated from the stored values before the close animations start.
        GeneralData.RecalculateEverythingFromScoreValues();
        HandleCloseAnimations(null);
    }

    void ErrorMessage(string errorMessage) //WebServiceErrors
    {
        // The dialogue reports the player's choice through RetryCallback.
        GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(
            translate.errorOops + errorMessage, RetryCallback);
    }

    void RetryCallback(bool retry)
    {
        if (retry)
        {
            // A retry goes through TryGettingtheData, which shows the server panel and sends the
            // request 0.75 seconds later.
            TryGettingtheData();
        }
        else
        {
            ExitThisPanel();
        }
    }

    void Reload()
    {
        // Newer question data on the server swaps this panel for the update-questions panel
        // instead of exiting.
        if (GeneralData.IsServerQuestionDataNewer())
        {
            Debug.Log("IsServerQuestionDataNewer");
            GeneralData.justSigningIn = false;
            GeneralData.Instance.updateQuestions.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
        else
        {
            ExitThisPanel();
        }
    }

    private void OnGetProgressDataCallback(HTTPRequest request, HTTPResponse response)
    {
        // The outer switch splits on transport state; only a Finished request has a status code to
        // read.
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                switch (response.StatusCode)
                {
                    // 200 and 304 both carry a session; a null body exits without processing
                    // anything.
                    case 200:
                    case 304:
                        if (response.DataAsText != null)
                        {
                            GeneralData.ProcessPlayerSession(response.DataAsText);
                            GeneralData.CheckForVersionOfServerQuestions(Reload); // this could take a long time because we're loading all the questions from the server.
                        }
                        else
                        {
                            ExitThisPanel();
                        }
                        break;
                    // 201 and 204 carry no stored progress. WebGL and standalone builds still
                    // start an empty session, while other builds exit.
                    case 201:
                    case 204:
                        if (GeneralData.IsWebGLBuild || GeneralData.IsStandaloneBuild)
                        {
                            GeneralData.ProcessPlayerSession(string.Empty);
                            GeneralData.CheckForVersionOfServerQuestions(Reload); // this could take a long time because we're loading all the questions from the server.
                        }
                        else
                        {
                            Debug.LogWarning("No server stored data");
                            ExitThisPanel();
                        }
                        break;
                    // 401 and 404 mark the user logged out and exit without retrying.
                    case 401:
                    case 404:
                        Debug.LogError("Whacky 404 error"); //Forget answers and move on
                        GeneralData.LoggedIn = false;
                        ExitThisPanel();
                        break;
                    // Any other status is reported and retried with the server panel shown, so
                    // repeated failures repeat every 0.75 seconds.
                    default:
                        GeneralData.ReportFail(request, response);
                        TryGettingtheData();
                        break;
                }
                break;

            // Transport failures ask the player whether to retry; mobile builds add advice about
            // finding a better WIFI signal.
            case HTTPRequestStates.Error:
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if (GeneralData.IsMobileBuild)
                {
                    ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") + " "
                        + translate.instance.ConvertString("Please find somewhere with a better WIFI signal and try again."));
                }
                else
                {
                    ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") + " "
                        + translate.instance.ConvertString("Please try again."));
                }
                break;
            // Any other request state is reported and retried after 0.75 seconds without showing
            // the server panel.
            default:
                GeneralData.ReportFail(request, response);
                timeToGetData = Time.time + 0.75f;
                triedToGetData = false;
                break;
        }

        // Runs after every reply, whatever its state.
        StudentPreferences.GetAvatar(); //get isNexusAvatar etc
    }

    /// <summary>
    /// Null when the course loader has no course data; LoadSalesVersion then returns without any
    /// setup.
    /// </summary>
    private TextAsset GetGeneral()
    {
        if (GeneralData.Instance.courseDataLoader.courseData)
            return GeneralData.Instance.courseDataLoader.courseData.json;
        return null;
    }

    private TextAsset GetMinigame()
    {
        if (GeneralData.Instance.courseDataLoader.courseData)
            return GeneralData.Instance.courseDataLoader.courseData.minigameJson;
        return null;
    }

    /// <summary>
    /// Builds the quiz from a local file if one loads. Otherwise it builds it from the course
    /// data's JSON text and merges the minigame JSON into the week data. It then repeats the score
    /// and topic setup that the staged Loading path performs.
    /// </summary>
    void LoadSalesVersion()
    {
        if (GameDataJSON_Data.LoadQuizFromFile())
        {
            if (!GeneralData.SalesVersion)
            {
                GeneralData.Load_SavedData();
            }
        }
        else
        {
            TextAsset text = GetGeneral();
            // Scene incorrectly set up - no CourseData found
            if (text == null)
                return;
            GameDataJSON_Data.LoadQuizFromString(text.text);
            text = GetMinigame();
            // The minigame JSON is optional; without it, the quiz is post-processed from the
            // general JSON alone.
            if (text != null)
                GeneralData.FromJsonOverwrite_NJ(text.text, GameDataJSON_Data.data.dataWeek);
            GameDataJSON_Data.PostProcessQuizData();
            // In this branch, saved data is loaded only outside the sales version and only when
            // running as the no-internet dev build.
            if (!GeneralData.SalesVersion && GeneralData.devVersion_NoInternet)
            {
                GeneralData.Load_SavedData();
            }
        }
        GeneralData.LoadNudgeData(); //must do before SetupScoreDataFromTopics
        GeneralData.LoadShuffledQuestionData();
        GeneralData.ValidateShuffledQuestionData(); //required since shuffled question versions may not match server saved state

        GeneralData.SetupScoreDataFromTopics(); //everything calculated from topics
                                                //this is called in above function as well
        GeneralData.ScoreEntry_RecalculateAllValues();

        QuizQuestionsData.CalculateNextTopicIndex();

        ComplianceGame.RecalcualteNextTopicID();

        Leaderboards.Load();

        GeneralData.GetScoreDataNow(); //vital that this is here to recalculate durations

        if (TopicVideoManagerMP4.Instance)
        {
            TopicVideoManagerMP4.Instance.LoadVideoData();
        }

        // Clears the retry flags, sends pending updates, then checks them, in the same order as
        // stages 6 and 7 of Loading.
        GeneralData.UpdateHandler_WipeRetriedFlag();
        GeneralData.UpdateHandler_SendUnsentData();
        GeneralData.UpdateHandler_HaveAllRetried();

        if (TopicVideoManagerMP4.Instance)
        {
            TopicVideoManagerMP4.Instance.InitialiseDataFromQuizData();
        }
    }

    // Performs one loading stage per call and returns true once all stages have finished.
    bool Loading()
    {
        // Staged loading assumes the online build; the offline and sales paths go through
        // LoadSalesVersion instead.
        Debug.Assert(!GeneralData.devVersion_NoInternet);
        Debug.Assert(!GeneralData.SalesVersion);

        // Each call runs one stage and returns false, spreading the work over frames. A run with
        // no waiting takes nine calls: stage 0 jumps to 3, stages 3 to 9 take one call each, and
        // the next call returns true.
        switch (loadingStage)
        {
            case 0:
                GeneralData.Instance.serverPanel?.Message(translate.instance.ConvertString("Getting player progress"));
                GeneralData.Load_SavedData(); //already a blocking calc happens in GeneralData.SetupScoreDataFromTopics();
                GeneralData.UpdateHandler_Load();

                //json call is slow to do - only requires updating on init
                if (GameDataJSON_Data.Load(true))
                {
                    // A true version check leaves loadingStage at 0, so the whole of stage 0 runs
                    // again on the next call.
                    if (GeneralData.Instance.CheckLatestVersion())
                    {
                        return false;
                    }

                    GeneralData.LoadNudgeData(); //must do before SetupScoreDataFromTopics
                    GeneralData.LoadShuffledQuestionData();
                    GeneralData.ValidateShuffledQuestionData(); //required since shuffled question versions may not match server saved state
                    GeneralData.SetupScoreDataFromTopics(); //everything calculated from topics
                    GeneralData.ScoreEntry_RecalculateAllValues();
                    QuizQuestionsData.CalculateNextTopicIndex();
                    ComplianceGame.RecalcualteNextTopicID();
                    // Loading the data in one go skips stages 1 and 2, which wait for the question
                    // load to finish.
                    loadingStage = 3;
                }
                else
                {
                    loadingStage++;
                }
                break;
            case 1:
                loadingStage++;
                break;
            case 2:
                // Stays on stage 2 while QuizQuestionsData.isLoading is true, then recalculates
                // scores once it clears.
                if (QuizQuestionsData.isLoading)
                {
                    break;
                }

                GeneralData.ScoreEntry_RecalculateAllValues();
                QuizQuestionsData.CalculateNextTopicIndex();
                ComplianceGame.RecalcualteNextTopicID();
                loadingStage++;
                break;
            case 3:
                GeneralData.ReadServerResponseData(); //vital that this is here
                Leaderboards.Load();
                loadingStage++;
                break;
            case 4:
                GeneralData.GetScoreDataNow(); //vital that this is here
                loadingStage++;
                break;
            case 5:
                // Steps the reset check that OnEnable restarted until it has finished.
                if (ResetRequestHandler.checkingReset)
                {
                    ResetRequestHandler.CheckForReset();
                    break;
                }
                loadingStage++;
                break;
            case 6:
                ServerDataSender.ClearListRetryCounters();
                GeneralData.UpdateHandler_WipeRetriedFlag();
                GeneralData.UpdateHandler_SendUnsentData();
                //initial request done
                loadingStage++;
                break;
            case 7:
                // Moves on when every update has been retried and at least one send was attempted,
                // or straight away if the servers can't be reached.
                if ((GeneralData.UpdateHandler_HaveAllRetried() && ServerDataSender.HaveWeTriedToSendOnce()) ||
                    PingAPI.CannotReachE3Servers())
                {
                    loadingStage++;
                }

                break;
            case 8:
                ResetRequestHandler.ResetRequest_SendAllConfirmations();
                loadingStage++;
                break;
            case 9:
                // The last stage schedules the progress request; the reply arrives later in
                // OnGetProgressDataCallback.
                triggerExit = false;
                TryGettingtheData();
                loadingStage++;
                break;
            default:
                return true;
        }

        return false;
    }
}
