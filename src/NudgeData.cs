using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Linq;

/// <summary>
/// Static scheduler for spaced-repetition questions. Every accessor reads or writes
/// GeneralData.savedData.nudge, so all of it falls back to defaults while no save data exists.
/// </summary>
public class NudgeData : MonoBehaviour
{
    #region Save Data

    /// <summary>
    /// Persistent state. Dates are kept as tick counts, and every one starts at DateTime.MinValue
    /// until it is first set.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        #region Serialized

        public int course;              // What course are we on?
        public int day;                 // What day are we on?
        public int daysMissed;          // Numbers of days we have missed this should be zero on game start
        public int table;               // what table we are viewing

        public System.Int64 _virtualDateTime;
        public System.Int64 _lastPlayedDateTime;
        public System.Int64 _nextPlayDateTime;
        public System.Int64 _startDateTime;
        public System.Int64 _weekDisplayDateTime;

        public QuestionList nudgeQuestions;                            // The list of questions to ask 
        public List<Course> courses;                                   // The day and start of all courses
        public List<List<QuizQuestionsGame.AnswerResult>> singleTopicStats;              // All Stats for a given topic

        #endregion

        public SaveData()
        {
            _virtualDateTime    = DateTime.MinValue.Ticks;
            _lastPlayedDateTime = DateTime.MinValue.Ticks;
            _nextPlayDateTime   = DateTime.MinValue.Ticks;
            _startDateTime      = DateTime.MinValue.Ticks;
            _weekDisplayDateTime= DateTime.MinValue.Ticks;

            nudgeQuestions      = new QuestionList();
            courses             = new List<Course>();
            singleTopicStats    = new List<List<QuizQuestionsGame.AnswerResult>>();
        }
    }
    

    [Serializable]
    public class Course
    {
        public int day;             // What day to start this course (From day 0)
        public int startIndex;      // The start question index Eg Question 0

        public Course(int day, int startIndex)
        {
            this.day            = day;
            this.startIndex     = startIndex;
        }
    }
    #endregion

    #region Question Data

    /// <summary>
    /// One scheduled question. day is the day it was last scheduled and repeat indexes repeatDays.
    /// A day of -1 means it has never been asked.
    /// </summary>
    [Serializable]
    public class Question
    {
        public uint ID;			    // The unique question ID of this question
        public int course;          // Which course is this part off
        public string courseID;
        public string courseName;   // The assigned course name based on the Quiz Server Course Name
        public string topicName;    // The assigned topic name based on the Quiz Server Course Name
        public int day;             // The day we asked / start date. -1 we haven't asked
        public int repeat;          // How many times we have asked this question by repeating

        #region overrides
        public Question(uint ID, int course, string courseID, string courseName, string topicName)
        {
            this.ID         = ID;
            this.course     = course;
            this.courseID   = courseID;
            this.courseName = courseName;
            this.topicName  = topicName;
            day             = -1;
            repeat          = 0;
        }

        /// <summary>
        /// Hashes on ID only while Equals also compares courseID. Equal questions still share a
        /// hash, so this stays consistent for lists and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)ID;
        }

        public static bool operator ==(Question a, Question b)
        {
            if ((object)a == null)
            {
                return (object)b == null;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Question a, Question b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Question q  = obj as Question;
            if ((object)q == null)
            {
                return false;
            }

            // Two courses may reuse the same ID, so courseID is part of identity.
            return (ID.Equals(q.ID)) && (courseID.Equals(q.courseID));
        }
        #endregion
    }

    /// <summary>
    /// A question lives in exactly one of available or asked. today only picks the current day's
    /// subset from asked.
    /// </summary>
    [Serializable]
    public class QuestionList
    {
        public List<Question> available = new List<Question>();
        public List<Question> asked = new List<Question>();
        public List<Question> today = new List<Question>();
    }
    #endregion

    #region Round Data - When the questions are asked back each other

    [Serializable]
    public class RoundGroup
    {
        public List<Question> questions = new List<Question>();
    }
    #endregion

    #region Repeat Days

    /// <summary>
    /// Days after the first ask at which a question comes back, indexed by repeat. A question asked
    /// on day 10 with repeat 2 returns on day 18.
    /// </summary>
    public static int[] repeatDays = new int[]
    {
            0, 1, 8, 15, 29, 57, 113, 225
    };
    #endregion

    #region DayTypes
    public enum DayType
    {
        ask,
        repeat,
        none
    };

    /// <summary>
    /// Indexed Monday (0) to Sunday (6) via DayToActualDay. Weekdays are ask days except Friday,
    /// which only repeats, and weekends are off.
    /// </summary>
    public static List<DayType> dayTypes = new List<DayType>
    {
         DayType.ask,
         DayType.ask,
         DayType.ask,
         DayType.ask,
         DayType.repeat,
         DayType.none,
         DayType.none
    };

    /// <summary>
    /// Same as dayTypes but Friday also asks. This is the default that QD_ExtraSettings is built
    /// with.
    /// </summary>
    public static List<DayType> dayTypesFriday = new List<DayType>
    {
         DayType.ask,
         DayType.ask,
         DayType.ask,
         DayType.ask,
         DayType.ask,
         DayType.none,
         DayType.none
    };
    #endregion

    public static int questionsPerRound     = 5;
    public static int maxQuestionTotal      = 40;
    public static int repeatQuestionIndex   = 0;
    public static int maxRounds             = 3;

    public static List<RoundGroup> currentRounds = new List<RoundGroup>();

    // Table Enums
    public enum TableType
    {
        total,
        lifetime,
        month,
        streak,
        week,
        length
    };

    public static int maxScoreIndex = 9;            // 10 Different values 0 - 9
    public static int scorePerAnswer = 25;          // All answers add 25 points ]

    public static string[] daysOfWeek = new string[]
    {
        "Mon",
        "Tue",
        "Wed",
        "Thu",
        "Fri",
        "Sat",
        "Sun"
    };

    public enum Day
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    };

    public const int maxQuestionsPerDay = 10;
    public const int week = 7;

    #region Date Helpers
    public static System.DateTime VirtualDateTime
    {
        // The date setters below all drop the time of day, so these values are always midnight.
        get { return (GeneralData.savedData.nudge != null) ? new DateTime(GeneralData.savedData.nudge._virtualDateTime) : DateTime.MinValue; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge._virtualDateTime = value.Date.Ticks;
            }
        }
    }

    public static System.DateTime NextPlayDateTime
    {
        get { return (GeneralData.savedData.nudge != null) ? new DateTime(GeneralData.savedData.nudge._nextPlayDateTime) : DateTime.MinValue; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge._nextPlayDateTime = value.Date.Ticks;
            }
        }
    }

    public static System.DateTime LastPlayedDateTime
    {
        get { return (GeneralData.savedData.nudge != null) ? new DateTime(GeneralData.savedData.nudge._lastPlayedDateTime) : DateTime.MinValue; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge._lastPlayedDateTime = value.Date.Ticks;
            }
        }
    }

    // The start of the week where the user completes - Displays the day he starts the week.
    public static System.DateTime WeekDisplayDateTime
    {
        get { return (GeneralData.savedData.nudge != null) ? new DateTime(GeneralData.savedData.nudge._weekDisplayDateTime) : DateTime.MinValue; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge._weekDisplayDateTime = value.Date.Ticks;
            }
        }
    }

    public static System.DateTime StartDateTime
    {
        get { return (GeneralData.savedData.nudge != null) ? new DateTime(GeneralData.savedData.nudge._startDateTime) : DateTime.MinValue; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge._startDateTime = value.Date.Ticks;
            }
        }
    }

    public static QuestionList questionList
    {
        get { return (GeneralData.savedData.nudge != null) ? GeneralData.savedData.nudge.nudgeQuestions : null; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge.nudgeQuestions = value;
            }
        }
    }

    public static int course
    {
        get { return (GeneralData.savedData.nudge != null) ? GeneralData.savedData.nudge.course : 0; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge.course = value;
            }
        }
    }

    public static List<Course> courses
    {
        get { return (GeneralData.savedData.nudge != null) ? GeneralData.savedData.nudge.courses : null; }
    }

    public static int day
    {
        get { return (GeneralData.savedData.nudge != null) ? GeneralData.savedData.nudge.day : 0; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge.day = value;
            }
        }
    }

    public static int daysMissed
    {
        get { return (GeneralData.savedData.nudge != null) ? GeneralData.savedData.nudge.daysMissed : 0; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge.daysMissed = value;
            }
        }
    }

    public static int Table
    {
        get { return 0; }
        set
        {
            if (GeneralData.savedData.nudge != null)
            {
                GeneralData.savedData.nudge.table = value;
            }
        }
    }

    // The day of the week converted to  mon(0) - sun(6)
    public static int DayToActualDay(int today)
    {
        // StartDateTime.DayOfWeek We can go back an extra week if we have already played today
        int startDateOfWeek = (StartDateTime.DayOfWeek == System.DayOfWeek.Sunday) ? (int)Day.Sunday : ((int)(StartDateTime.DayOfWeek) -1);
        return startDateOfWeek + today;
    }
    #endregion

    // Get the day type (What the next day is to play)
    public static DayType GetDayType()
    {
        // Has the day type been setup in the JSON Data?
        if (GameDataJSON_Data.data.quiz.extraSettings.dayTypes != null)
        {
            // Settings day types win over the built-in list. They must hold 7 entries, because the
            // index runs 0 to 6.
            return GameDataJSON_Data.data.quiz.extraSettings.dayTypes[DayToActualDay(day) % week];
        }
        
        // Default to Mon - Thu 
        return dayTypes[DayToActualDay(day) % week];
    }

    public static int MaxQuestionsPerDay
    {
        get { return GameDataJSON_Data.data.quiz.extraSettings.maxQuestionsPerDay;  }
        private set { }
    }

    public static bool IsNudgeMode()
    {
        return false;
    }

    /// <summary>
    /// Only a shuffle runs when create is false or all lists are empty. With questions already
    /// present it only refreshes the welcome panel.
    /// </summary>
    public static void CreateLists(bool create = true)
    {
        // Don't create a list if one already exists, we probably now have some questions.
        if (create == true && (questionList.available.Count != 0 || questionList.asked.Count != 0 || questionList.asked.Count != 0))
        {
            // If panel is open close it
            if (GeneralData.Instance.panelContinueWelcome.gameObject.activeSelf)
            {
                GeneralData.Instance.panelContinueWelcome.OnEnable();
            }
            return;
        }

        // Suffle the list
        if (questionList?.available != null)
        {
            // Swaps each slot with any slot. This randomises the order in which Ask takes new
            // questions.
            for (int t = 0; t < questionList.available.Count; t++)
            {
                int rand = UnityEngine.Random.Range(0, questionList.available.Count);
                Question tmp = questionList.available[t];
                questionList.available[t] = questionList.available[rand];
                questionList.available[rand] = tmp;
            }
        }
    }

    // Are we on 'course' that fits the quiz question given
    public static bool FindCourseInAvailable(string courseName, string topicName)
    {
        foreach (var question in questionList.available)
        {
            if ((question.courseName == courseName) &&
                (question.topicName == topicName) &&
                (question.day != -1))
            {
                return true;
            }
        }

        return false;
    }
    
    // Based on today what questions should we play today
    public static bool QuestionPlayable(Question question, int today )
    {
        int dayDiff = today - question.day;

        if (question.repeat < NudgeData.repeatDays.Length - 1)
        {
            // Play question at the next repeat period
            if (dayDiff == NudgeData.repeatDays[question.repeat])
            {
                return true;
            }
        }
        else
        {
            // We are on the last repeat period
            // Repeat the question periodically as we don't have any more repeat periods
            if (dayDiff >= NudgeData.repeatDays[question.repeat])
            {
                int r = ((dayDiff) % (NudgeData.repeatDays[question.repeat]-1));

                if (r == 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds today's list and rounds. Due repeats come first, then repeats from missed days,
    /// then new questions, capped at MaxQuestionsPerDay.
    /// </summary>
    public static void GetTodaysQuestions(int today)
    {
        // Setup rounds for today (Removed Asked and Played questions below).        
        questionList.today.Clear();
        currentRounds.Clear();

        if(NudgeData.GetDayType() == NudgeData.DayType.none)
        {
            return; // Don't give the the next questions or play they
        }

        // Just to make sure we are playing what the day type says
        if (daysMissed < 0)
        {
            return;
        }

        // Repeat the questions we played
        foreach (Question question in questionList.asked)
        {
            if (NudgeData.QuestionPlayable(question, today))
            {
                if (questionList.today.Count < NudgeData.MaxQuestionsPerDay)
                {
                    questionList.today.Add(question);
                }
            }
        }

        // We have missed some days lets try to play questions we missed.
        for(int day = 1; day <= daysMissed && questionList.today.Count < NudgeData.MaxQuestionsPerDay; day++)
        {
            // Walks backwards because first-time questions are removed from asked during the loop.
            for (int q = questionList.asked.Count - 1; q >= 0 && questionList.today.Count < NudgeData.MaxQuestionsPerDay; q--)
            {
                Question question = questionList.asked[q];

                // Play the question within the history
                if (NudgeData.QuestionPlayable(question, today - day))
                {
                    // Move first time questions back into available
                    if (question.repeat == 0)
                    {
                        questionList.asked.Remove(question);
                        questionList.available.Add(question);
                    }
                    else
                    {
                        // Update the Questions Day to when we asked it
                        question.day += day;
                        questionList.today.Add(question);
                    }
                }
            }
        }


        // Add any new Questions we have not asked
        if (NudgeData.GetDayType() == NudgeData.DayType.ask)
        {
            // Fills up to questionsPerRound new questions minus any already asked today. Two asked
            // today leaves room for 3 more.
            int questions = NudgeData.questionsPerRound;

            // We only need to ask 5 questions if we have not asked any today
            foreach (Question question in questionList.asked)
            {
                if (question.day == today)
                {
                    questions--;
                }
            }

            for (; questions > 0 && questionList.available.Count > 0 && questionList.today.Count < NudgeData.MaxQuestionsPerDay; questions--)
            {
                var question = NudgeData.Ask(today);
                if (question != null)
                {
                    // Update the Questions Day to when we asked it
                    questionList.today.Add(question);
                }
            }
        }

        CreateRoundsToday();
    }

    public static int QuestionsToday()
    {
        return questionList.today.Count;
    }

    // Splits todays questions into evenly distributed rounds depending on the number of questions we should play that day
    public static void CreateRoundsToday()
    {
        int numberOfRounds = NudgeData.maxRounds;
        int totalQuestions = questionList.today.Count;
        int questionsPerRound = totalQuestions;

        if (totalQuestions <= NudgeData.questionsPerRound)
        {
            numberOfRounds = 1;
        }
        else if (totalQuestions <= NudgeData.questionsPerRound * 2)
        {
            numberOfRounds = 2;
        }
        else
        {
            numberOfRounds = 3;
        }

        questionsPerRound = questionsPerRound / numberOfRounds;
        currentRounds.Clear();
        // Reverse order puts the newest additions, the new questions, in the first round.
        int q = questionList.today.Count - 1; // Start from the back as we will be asking them in the reverse order
        while (currentRounds.Count < numberOfRounds && questionList.today.Count > 0)
        {
            RoundGroup round = new RoundGroup();
            while (q >= 0)
            {
                round.questions.Add(questionList.today[q]);
                q--;

                // Move on to the next round if we have filled this one up but not last round
                // Last round will contain the rest of the questions
                if (round.questions.Count >= questionsPerRound && currentRounds.Count < (numberOfRounds - 1))
                {
                    break;
                }
            }

            // Add round even if it only has one question
            currentRounds.Add(round);
        }
    }

    /// <summary>
    /// Moves the simulated date and recomputes day. A fractional value is passed to AddDays as
    /// given.
    /// </summary>
    public static void IncrementDay(float days = 1)
    {
        VirtualDateTime = VirtualDateTime.AddDays(days);
        NudgeData.SetDay();
    }

    public static void SetDay()
    {
        // Whole days since StartDateTime. Both dates are midnight, so the difference is exact.
        day = (VirtualDateTime.Date - StartDateTime.Date).Days;
    }

    /// <summary>
    /// Works out the next day with questions by running the schedule forward on the live data, then
    /// reloading the saved copy. Only NextPlayDateTime survives, so the restore must come before it
    /// is set.
    /// </summary>
    public static void GetNextPlayDate()
    {
        DateTime startVirtualTime = VirtualDateTime;

        // Save the start data so it can be restored afterwards.
        GeneralData.SaveNudgeData();

        int questions = 0;
        bool noQuestionsLeft = false;

        DateTime lastDTime = VirtualDateTime;
        do
        {
            do
            {
                // Increment Day to the next day    
                NudgeData.IncrementDay();
                questions = 0;

                if (GetDayType() != NudgeData.DayType.none)
                {
                    // Simulates each day as a single fresh day, so GetTodaysQuestions also looks
                    // back one day for missed repeats.
                    daysMissed = 1;
                    // Try get the next questions
                    GetTodaysQuestions(GeneralData.savedData.nudge.day);
                    questions = NudgeData.QuestionsToday();

                    // No Questions Left Quit
                    if ((questions == 0) && (NudgeData.questionList.available.Count == 0) && (NudgeData.questionList.asked.Count == 0))
                    {
                        noQuestionsLeft = true;
                        break;
                    }
                }

                // After ten years without a play day start again as a new player
                var daysDifference = (VirtualDateTime - lastDTime).Days;
                // 3650 days guards the loop from running forever. When hit, it wipes the save and
                // returns before the restore, so the start date is not reloaded.
                if (daysDifference >= 3650)
                {
                    GeneralData.savedData.nudge = new NudgeData.SaveData();
                    GeneralData.Instance.signInScript.GotoPanel_NewPlayer();
                    return;
                }

                // Repeat until we are on an action day with questions
            } while ((GetDayType() == NudgeData.DayType.none) || (questions == 0));

            // If the day Type is repeat, no matter how many questions are left repeat until asked. New questions are added only on ask days.
        } while (!noQuestionsLeft && (GetDayType() == NudgeData.DayType.repeat) && (questions == 0));
         
        // Save the date we are playing next
        DateTime nextPlayDateTime = VirtualDateTime;

        // Restore data
        NudgeData.VirtualDateTime       = startVirtualTime;
        // Restore the user data so it looks like nothing happened
        GeneralData.LoadNudgeData();
        NudgeData.NextPlayDateTime      = nextPlayDateTime;
    }

    /// <summary>
    /// Returns whether the current course has no unasked questions left. If so, it moves course on
    /// once the next course's start day is reached, so calling it can change course.
    /// </summary>
    public static bool AllAsked()
    {
        // Are there any questions from this course left.
        foreach (var question in questionList.available)
        {
            if ((question.course == course) && (question.day == -1))
            {
                return false;
            }
        }

        // All questions from this course have been askend, move onto the next course
        if ((course < courses.Count - 1) && (day >= courses[course + 1].day))
        {
            course++;           
        }

        return true;   
    }

	/// <summary>
	/// Takes one question and moves it from available to asked. An unasked question from the
	/// current course is preferred, then any question from this or an earlier course not set for
	/// today. It returns null if none fit.
	/// </summary>
	private static Question Ask(int today)
	{
		if (questionList.available.Count > 0)
		{
            AllAsked();

			// Go through the available questions to ask a question that is part of the current course
			foreach (Question question in questionList.available)
			{
				if ((question.course == course) && (question.day == -1))
				{
					question.day = today;
                    question.repeat = 0;
                    questionList.asked.Add(question);
					// Removing inside foreach is only allowed because the method returns straight
					// away.
					questionList.available.Remove(question);
					return question;
				}
			}

            // No more available question good some more from the 
            // Go through the available questions to ask earlier and not today
			foreach (Question question in questionList.available)
			{
				if ((question.course <= course) && (question.day != today))
				{
					question.day = today;
					questionList.asked.Add(question);
					questionList.available.Remove(question);
					return question;
				}
			}
		}

        return null;
	}

    /// <summary>
    /// Undoes the given day: every question scheduled that day goes back to available with its
    /// repeats reset. It iterates backwards because it removes as it goes.
    /// </summary>
    public static void RemoveRound(int today)
    {
        for(int ask = questionList.asked.Count - 1; ask >= 0; ask-- )
        {
            if (questionList.asked[ask].day == today)
            {
                Question question = questionList.asked[ask];
                questionList.asked.Remove(question);
                questionList.available.Add(question);
                question.repeat = 0;
            }
        }
    }

    /// <summary>
    /// Points rise with repeats: scorePerAnswer (25) per step, with repeat capped at 9, so 25 to 250.
    /// </summary>
    public static int AnswerScore(Question question)
    {
        int score = 0;
        int rep = 0;

        rep = question.repeat;
        if (rep > NudgeData.maxScoreIndex)
        {
            rep = NudgeData.maxScoreIndex;
        }

        score = scorePerAnswer * (rep + 1); // So that the values here is the same as in Data
        return score;
    }

    /// <summary>
    /// Correct answers score the full value and advance the repeat period up to the last. Wrong
    /// answers score 0 and send the question back to available with repeat reset.
    /// </summary>
    public static int Answered(Question question, out int maxScore, bool correct)
	{
        int score = 0;
        maxScore = AnswerScore(question);

        if (correct)
        {
		    score = maxScore;

            // Move on to the next repeat period
            if (question.repeat < (NudgeData.repeatDays.Length - 1))
            {
                question.repeat++;
            }
        }
        else
        {
            score = 0;
            questionList.asked.Remove(question);        // Remove question, 
            questionList.available.Add(question);       // brought back immediately
            question.repeat = 0;
        }

        // Doubled after the score is taken, so a correct first answer of 25 reports 25 out of 50.
        maxScore *= 2;                      // Max score is double the score if you get it right the first time
		return score;
	}

    public static string GetQuestionGUID(int round)
    {
        return String.Empty;
    }

    /**
	 We don't store a pointer to question.today in with currentRounds so we need to work this out.
	*/


    public static Question GetQuestion(int round)
	{
        // Get the Question from currentRounds.
		Question questionToFind = currentRounds[round].questions[repeatQuestionIndex];

        // Find the Question in todays questions list
        foreach (Question question in questionList.today)
		{
			if (questionToFind.ID == question.ID && questionToFind.courseID == question.courseID)
			{
				return question;
			}
		}

        Debug.LogError("Round question is not in list questionList.today");
		return null;
	}

    #region Helpers
    public static string DayOfWeek(int today)
    {
        return daysOfWeek[DayToActualDay(today) % week];
    }

    #endregion
}
