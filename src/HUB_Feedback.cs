/*
 * Tracks and shows a learner's progress on one hub item card. A Feedback is bound to a card and a
 * public id. Initialise blanks the card's feedback widgets, and GetProgress fetches the saved
 * progress record over HTTP. OnGetProgressFinished parses that record into Data and hands it to
 * OnGotData, which colours and fills the card and starts further requests for game mode,
 * leaderboard scores and questions. Send posts a Data record back to the server, while Save and
 * FeedbackRestore let a rebuilt card show the last record before the server answers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BestHTTP;
using TMPro;
using UnityEngine.UI;
using url = RENSANOR.Url;
using static LeaderboardScores;

[Serializable]
public class HUB_Feedback
{
    /// <summary>
    /// Static, so one list is shared by every Feedback instance.
    /// </summary>
    public static List<Feedback> feedbackList = new List<Feedback>();

    /// <summary>
    /// Values index HUB_Main.Instance.statusData, so that table needs an entry for each status that
    /// can reach OnGotData; length only marks the count.
    /// </summary>
    public enum Status
    {
        notStarted,
        inProgress,
        passed,
        failed,
        complete,
        completeDone,
        length
    }
    /// <summary>
    /// Holds one card's progress and leaderboard view; card must be set before Initialise or
    /// OnGotData run, since both dereference it.
    /// </summary>
    [System.Serializable]public class Feedback
    {
        /// <summary>
        /// Progress record exchanged with the server as JSON; the all-default constructor lets an
        /// empty instance be created and then overwritten from JSON.
        /// </summary>
        [System.Serializable]public class Data
        {
            public string mnemonic;
            public APPTYPE appType;
            public int progress;
            public int score;
            public int ranking;
            public Status    status;
            /// <summary>
            /// A tick count, read back with new DateTime(day); 0 gives DateTime.MinValue, which the
            /// nudge code treats as no date.
            /// </summary>
            public long day;

            /// <summary>
            /// status arrives as an int and is cast straight to Status, so it must follow the enum
            /// order: 0 is notStarted through 5 for completeDone.
            /// </summary>
            public Data(
                string mnemonic = "",
                APPTYPE appType = APPTYPE.OTHER,
                int progress = 0,
                int status = 0,
                long day = 0,
                int score = 0,
                int ranking = 0
            )
            {
                this.mnemonic = mnemonic;
                this.progress = progress;
                this.appType = appType;
                this.score = score;
                this.ranking = ranking;
                this.status = (Status)status;
                this.day = day;
            }
        }
        /// <summary>
        /// Text and image slots for one item's status, deadline, progress, score and ranking.
        /// </summary>
        [System.Serializable]public class Display
        {
            public TextMeshProUGUI status;
            public TextMeshProUGUI daysRemaining;
            public TextMeshProUGUI progress;
            public Image           progressBar;
            public Image           backgroundColor;
            public TextMeshProUGUI score;
            public TextMeshProUGUI ranking;
        }
        /// <summary>
        /// Last record drawn on the card; null until a progress response arrives or FeedbackRestore
        /// supplies saveData.
        /// </summary>
        Data                   data;
        /// <summary>
        /// Save stores the same object as data, not a copy, so later changes to that object, such
        /// as the nudge status change in OnGotData, also appear here.
        /// </summary>
        Data                   saveData;
        public HUB_CoreItemCard   card;
        public string          public_id;
        public ScoreEntry       myLastScore;
        /// <summary>
        /// Zero-based place of this learner in the sorted leaderboard; it keeps its previous value
        /// when the learner is absent from a fetch.
        /// </summary>
        public int              ranking;
        /// <summary>
        /// Set from the server's saved game mode in OnGetProgressDataCallback.
        /// </summary>
        public bool             ninja;
        public List<ScoreEntry> scores = new List<ScoreEntry>();

        public Feedback()
        {
        }

        /// <summary>
        /// Blanks the card first, then requests progress; the card is filled only when the response
        /// reaches OnGotData.
        /// </summary>
        public Feedback(HUB_CoreItemCard card, string public_id)
        {
            this.card = card;
            this.public_id = public_id;
            Initialise();
            GetProgress();
        }

        /// <summary>
        /// The result is only logged by OnPutProgressFinished; the card is not redrawn.
        /// </summary>
        public void Send(Data data)
        {
            PutProgress(data);
        }

        /// <summary>
        /// Draws saveData at once so a rebuilt card is not blank while waiting, then refreshes from
        /// the server. Initialise must run before OnGotData or it would wipe the restored values;
        /// if saveData is null, OnGotData redraws any current data instead.
        /// </summary>
        public void FeedbackRestore(HUB_CoreItemCard card)
        {
            this.card = card;
            Initialise();
            OnGotData(saveData);
            GetProgress();
        }
        /// <summary>
        /// Keeps the current record for a later FeedbackRestore.
        /// </summary>
        public void Save()
        {
            saveData = data;
        }

        /// <summary>
        /// Same blank-and-refetch cycle as the constructor, run again after the item has been used.
        /// </summary>
        public void PostRun()
        {
            Initialise();
            GetProgress();
        }


        public string Mnemonic()
        {
            return card.panelDataItem.mnemonic;
        }
        public Data GetData()
        {
            return data;
        }


        /// <summary>
        /// Clears each widget that is present and shows a disabled Continue button, so no stale
        /// values remain while a request is pending; every widget is optional and null-checked.
        /// </summary>
        void Initialise()
        {
            if (card.feedbackDisplay.progress != null)
            {
                card.feedbackDisplay.progress.text = string.Empty;
            }

            if (card.feedbackDisplay.progressBar != null)
            {
                // Hides the bar's parent so the bar and its frame vanish together; OnGotData shows
                // it again for 1 to 99 percent.
                card.feedbackDisplay.progressBar.transform.parent.gameObject.SetActive(false);
            }
            if (card.feedbackDisplay.score != null)
            {
                card.feedbackDisplay.score.text = string.Empty;
            }
            if (card.feedbackDisplay.ranking != null)
            {
                card.feedbackDisplay.ranking.text = string.Empty;
            }
            if (card.feedbackDisplay.status != null)
            {
                card.feedbackDisplay.status.text = string.Empty;
            }
            if (card.feedbackDisplay.daysRemaining != null)
            {
                card.feedbackDisplay.daysRemaining.text = string.Empty;
            }

            if (card.feedbackDisplay.status != null)
            {
                card.feedbackDisplay.status.text = string.Empty;
            }

            card.SetButtonText("Continue", HUB_Main.clearButton, false);

        }
        /// <summary>
        /// Renders data on the card. A non-null argument replaces data, a null one redraws the
        /// current data, and with no data at all nothing happens. Each progress response path ends
        /// here, so every call may also re-issue the three side requests below.
        /// </summary>
        public void OnGotData(Data newData = null)
        {
            if (newData != null)
            {
                data = newData;
            }

            if (data == null)
            {
                return;
            }

            // The side requests run only when the rolling info text object is set; their callbacks
            // update ninja, scores and ranking, not the card.
            if (HUB_Main.Instance.rollingInfo.textObject)
            {
                GeneralData.RequestServerProgressData(OnGetProgressDataCallback, public_id);

                LeaderboardScores leaderboard = new LeaderboardScores(0);
                leaderboard.GetQuizLeaderboard(0, OnLeaderboardDataRecieved, public_id);
                GeneralData.GetServerQuestionsData(OnGetLatestQuestions, public_id);
            }

            // Colours are looked up by status index, so the status must be a defined enum value.
            card.courseNameText.color = HUB_Main.Instance.statusData[(int)data.status].panelColor.text;

            if (card.feedbackDisplay.backgroundColor)
            {
                card.feedbackDisplay.backgroundColor.color = HUB_Main.Instance.statusData[(int)data.status].panelColor.image;
            }

            if (card.feedbackDisplay.progress != null)
            {
                if (card.feedbackDisplay.progressBar != null)
                {
                    // With a bar, only 1 to 99 percent shows it; 0 and 100 keep the text
                    // Initialise cleared. Without a bar, any non-negative value shows as text,
                    // e.g. 40 gives "40%".
                    if (data.progress > 0 && data.progress < 100)
                    {
                        card.feedbackDisplay.progressBar.transform.parent.gameObject.SetActive(true);
                        card.feedbackDisplay.progressBar.fillAmount = (float)data.progress / 100f;
                        card.feedbackDisplay.progress.text = string.Format(translate.instance.ConvertString("Progress: "), data.progress.ToString());
                    }
                }
                else if (data.progress >= 0)
                {
                    card.feedbackDisplay.progress.text = (data.progress.ToString() + "%");
                }
            }

            if (card.feedbackDisplay.score != null)
            {
                card.feedbackDisplay.score.text = data.score.ToString();
            }
            if (card.feedbackDisplay.ranking != null)
            {
                card.feedbackDisplay.ranking.text = Continue_Welcome.ToOrdinal(data.ranking);
            }

            if (card.feedbackDisplay.status != null)
            {
                card.feedbackDisplay.status.color = HUB_Main.Instance.statusData[(int)data.status].panelColor.text;

                // The status label is written here only when there is no bar or the item is at 100
                // percent; otherwise it stays as Initialise left it.
                if (card.feedbackDisplay.progressBar == null || data.progress == 100)
                {
                    if (card.feedbackDisplay.daysRemaining)
                    {
                        card.feedbackDisplay.daysRemaining.text = string.Empty;
                    }
                    // A nudge whose date is today or past is moved to inProgress on data itself
                    // before its label is picked, which also changes the button and the date line
                    // chosen below.
                    if (data.appType == APPTYPE.NUDGE)
                    {
                        DateTime endTime = new DateTime(data.day);
                        if (endTime != DateTime.MinValue)
                        {
                            if (endTime.Date <= DateTime.Now.Date)
                            {
                                data.status = Status.inProgress;
                            }
                        }
                       
                    }   
                    card.feedbackDisplay.status.text = translate.instance.ConvertString(HUB_Main.Instance.statusData[(int)data.status].panelText);
                }


                // An in-progress item at 0 percent gets the notStarted button and an empty status
                // label.
                if (data.status == Status.inProgress && data.progress == 0)
                {
                    card.SetButtonText(HUB_Main.Instance.statusData[(int)Status.notStarted].buttonText,
                        HUB_Main.Instance.statusData[(int)Status.notStarted].buttonColor, true);
                    card.feedbackDisplay.status.text = string.Empty;
                }
                else
                {
                    card.SetButtonText(HUB_Main.Instance.statusData[(int)data.status].buttonText, HUB_Main.Instance.statusData[(int)data.status].buttonColor, true);
                }

                // Complete items show a date line only for nudges; inProgress and failed items
                // show a deadline for core, primer and pulse survey types or a nudge date; other
                // statuses leave the date line as cleared.
                switch (data.status)
                {
                    case Status.complete:
                        switch (data.appType)
                        {
                            case APPTYPE.NUDGE:
                                ShowNudgeDate();
                                break;
                        }
                        break;
                    case Status.inProgress:
                    case Status.failed:
                        if (card.feedbackDisplay.daysRemaining != null)
                        {
                            switch (data.appType)
                            {
                                case APPTYPE.CORE:
                                    ShowDaysRemaining();
                                    break;
                                case APPTYPE.PRIMER:
                                    if (data.status == Status.passed)
                                        break;
                                    ShowDaysRemaining();
                                    break;
                                case APPTYPE.PULSE_SURVEY:
                                    if (data.status == Status.passed)
                                        break;
                                    ShowDaysRemaining();
                                    break;
                                case APPTYPE.NUDGE:
                                    ShowNudgeDate();
                                    break;
                            }

                        }

                        break;
                }
            }

            // If this feedback belongs to an entry in disabledButtonList, the button is overridden
            // with a disabled RUNNING label after all status-based choices.
            foreach (var kvp in HUB_Main.Instance.disabledButtonList)
            {
                var changeInfo = kvp.Value;
                if (changeInfo.cardItem.feedback == this)
                {
                    card.SetButtonText("RUNNING", HUB_Main.clearButton, false);
                    break;
                }
            }
            
            // Flags the hub to re-sort cards, since this card's status may have changed.
            HUB_Main.Instance.sortList = true;
        }

        /// <summary>
        /// Compares the nudge date to today by calendar date only. Future: UP TO DATE with a View
        /// button. Today: IN PROGRESS with a "Today, " prefix. Past: IN PROGRESS in the failed
        /// colour. Nothing changes when the date is unset.
        /// </summary>
        void ShowNudgeDate()
        {
            if (card.feedbackDisplay.daysRemaining != null)
            {
                DateTime endTime = new DateTime(data.day);
                if (endTime != DateTime.MinValue)
                {
                    card.feedbackDisplay.daysRemaining.text = string.Empty;

                    if (endTime.Date > DateTime.Now.Date)
                    {
                        card.feedbackDisplay.status.text                = translate.instance.ConvertString("UP TO DATE");
                        card.feedbackDisplay.daysRemaining.color        = HUB_Main.Instance.statusData[(int)Status.passed].panelColor.image;
                        card.feedbackDisplay.daysRemaining.text        += GeneralData.LongDate(endTime);

                        card.SetButtonText("View", HUB_Main.clearButton, false);
                    }
                    else if(endTime.Date == DateTime.Now.Date)
                    {
                        card.feedbackDisplay.status.text            = translate.instance.ConvertString("IN PROGRESS");
                        card.feedbackDisplay.daysRemaining.color    = HUB_Main.Instance.statusData[(int)Status.complete].panelColor.image;
                        card.feedbackDisplay.daysRemaining.text     = translate.instance.ConvertString("Today, ");
                        card.feedbackDisplay.daysRemaining.text     += GeneralData.LongDate(endTime);
                        card.SetButtonText("Continue", HUB_Main.clearButton, false);
                    }
                    else
                    {
                        card.feedbackDisplay.status.text            = translate.instance.ConvertString("IN PROGRESS");
                        card.feedbackDisplay.daysRemaining.color    = HUB_Main.Instance.statusData[(int)Status.failed].panelColor.image;
                        card.feedbackDisplay.daysRemaining.text     += GeneralData.LongDate(endTime);
                        card.SetButtonText("Continue", HUB_Main.clearButton, false);
                    }
                }
            }

        }

        /// <summary>
        /// TimeSpan.Days truncates toward zero. With 1 day 20 hours left, the card shows "Days
        /// Remaining 1". At 10 hours overdue it still shows "Days Remaining 0". Only a full day
        /// past gives "Days Overdue 1".
        /// </summary>
        void ShowDaysRemaining()
        {
            DateTime endDate = new DateTime(data.day);
            int      daysLeft = (endDate - DateTime.Now).Days;
            if (daysLeft >= 0)
            {
                card.feedbackDisplay.daysRemaining.color = HUB_Main.Instance.statusData[(int)Status.notStarted].panelColor.image;
                card.feedbackDisplay.daysRemaining.text = string.Format(translate.instance.ConvertString("Days Remaining {0}"), daysLeft);
            }
            else
            {
                card.feedbackDisplay.daysRemaining.color = HUB_Main.Instance.statusData[(int)Status.failed].panelColor.image;
                card.feedbackDisplay.daysRemaining.text = string.Format(translate.instance.ConvertString("Days Overdue {0}"), -daysLeft);
            }

        }

        /// <summary>
        /// Base endpoint; the public id is appended for both reading and writing progress.
        /// </summary>
        public static string StudentProgress_url { get { return GeneralData.URL_HEADER + "/progress"; } }
        
        /// <summary>
        /// Starts an uncached GET with a 20 second timeout; the answer arrives later in
        /// OnGetProgressFinished. Returns true in every case, before the request completes.
        /// </summary>
        public bool GetProgress()
        {
            url u = StudentProgress_url + "/" + public_id;
            HTTPRequest newRequest = new HTTPRequest(new Uri((string)u), HTTPMethods.Get, OnGetProgressFinished);
            if (newRequest != null)
            {
                newRequest.DisableCache = true;
                newRequest.Timeout = TimeSpan.FromSeconds(20);
                newRequest.Send();
            }
            return true;
        }

        /// <summary>
        /// Sends the record as JSON in a form field named progress; the URL uses
        /// GeneralData.Public_id, not the public_id field, and no timeout is set here.
        /// </summary>
        void PutProgress(Data progressData)
        {
            string   jsonData = JsonUtility.ToJson(progressData);
            url      u = StudentProgress_url + "/" + GeneralData.Public_id;
            HTTPRequest newRequest = new HTTPRequest(new Uri((string)u), HTTPMethods.Post, OnPutProgressFinished);
            if (newRequest != null)
            {
                if (newRequest != null)
                {
                    newRequest.AddField("progress", jsonData);
                    newRequest.DisableCache = true;
                    newRequest.Send();
                }
            }
        }

        /// <summary>
        /// Acts only on error status codes and timeouts, reporting and logging them; other request
        /// states are ignored.
        /// </summary>
        void OnPutProgressFinished(HTTPRequest request, HTTPResponse response)
        {
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (GeneralData.IsStatusAnError(response.StatusCode))
                    {
                        GeneralData.ReportFail(request, response);
                        GeneralData.Instance.serverPanelLight.HideWithMessage(false);
                        ErrorMessage(response.StatusCode.ToString());
                    }

                    break;
                case HTTPRequestStates.ConnectionTimedOut:
                case HTTPRequestStates.TimedOut:
                    if (GeneralData.IsMobileBuild)
                    {
                        ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") +
                                     translate.instance.ConvertString("Please find somewhere with a better WIFI signal and try again."));
                    }
                    else
                    {
                        ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.")
                             + translate.instance.ConvertString("Please try again."));
                    }
                    break;
            }
        }

        /// <summary>
        /// Shared by the GET and POST paths, so both log under the same OnGetProgressFinished
        /// prefix.
        /// </summary>
        private void ErrorMessage(string error)
        {
            Debug.LogError("OnGetProgressFinished Error " + error, null);
        }

        /// <summary>
        /// Routes the progress GET result. A 200 or 304 with a body is parsed into a fresh Data and
        /// drawn. Other unexpected statuses and transport failures redraw the current data, if any.
        /// 404 and 204 change nothing, leaving the card as Initialise cleared it.
        /// </summary>
        public void OnGetProgressFinished(HTTPRequest request, HTTPResponse response)
        {
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (response.StatusCode == 404)
                    {
                    }
                    else if (response.StatusCode == 204)
                    {
                        Debug.Log("No change to data",null);
                    }
                    // 200 - OK, 304 - Not Modified
                    else if (response.StatusCode == 200 || response.StatusCode == 304)
                    {
                        if (response.DataAsText != null)
                        {
                            Data saveProgressData = new Data();
                            GeneralData.FromJsonOverwrite(response.DataAsText, saveProgressData);
                            Debug.Log("got progress data of " + response.DataAsText,null);
                            OnGotData(saveProgressData);
                        }
                    }
                    else
                    {
                        ErrorMessage(response.Message + " " + response.StatusCode.ToString());
                        OnGotData(data);
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                default:
                    // Timeouts and aborts may leave request.Exception unset; the state is named then.
                    ErrorMessage(request.Exception != null ? request.Exception.Message : request.State.ToString());
                    OnGotData(data);
                    break;
            }
        }

        /// <summary>
        /// Only a 200 or 304 with a body updates ninja; every other result leaves it unchanged.
        /// </summary>
        void OnGetProgressDataCallback(HTTPRequest request, HTTPResponse response)
        {
            switch ( request.State )
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:

                    switch ( response.StatusCode )
                    {
                        // 200 - OK, 304 - Not Modified
                        case 200:
                        case 304:
                            if (response.DataAsText != null)
                            {
	                            GeneralData.GeneralData_SavedData serverProgressData = new GeneralData.GeneralData_SavedData(string.Empty);
                                JsonUtility.FromJsonOverwrite( response.DataAsText , serverProgressData );
                                ninja = serverProgressData.gameMode == GameMode.Ninja;
                            }
                            break;
                    }
                    break;

                default:
                    break;
            }
     
        }

        /// <summary>
        /// Orders by higher score first. Ties go by more stars in nudge mode, otherwise by lower
        /// time.
        /// </summary>
        public int Sort(ScoreEntry a, ScoreEntry b)
        {
            // Returning -1 puts a first, so List.Sort gives descending score: scores 80 and 90
            // come out as 90, 80. Full ties return 0, and List.Sort is not stable, so tied entries
            // may swap.
            if (a.score > b.score)
            {
                return -1;
            }

            if (a.score < b.score)
            {
                return 1;
            }

            if (NudgeData.IsNudgeMode())
            {
                if (a.stars != b.stars)
                {
                    return a.stars > b.stars ? -1 : 1;
                }
            }
            else if (a.timeInSeconds != b.timeInSeconds)
            {
                return a.timeInSeconds < b.timeInSeconds ? -1 : 1;
            }

            return 0;
        }

        /// <summary>
        /// Rebuilds scores from the server's short fields, sorts them and sets ranking from this
        /// learner's position. A failed request, a status other than 200 or 304, or a parsed reply
        /// without scores keeps the old list.
        /// </summary>
        private void OnLeaderboardDataRecieved(HTTPRequest request, HTTPResponse response)
        {
            switch (request.State)
            {
                case HTTPRequestStates.Finished:

                    if ((response.StatusCode == 200) || (response.StatusCode == 304))
                    {
                        ServerScoreData scoreData = new ServerScoreData();
                        JsonUtility.FromJsonOverwrite(response.DataAsText, scoreData);
                        if (scoreData != null && scoreData.scores != null)
                        {
                            scores.Clear();
                            myLastScore = null;
                            foreach (ServerScoreDetails sc in scoreData.scores)
                            {
                                ScoreEntry newScore = new ScoreEntry();
                                newScore.public_id = sc.i;
                                newScore.avatarName = sc.a;
                                newScore.ninja = sc.n;
                                newScore.name = sc.p;
                                newScore.score = sc.s;
                                scores.Add(newScore);
                                // If several entries carry this id, the last one read wins.
                                if (newScore.public_id == this.public_id)
                                {
                                    myLastScore = newScore;
                                }

                            }
                            scores.Sort(Sort);
                            if (myLastScore != null)
                            {
                                // Zero-based, so the top entry gives 0.
                                ranking = scores.IndexOf(myLastScore);
                            }

                        }
                    }

                    break;
                default:
                    break;
            }
        }

        public void OnGetLatestQuestions(HTTPRequest request, HTTPResponse response)
        {
            switch (request.State)
            {
                case HTTPRequestStates.Finished:
                    if (response.StatusCode == 204)
                    {
                    }
                    // 200 - OK, 304 - Not Modified
                    else if (response.StatusCode == 200 || response.StatusCode == 304)
                    {
                        if (response.DataAsText != null)
                        {
                            GameDataJSON questionsData = new GameDataJSON();
                            GeneralData.FromJsonOverwrite(response.DataAsText, questionsData);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
