/*
 * Describes quiz content and course settings: a topic holds media and rounds, each round holds
 * question groups, and each group holds alternative questions with correct and wrong answers.
 * Question methods read both the current correct/wrong fields and the older combined answers list,
 * and rewrite question and answer text in place for placeholders and ligatures. The extra settings
 * carry nudge options (day types, a daily question cap), and NudgeData reads these through the
 * global game data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

[Serializable]
public class Answer_Explain
{
	public string answer;
	public string explain;
	public bool partial;
}

[Serializable]
public class QD_Question
{
	public enum Type
	{
		Undefined,
		TrueFalse,
		SingleAnswer,
		MultiAnswer1,
		MultiAnswer2,
		MultiAnswer3,
		MultiAnswer4
	}

	public uint uniqueID;

	// Used to say this is probably explained in the course.
	public bool problemQuestion;

	public string question;
	public string fmvURL;

	// highlighted text in the question
	public string context;
	public int numberCorrect; // Number of answers we have to highlight

	public Answer_Explain correct;
	public List<Answer_Explain> wrong = new List<Answer_Explain>();

	// Old depricated - answers is not used in the QuizServer any more
	public List<Answer_Explain> answers = new List<Answer_Explain>();
	public Type type;

	public List<string> hints = new List<string>();

	// ugly hack....
	static private readonly string customerNameReplace = "%CUSTOMER%";
	/// <summary>
	/// Like the customer token above, this is replaced in the question and in every answer text by
	/// SearchAndReplaceInQuestiosn, called from CustomerName and DomainName.
	/// </summary>
	static private readonly string domainNameReplace = "%DOMAIN%";

	/// <summary>
	/// Prefers the correct field. When that is empty it falls back to the first entry of the older
	/// answers list, where the correct answer comes first; without one it returns the empty correct
	/// field, so that an edit of it is kept.
	/// </summary>
	public Answer_Explain GetCorrectAnswer()
	{
		if ((correct != null) && (correct.answer != null) && (correct.answer != string.Empty))
		{
		  return correct;
		}

		if ((answers != null) && (answers.Count > 0) && (answers[0] != null))
		{
			return answers[0];
		};

		// A new, unattached instance is returned when correct is null, so callers never get null
		// here.
		return (correct != null) ? correct : new Answer_Explain();
	}

	public Answer_Explain GetWrongAnswer(int nIndex)
	{
		if ((wrong != null) && (wrong.Count > 0))
		{
			// The wrong list holds only wrong answers, so the index maps directly.
			return wrong[nIndex];
		}

		// Slot 0 of the older answers list is the correct answer, so wrong answer 0 is read from
		// answers[1].
		return answers[nIndex + 1];
	}

	// count how many non-nun strings there are
	public int GetNumberOfAnswers()
	{
		if ((wrong != null) && (wrong.Count > 0))
		{
            // With round one questions enabled, every wrong entry counts plus one for the correct
            // answer: 3 wrong entries give 4.
            if (!QuizQuestionsData.NoRoundOneQuestions())
            {
                return wrong.Count + 1;
            }
            else 
            {
                // Otherwise entries with empty answer text are skipped: wrong answers "A", "", "B"
                // give 1 + 2 = 3.
                int count = 1;
                foreach (var item in wrong)
                {
                    if(item.answer != string.Empty)
                    {
                        count += 1;
                    }
                }
                return count;
            }
		}

		// The older list already includes the correct answer, so nothing is added for it.
		int nCount = 0;
		foreach (var a in answers)
		{
			if (a.answer != string.Empty)
				nCount++;
		}

		return nCount;
	}

	public void SearchAndReplaceInQuestiosn(string search, string replace)
	{
		question = question.Replace(search, replace);
		// The correct answer is only touched when it has text, matching GetCorrectAnswer, which
		// otherwise falls back to the older answers list.
		if ((correct != null) && (correct.answer != null) && (correct.answer != string.Empty))
		{
			correct.answer = correct.answer.Replace(search, replace);
		}

		foreach (var a in wrong)
		{
			a.answer = a.answer.Replace(search, replace);
		}

		if (answers != null)
		{
			foreach (var a in answers)
			{
				a.answer = a.answer.Replace(search, replace);
			}
		}
	}

	public void CustomerName(string customerName)
	{
		SearchAndReplaceInQuestiosn(customerNameReplace, customerName);
	}

	public void DomainName()
	{
		// The domain is read from the global game data at call time, so that data must be loaded
		// first.
		SearchAndReplaceInQuestiosn(domainNameReplace, GameDataJSON_Data.data.customer_domain_name);
	}

	public string ReplaceLigature(string text)
	{
		// Compatibility decomposition splits ligatures into separate letters, and recomposition
		// then rejoins letters with their accents, so an accented letter stays a single character.
		text = text.Normalize(System.Text.NormalizationForm.FormKD);
		text = text.Normalize(System.Text.NormalizationForm.FormKC);

		return text;
	}

	public void ReplaceLigatures()
	{
		question = ReplaceLigature(question);
		if ((correct != null) && (correct.answer != null) && (correct.answer != string.Empty))
		{
			correct.answer = ReplaceLigature(correct.answer);
		}

		foreach (var a in wrong)
		{
			a.answer = ReplaceLigature(a.answer);
		}

		// depricated - not used on QuizServer
		if (answers != null)
		{
			foreach (var a in answers)
			{
				a.answer = ReplaceLigature(a.answer);
			}
		}
	}
}

[Serializable]
public class QuestionGroup
{
	public uint questionID;
	public bool requiredQuestion;
	/// <summary>
	/// Alternative versions of the same question slot; all of them are counted by
	/// CountQuestionsIncludingAlts.
	/// </summary>
	public List<QD_Question> question = new List<QD_Question>();
}

[Serializable]
public class Round
{
	public List<QuestionGroup> questionGroup = new List<QuestionGroup>();

	// Count all the required questions
	public int CountRequiredQuestions()
	{
		int count = 0;
		foreach(QuestionGroup q in questionGroup)
		{
			if(q.requiredQuestion == true)
			{
				count = count + 1;
			}
		}
		return count;
	}

	// Count all the questions - includes alternative types
	public int CountQuestionsIncludingAlts()
	{
		int count = 0;
		foreach(QuestionGroup q in questionGroup)
		{
		    // Each group adds all its alternatives: groups holding 2 and 3 questions give 5.
		    count = count + q.question.Count;
		}
		return count;
	}
}

[Serializable]
public class QD_Topic
{
	/// <summary>
	/// Defaults to uint.MaxValue, so a topic that arrives without an ID does not match topic 0 in
	/// IsTopicValid.
	/// </summary>
	public uint topicID = uint.MaxValue;
	public string heading;
	public int round1PassPercent;
	public int round2PassPercent = 60;
    public int nudgeDelay = -1;
	public QD_MediaAsset[] mediaAssets = new QD_MediaAsset[0];
	public Round[] round = new Round[0];
}

[Serializable]
public class QD_MediaAsset
{
	public string video_download_url;
	public string video_download_url_md5;
	public string video_download_HQ_url;
	public string video_download_HQ_md5;
	public string video_stream_url;
	public string video_stream_url_md5;

	public string subtitles_url;
	public string subtitles_url_md5;

	public int video_download_url_length;
	public int video_download_HQ_length;

	public string pdf_url;

	bool useHQ()
	{
		return false;
	}

	/// <summary>
	/// useHQ returns false, so these three properties return the standard download URL, length and
	/// checksum.
	/// </summary>
	public string video_url  { get { return (this.useHQ() == true) ? video_download_HQ_url : video_download_url;         } }
	public int    Video_url_length { get { return (this.useHQ() == true) ? video_download_HQ_length : video_download_url_length; } }
	public string Video_md5 { get { return (this.useHQ() == true) ? video_download_HQ_md5 : video_download_url_md5; } }
}

[Serializable]
public class QD_NudgeMediaAsset
{
	public string topic;

	public string video_normal_url;
	public string video_wide_url;

	public string subtitles_url;

	public string pdf_url;
}

[Serializable]
public class QD_ExtraSettings
{
    [Serializable]
    public class MinigameExtras
    {
        public string name;
        public string url;
    }

    public string courseName;
    public string courseBlurb;
    public bool noRoundOne;
    public MinigameExtras[] minigameExtras;
    public int nudgeDelay = 28;
    /// <summary>
    /// Defaults to the NudgeData constant of 10 questions a day.
    /// </summary>
    public int maxQuestionsPerDay                       = NudgeData.maxQuestionsPerDay;
    public List<NudgeData.DayType> dayTypes             = new List<NudgeData.DayType>();

    public QD_ExtraSettings(string courseName, bool noRoundOne, int nudgeDelay, int maxQuestionsPerDay = NudgeData.maxQuestionsPerDay, List<NudgeData.DayType> dayTypes = null)
    {
        this.courseName = courseName;
        this.noRoundOne = noRoundOne;
        this.nudgeDelay = nudgeDelay;
        // Assigned as given, replacing the field's empty list; a null here makes
        // NudgeData.GetDayType use its own built-in weekly table.
        this.dayTypes = dayTypes;
        this.maxQuestionsPerDay = maxQuestionsPerDay;
        
        // The course name is only registered with the translator when it has text and a translator
        // instance exists.
        if ((courseName != null) && (courseName != String.Empty) && (translate.instance != null))
        {
            translate.instance.ChangeString("Course Name", courseName);
        }
    }
}

[Serializable]
public class QD_Topics
{
	public Survey.SurveyData.SurveyDataData survey;
    public Branding branding                = new Branding();
	public QD_NudgeMediaAsset[] mediaAssets = new QD_NudgeMediaAsset[0];
    /// <summary>
    /// The default passes NudgeData.dayTypesFriday, giving five ask days then two none days, unless
    /// the data supplies its own list.
    /// </summary>
    public QD_ExtraSettings extraSettings = new QD_ExtraSettings(String.Empty, false, 28, NudgeData.maxQuestionsPerDay, NudgeData.dayTypesFriday);
    public List<QD_Topic> topic             = new List<QD_Topic>();

	public int NumberOfTopics()
	{
		return topic.Count;
	}

	public bool IsTopicValid(uint topicID)
	{
		foreach (var t in topic)
		{
			if (t.topicID == topicID)
			{
				return true;
			}
		}

		return false;
	}

	public int CountQuestionsIncludingAlts(Round r)
	{
		// Same count as Round.CountQuestionsIncludingAlts, taken for a round passed in.
		int count = 0;
		foreach(QuestionGroup q in r.questionGroup)
		{
		  count = count + q.question.Count;
		}
		return count;
	}

	public void DebugReport(string filename, bool verbose)
	{
	}

}
