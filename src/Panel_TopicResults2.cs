/*
 * Fills the end-of-topic results panel each time it is enabled. It sizes each round row to that
 * round's question count, loads the stored answers and scores them all at once rather than over
 * time. HandleScoreDiscs walks the current row's answers and hands each one to HandleDisc, which
 * plays a sound chosen by the sign of the score, fills the row slot and adds to the per-row and
 * overall totals. Update copies the running totals into the three summary texts every frame.
 * scoreDiscRow is set to 0 and nothing here changes it, so only the first row is scored.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Panel_TopicResults2 : IntroPanel
{
	public float nextTime;

	private int scoreDiscCount;

	private int scoreDiscRow;

	private int starStateCount;

	/// <summary>
	/// Holds the running score for each row, indexed like roundRow; it becomes the row total once
	/// all of that row's answers are handled.
	/// </summary>
	private int[] scoreRow;

	public AudioSource audioSource;

	public AudioClip audioCorrect;

	public AudioClip audioNeutral;

	public AudioClip audioWrong;

	public TextMeshProUGUI title;

	public TextMeshProUGUI texTotalPoints;

	public TextMeshProUGUI texTotalBonus;

	public TextMeshProUGUI texTotalScore;

	private int totalPoints;

	private int totalScore;

	private int totalBonus;

	public EndofTopic_scoreRow[] roundRow = new EndofTopic_scoreRow[3];

	/// <summary>
	/// Holds one answer list per row; entry 0 holds the stored answers of topic round 1, and the
	/// row 2 path in HandleScoreDiscs also reads entry 1.
	/// </summary>
	public List<List<QuizQuestionsGame.AnswerResult>> answersInfo = new List<List<QuizQuestionsGame.AnswerResult>>();

	public bool scoreDiscIntro = true;

	private void OnEnable()
	{
		GeneralData.WriteAndSavePlayerPrefs("Topic_Results2");
		base.OnEnable();
		this.title.text = GeneralData.GetLastCompletedTopic();
		for (int i = 0; i < this.roundRow.Length; i++)
		{
			if (this.roundRow[i] != null)
			{
				// Starts from the per-round maximum and lowers it to the round's question count
				// when there are fewer questions: a maximum of 10 with 6 questions shows 6 slots.
				int maxQuestions = QuizQuestionsData.MaxQuestionsPerRound;
				// Row i shows round i + 1: round[0] is unused.
				if (i + 1 < QuizQuestionsData.GetCurrentTopic().round.Length)
				{
					if (QuizQuestionsData.GetCurrentTopic().round[i + 1].questionGroup.Count < maxQuestions)
					{
						maxQuestions = QuizQuestionsData.GetCurrentTopic().round[i + 1].questionGroup.Count;
					}
				}
				else if (QuizQuestionsData.GetCurrentTopic().round[i - 1].questionGroup.Count < maxQuestions)
				{
					maxQuestions = QuizQuestionsData.GetCurrentTopic().round[i - 1].questionGroup.Count;
				}
				this.roundRow[i].gameObject.SetActive(true);
				// Called directly because SetActive(true) on a row that is already active does not
				// fire OnEnable again, and Questions and SetTick need the slot list collected.
				this.roundRow[i].OnEnable();
				this.roundRow[i].SetAllScoresToEmpty();
				this.roundRow[i].Questions(maxQuestions);
			}
		}
		this.answersInfo = new List<List<QuizQuestionsGame.AnswerResult>>();
		this.answersInfo.Add(GeneralData.ScoreEntry_GetTopicAnswersInfo(1));
		this.scoreDiscIntro = true;
		this.nextTime = 0f;
		this.scoreDiscCount = 0;
		this.scoreDiscRow = 0;
		this.scoreRow = new int[this.roundRow.Length];
		this.nextObject = this.GetNextPanel();
		ServerDataSender.AddPlayerSession();
		this.totalPoints = 0;
		this.totalBonus = 0;
		// The overall total starts at 500 rather than 0, so every answer's points and bonus are
		// added on top of that base.
		this.totalScore = 500;
		this.HandleScoreDiscs();
	}

	private int GetScoreValue(int round, QuizQuestionsGame.AnswerResultType type)
	{
		// Row i shows round i + 1, so its answers are scored with that round's values.
		round++;
		switch (type)
		{
		case QuizQuestionsGame.AnswerResultType.CORRECT:
			return ScoreSystem.scoreValues.round[round].correct;
		case QuizQuestionsGame.AnswerResultType.WRONG:
			return ScoreSystem.scoreValues.round[round].incorrect;
		case QuizQuestionsGame.AnswerResultType.OUTOFTIME:
			return ScoreSystem.scoreValues.round[round].timeout;
		case QuizQuestionsGame.AnswerResultType.PARTIAL:
			return ScoreSystem.scoreValues.round[round].partial;
		default:
			break;
		}
		// Result types without a case score 0.
		return 0;
	}

	private void HandleScoreDiscs()
	{
		// A null answer list leaves the row blank, and no row total is set.
		List<QuizQuestionsGame.AnswerResult> answerResultList = this.answersInfo[this.scoreDiscRow];
		if (answerResultList != null)
		{
			this.scoreDiscCount = 0;
			while (this.scoreDiscCount < answerResultList.Count)
			{
				switch (this.scoreDiscRow)
				{
				case 0:
				case 1:
					if (this.scoreDiscCount < answerResultList.Count)
					{
						this.HandleDisc(answerResultList[this.scoreDiscCount], this.scoreDiscCount);
					}
					break;
				// Outside nudge mode, row 2 holds only the answers that were not correct in entry
				// 1, so the n-th answer here goes to the slot of the n-th non-correct answer
				// there: with entry 1 as correct, wrong, correct, wrong, disc 0 goes to slot 1 and
				// disc 1 to slot 3.
				case 2:
					if (this.scoreDiscCount < answerResultList.Count)
					{
						if (!NudgeData.IsNudgeMode())
						{
							int wrongIndex = -1;
							for (int i = 0; i < this.answersInfo[1].Count; i++)
							{
								if (this.answersInfo[1][i].type != QuizQuestionsGame.AnswerResultType.CORRECT)
								{
									wrongIndex++;
								}
								if (wrongIndex == this.scoreDiscCount)
								{
									this.HandleDisc(answerResultList[this.scoreDiscCount], i);
									break;
								}
							}
						}
						else
						{
							// In nudge mode, answers fill the slots in order.
							this.HandleDisc(answerResultList[this.scoreDiscCount], this.scoreDiscCount);
						}
					}
					break;
				}
				this.scoreDiscCount++;
			}
			if (this.scoreDiscCount == answerResultList.Count && this.roundRow[this.scoreDiscRow] != null)
			{
				// Writes the row total as a grouped number (N0), such as 1,250; SetTotalScore also
				// turns on the row's particle effect.
				this.roundRow[this.scoreDiscRow].SetTotalScore(this.scoreRow[this.scoreDiscRow].ToString("N0"));
			}
		}
	}

	private void HandleDisc(QuizQuestionsGame.AnswerResult questionResult, int position)
	{
		int discScore = 0;
		// Adds the round value and the time bonus: a correct answer worth 100 with a bonus of 20
		// gives 120 and the correct sound, a total of 0 plays the neutral sound, and a total below
		// 0 plays the wrong sound.
		discScore = this.GetScoreValue(this.scoreDiscRow, questionResult.type) + questionResult.timeBonus;
		if (discScore == 0)
		{
			this.audioSource.PlayOneShot(this.audioNeutral);
		}
		else if (discScore < 0)
		{
			this.audioSource.PlayOneShot(this.audioWrong);
		}
		else
		{
			this.audioSource.PlayOneShot(this.audioCorrect);
		}
		// Passes the base points and the time bonus to the slot separately, with nudgeScore as the
		// slot's time input.
		this.roundRow[this.scoreDiscRow].SetTick(questionResult, this.GetScoreValue(this.scoreDiscRow, questionResult.type), questionResult.timeBonus, questionResult.nudgeScore, position);
		this.scoreRow[this.scoreDiscRow] += discScore;
		// Keeps points and bonus apart for the summary texts, while totalScore receives both.
		this.totalPoints += this.GetScoreValue(this.scoreDiscRow, questionResult.type);
		this.totalBonus += questionResult.timeBonus;
		this.totalScore += this.GetScoreValue(this.scoreDiscRow, questionResult.type) + questionResult.timeBonus;
	}

	private void Update()
	{
		if (this.texTotalPoints)
		{
			this.texTotalPoints.text = this.totalPoints.ToString("000");
		}
		if (this.texTotalBonus)
		{
			this.texTotalBonus.text = this.totalBonus.ToString("000");
		}
		if (this.texTotalScore)
		{
			this.texTotalScore.text = this.totalScore.ToString("000");
		}
		if (!this.AreAllOpen())
		{
			return;
		}
	}

	/// <summary>
	/// OnEnable stores the result as nextObject; it is the continue/welcome panel whether or not
	/// the topic is being replayed.
	/// </summary>
	private GameObject GetNextPanel()
	{
		if (ComplianceGame.ReplayingTopic())
		{
			return GeneralData.Instance.panelContinueWelcome.gameObject;
		}
		return GeneralData.Instance.panelContinueWelcome.gameObject;
	}
}
