/*
 * Shows one course entry on a schedule day. Set takes a day, a course record and a session index,
 * and copies any saved status for that index onto the course. It then parses the course's
 * "start-end" time onto the day's date, fills the texts and calls Update once. Each frame, Update
 * picks a time label by comparing the clock with the start, the end and a 15-minute lead, writes
 * the status back to the saved status array at the session index, and shows the survey or complete
 * object that the status calls for. The click handlers set the quiz topic from the course, then
 * open the quiz, survey, leaderboard or session panel, and SetStatus saves a new status at the
 * same index.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScheduleItem : MonoBehaviour
{

    public TextMeshProUGUI courseName;
    public TextMeshProUGUI courseStatus;
    public TextMeshProUGUI courseTime;
    public TextMeshProUGUI courseLocation;
    public GameObject survey, complete, hallOfFame;

    public TextMeshProUGUI surveyCourseName;

    public  Image background;

    /// <summary>
    /// statusInitial and statusQuestioned match no case in Update, so either one leaves both the
    /// survey and complete objects hidden.
    /// </summary>
    public const string statusInitial = "";
    public const string statusValidated = "validated";
    public const string statusCompleted = "completed";
    public const string statusSurveyed = "surveyed";
	public const string statusQuestioned = "questioned";
    public Color[] backgroundColors;

    /// <summary>
    /// Slot in GeneralData.savedData.courseStatus; every read and write first checks that it is
    /// below that array's length.
    /// </summary>
    public int session { get; set; }
    public DataWeekCourse dataWeekItem { get; set; }
    public ScheduleDay day { get; set; }

    /// <summary>
    /// Set builds these from the time of day in the course's time text, placed on the day's date;
    /// they keep their default values when the time text is null or does not split into two parts.
    /// </summary>
    public DateTime dateTimeStart, dateTimeEnd;
    public string beacon;
    /// <summary>
    /// Minutes before dateTimeStart from which the label reads Starting Soon instead of Upcoming.
    /// </summary>
    public const double timeLeeway = 15;

    public SpeakerItem speakerPrefab;
    public List<SpeakerItem> speakers = new List<SpeakerItem>();

    public GameObject quiz;
    public bool testSurvey;

    void Update()
    {
        if (dataWeekItem != null)
        {
            // The Hall of Fame entry has no time or status, so it skips all of this and keeps the
            // overlay state that Set gave it.
            if (dataWeekItem.name != "Hall of Fame")
            {
                // set the status, based on the local values
                bool surveyState = false;
                bool completeState = false;

                switch (dataWeekItem.status)
                {
                    // A validated course shows the survey object as a quiz only when the session
                    // has a saved slot, a survey with an ending exists, and the end time has
                    // passed.
                    case statusValidated:
                        if (GeneralData.savedData.courseStatus != null)
                        {
                            if (session < GeneralData.savedData.courseStatus.Length)
                            {
                                // if there is a survey
                                // and it has reached after the end time
                                // -- display the quiz
                                if (survey && GameDataJSON_Data.data.dataWeek.survey != null && GameDataJSON_Data.data.dataWeek.survey.ending != null && CompareTime(dateTimeEnd) > 0)
                                {
                                    surveyState = true;
                                    buttonText.text = "Play Quiz";
                                }

                            }
                        }
                        break;
                    // A completed course offers the survey straight away, with the course name
                    // filled in.
                    case statusCompleted:
                        surveyState = true;
                        surveyCourseName.text = dataWeekItem.name;
                        buttonText.text = "Take Survey";
                        break;
                    case statusSurveyed:
                        completeState = true;
                        break;
                    default:
                        break;
                }


                // For a 10:00-11:00 session today: at 09:30 the label is Upcoming, at 09:50 the
                // lead check (09:45) passes but the start has not, so it is Starting Soon, at
                // 10:30 it is In Progress, and at 11:05 it is Finished; a day before today always
                // reads Upcoming and a past day always reads Finished.
                if (CompareTime(dateTimeEnd) > 0)
                {
                    courseStatus.text = "Finished";
                }
                else if (CompareTime(dateTimeStart.Subtract(TimeSpan.FromMinutes(timeLeeway))) > 0)
                {
                    if (CompareTime(dateTimeStart) < 0)
                        courseStatus.text = "Starting Soon";
                    else
                        courseStatus.text = "In Progress";
                }
                else
                {
                    courseStatus.text = "Upcoming";
                }
                // The status is mirrored into the saved array every frame, so a status changed
                // directly on dataWeekItem is also stored.
                if (GeneralData.savedData.courseStatus != null && session < GeneralData.savedData.courseStatus.Length)
                {
                    GeneralData.savedData.courseStatus[session] = dataWeekItem.status;
                }
                // SetActive is called only when the wanted state differs from the current one.
                if (surveyState != survey.activeSelf)
                {
                    survey.SetActive(surveyState);
                }
                if (completeState != complete.activeSelf)
                {
                    complete.SetActive(completeState);
                }
            }
        }
    }
    public GameObject leaderboard;

    public TextMeshProUGUI buttonText;
    /// <summary>
    /// Each copy of the prefab is kept in speakers and handed this item's transform; ScheduleList
    /// calls this before Set, which hides only the prefab, not these copies.
    /// </summary>
    public void AddSpeaker(DataWeekSpeaker speaker)
    {
        SpeakerItem newSpeaker = Instantiate(speakerPrefab);
        speakers.Add(newSpeaker);

        newSpeaker.AddSpeaker(speaker, transform);
        newSpeaker.gameObject.SetActive(true);
    }

    public void Set(ScheduleDay day, DataWeekCourse dataWeekItem, int session)
    {
        speakerPrefab.gameObject.SetActive(false);

        this.day = day;

        if (dataWeekItem.infoText != null)
        {
            // Rewrites the shared course record itself, so every later reader of infoText sees
            // line breaks instead of <cr> markers.
            dataWeekItem.infoText = dataWeekItem.infoText.Replace("<cr>", "\n");
        }
        gameObject.SetActive(true);

        if (survey) survey.SetActive(false);
        if (complete) complete.SetActive(false);
        if (hallOfFame)
        {
            if (dataWeekItem.name == "Hall of Fame")
                hallOfFame.SetActive(true);
            else
                hallOfFame.SetActive(false);
        }
        this.dataWeekItem = dataWeekItem;
        this.session = session;
        // A saved status for this session replaces whatever status the course record carried.
        if (GeneralData.savedData.courseStatus != null)
            if (session < GeneralData.savedData.courseStatus.Length)
                dataWeekItem.status = GeneralData.savedData.courseStatus[session];

        gameObject.name = dataWeekItem.name;

        // Set the texts.
        TextMeshProUGUI[] textMeshs = gameObject.GetComponentsInChildren<TextMeshProUGUI>(true);
        // Every child text named courseName, hidden ones included, gets the course name.
        foreach (TextMeshProUGUI t in textMeshs)
        {
            if (t.gameObject.name == "courseName")
                t.text = dataWeekItem.name;
        }

        courseLocation.text = dataWeekItem.location;
        if (dataWeekItem.time != null)
        {
            // Expects exactly one '-', as in "09:00-10:30"; any other count is logged and leaves
            // the times and the time text unchanged.
            string[] split = dataWeekItem.time.Split('-');
            if (split.Length != 2)
            {
                Debug.LogError("Time format incorrect: " + dataWeekItem.time);
            }
            else
            {
                // Only the time of day from each parse is kept and moved onto day.dateTime's date;
                // a failed parse leaves DateTime.MinValue, whose time of day is midnight.
                DateTime.TryParse(split[0], out dateTimeStart);
                DateTime.TryParse(split[1], out dateTimeEnd);

                TimeSpan ts = dateTimeStart.TimeOfDay;
                this.dateTimeStart = this.day.dateTime.Date + ts;

                ts = dateTimeEnd.TimeOfDay;
                this.dateTimeEnd = this.day.dateTime.Date + ts;

                courseTime.text = dateTimeStart.ToString("HH:mm") + " - " + dateTimeEnd.ToString("HH:mm");
            }

        }

        // Runs Update once so the labels and overlays are right before the first frame.
        Update();
    }

    /// <summary>
    /// Returns -1 while "when" is still ahead and 1 otherwise, never 0.
    /// </summary>
    public int CompareTime(DateTime when)
    {
        // A day after today is still ahead (-1); on today, when is ahead only until the clock
        // reaches it; any earlier day counts as passed (1), whatever when is.
        if (GeneralData.Instance.Now.Date < day.dateTime.Date)
            return -1;

        if (day.dateTime.Date == GeneralData.Instance.Now.Date && GeneralData.Instance.Now < when)
            return -1;

        return 1;
    }

    public void OnClickSurvey()
    {
        // The item registers itself with the welcome panel and sets the topic first; a validated
        // course then opens the quiz, and any other status opens the shared survey.
        GeneralData.Instance.panelContinueWelcome.scheduleItem = this;

        ComplianceGame.SetTopicByName(dataWeekItem.topic);
        QuizQuestionsData.SetTopicIndex(ComplianceGame.GetTopicIndex());

        if (dataWeekItem.status == statusValidated)
        {
            quiz.SetActive(true);
        }
        else
        {
            GeneralData.Instance.survey.gameObject.SetActive(true);
        }
    }

    public void OnClickHallOfFame()
    {
        GeneralData.Instance.panelContinueWelcome.scheduleItem = this;
        leaderboard.SetActive(true);
    }
    public void OnClickSession()
    {

        // ComplianceGame's topic is set first because its index is what QuizQuestionsData
        // receives.
        ComplianceGame.SetTopicByName(dataWeekItem.topic);
        QuizQuestionsData.SetTopicIndex(ComplianceGame.GetTopicIndex());
        GeneralData.Instance.panelContinueWelcome.OnClickSession(this);
    }

    public void SetStatus(string status)
    {
        // The new status is stored at the session slot when one exists, and Update acts on it in
        // the next frame.
        dataWeekItem.status = status;
        if (GeneralData.savedData.courseStatus != null)
            if (session < GeneralData.savedData.courseStatus.Length)
                GeneralData.savedData.courseStatus[session] = dataWeekItem.status;
    }

}
