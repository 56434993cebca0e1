/*
 * Fills one row of an end-of-topic results table, in which each child EndOfTopicQuestion is a
 * question slot addressed by index. The owner first collects the slots with OnEnable and hides the
 * unused ones with Questions. It then calls SetTick once for each answered question, and
 * SetTotalScore when the row is complete. The divider and bottom pieces show only when the quiz's
 * extra settings set noRoundOne.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndofTopic_scoreRow : MonoBehaviour
{
	public Image icon;

	public Image backgroundBar;

	public TextMeshProUGUI totalScore;

	public GameObject particleEffectScore;

	public GameObject rowDivider;

	public GameObject rowBottom;

	public Color correctColor;

	public Color incorrectColor;

	/// <summary>
	/// OnEnable fills this list in hierarchy order, inactive children included, so slot i is the
	/// i-th EndOfTopicQuestion found; every other method indexes into it and needs OnEnable to have
	/// run first.
	/// </summary>
	public List<EndOfTopicQuestion> questions { get; private set; }

	public void OnEnable()
	{
		this.questions = base.GetComponentsInChildren<EndOfTopicQuestion>(true).ToList<EndOfTopicQuestion>();
	}

	public void Disable(int index)
	{
		this.questions[index].gameObject.SetActive(false);
	}

	public void Questions(int maxQuestions)
	{
		if (this.rowDivider)
		{
			this.rowDivider.SetActive(GameDataJSON_Data.data.quiz.extraSettings != null && GameDataJSON_Data.data.quiz.extraSettings.noRoundOne);
		}
		if (this.rowBottom)
		{
			this.rowBottom.SetActive(GameDataJSON_Data.data.quiz.extraSettings != null && GameDataJSON_Data.data.quiz.extraSettings.noRoundOne);
		}
		// Slots from maxQuestions onward are hidden: with maxQuestions 3 and five slots, slots 0
		// to 2 show and slots 3 and 4 hide.
		for (int i = 0; i < this.questions.Count; i++)
		{
			this.questions[i].gameObject.SetActive(i < maxQuestions);
		}
	}

	public void SetAllScoresToEmpty()
	{
		foreach (EndOfTopicQuestion endOfTopicQuestion in this.questions)
		{
		}
		if (this.totalScore)
		{
			this.totalScore.text = string.Empty;
		}
	}

	public void SetBarColour(Color colour)
	{
		this.backgroundBar.color = colour;
	}

	public void SetIcon(Sprite sprite)
	{
		if (this.icon != null)
		{
			this.icon.sprite = sprite;
		}
	}

	/// <summary>
	/// Does nothing when index is past the last slot; the slot label is the index plus one, so
	/// index 0 shows 01.
	/// </summary>
	public void SetTick(QuizQuestionsGame.AnswerResult questionResult, int score, int bonus, int bonusTime, int index)
	{
		if (index < this.questions.Count)
		{
			EndOfTopicQuestion endOfTopicQuestion = this.questions[index];
			endOfTopicQuestion.question.text = (index + 1).ToString("00");
			Color color = Color.white;
			if (questionResult.type == QuizQuestionsGame.AnswerResultType.CORRECT)
			{
				endOfTopicQuestion.correct.text = "CORRRECT";
				endOfTopicQuestion.correct.color = this.correctColor;
			}
			else
			{
				endOfTopicQuestion.correct.text = "INCORRRECT";
				endOfTopicQuestion.correct.color = this.incorrectColor;
				color = this.incorrectColor;
			}
			endOfTopicQuestion.points.text = score.ToString("000");
			// Divides bonusTime by the first timeAddScore of round 1, inverts the result and
			// scales it by the question timeout: with bonusTime 50, a base of 100 and a 20 second
			// timeout, 1 - 0.5 = 0.5, times 20 gives 10, shown as 10:00.
			float seconds = (float)bonusTime / (float)ScoreSystem.scoreValues.round[1].timeAddScore[0];
			seconds = 1f - seconds;
			seconds *= GameDataJSON_Data.data.quiz_question_timeout;
			// Shows whole seconds, then hundredths: 7.25 gives 07, and 725 - 700 = 25, so 07:25.
			endOfTopicQuestion.time.text = Mathf.Floor(seconds).ToString("00") + ":" + (seconds * 100f - Mathf.Floor(seconds) * 100f).ToString("00");
			endOfTopicQuestion.bonus.text = bonus.ToString("000");
			endOfTopicQuestion.total.text = (score + bonus).ToString("000");
		}
	}

	public void SetTotalScore(string text)
	{
		if (this.totalScore)
		{
			this.totalScore.text = text;
		}
		if (this.particleEffectScore != null)
		{
			this.particleEffectScore.SetActive(true);
		}
	}
}
