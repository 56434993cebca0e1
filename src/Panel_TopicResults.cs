/*
 * When the panel is enabled, it fills three round rows for the last completed topic with correct
 * counts, scores and wrong-answer penalties. It then places the player's marker on a score bar
 * between the neighbouring leaderboard entries, and finally records a player session with the
 * server sender. Both setup steps look up the same topic index through
 * GeneralData.GetLastCompletedTopicIndex. The round sprites, colours and rows are matched by
 * position, so round N uses roundNImage, roundNColour and roundNRow.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Summary of one topic: a row per round plus a leaderboard bar between the neighbouring scores.
/// </summary>
public class Panel_TopicResults : MonoBehaviour
{
	/// <summary>
	/// Optional; SetupScoreBar returns at once when this is null, leaving only the round rows
	/// filled.
	/// </summary>
	public ScoreBar scoreBar;

	public Sprite round1Image;

	public Sprite round2Image;

	public Sprite round3Image;

	public Color round1Colour;

	public Color round2Colour;

	public Color round3Colour;

	public RowWithGraphic round1Row;

	public RowWithGraphic round2Row;

	public RowWithGraphic round3Row;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Runs on every activation, so showing the panel again re-reads the score data and records
	/// another session.
	/// </summary>
	private void OnEnable()
	{
		this.SetupRoundScores();
		this.SetupScoreBar();
		ServerDataSender.AddPlayerSession();
	}

	private void SetupRoundScores()
	{
		int[] roundScores;
		int topicIndex = GeneralData.GetLastCompletedTopicIndex();
		// The arrays are indexed 0–2, one entry per round.
		GeneralData.ScoreEntry_GetLastRoundScores(topicIndex, out roundScores);
		// Uses the same formatter as the neighbour score text on the bar, so row scores and
		// leaderboard scores read alike.
		string round1ScoreText = leaderboardItem.GetStringFromScore(roundScores[0], 0f);
		string round2ScoreText = leaderboardItem.GetStringFromScore(roundScores[1], 0f);
		string round3ScoreText = leaderboardItem.GetStringFromScore(roundScores[2], 0f);
		int[] roundCorrectAnswers;
		GeneralData.ScoreEntry_GetRoundCorrectAnswers(topicIndex, out roundCorrectAnswers);
		int[] roundAskedQuestions;
		GeneralData.ScoreEntry_GetRoundAskedQuestions(topicIndex, out roundAskedQuestions);
		// A correct count of -1 marks round 3 as not played.
		if (roundCorrectAnswers[2] == -1)
		{
			// A hidden row is still filled below, so an unplayed round 3 gets -1 passed as its
			// correct count.
			this.round3Row.gameObject.SetActive(false);
		}
		else
		{
			this.round3Row.gameObject.SetActive(true);
		}
		// Each round's correct count is paired with the asked count at the same index, for example
		// 4 and 5 for a round with four of five right.
		string round1Correct = ScoreSystem.xOutOfy(roundCorrectAnswers[0], roundAskedQuestions[0]);
		string round2Correct = ScoreSystem.xOutOfy(roundCorrectAnswers[1], roundAskedQuestions[1]);
		string round3Correct = ScoreSystem.xOutOfy(roundCorrectAnswers[2], roundAskedQuestions[2]);
		this.round1Row.SetupUpperRow(this.round1Image, this.round1Colour, round1Correct, round1ScoreText);
		this.round2Row.SetupUpperRow(this.round2Image, this.round2Colour, round2Correct, round2ScoreText);
		this.round3Row.SetupUpperRow(this.round3Image, this.round3Colour, round3Correct, round3ScoreText);
		int[] roundWrongAndTimeoutAnswers;
		GeneralData.ScoreEntry_GetWrongAndTimeoutAnswersForRound(topicIndex, out roundWrongAndTimeoutAnswers);
		// Round 1 passes a timeout value of 0, so only wrong answers count there.
		int round1WrongScore = GeneralData.ScoreEntry_GetWrongAndTimeoutScore(topicIndex, 0, ScoreSystem.scoreValues.round[0].incorrect, 0);
		// Each round's penalty uses that round's own incorrect and timeout values from
		// ScoreSystem.scoreValues.round.
		int round2WrongScore = GeneralData.ScoreEntry_GetWrongAndTimeoutScore(topicIndex, 1, ScoreSystem.scoreValues.round[1].incorrect, ScoreSystem.scoreValues.round[1].timeout);
		int round3WrongScore = GeneralData.ScoreEntry_GetWrongAndTimeoutScore(topicIndex, 2, ScoreSystem.scoreValues.round[2].incorrect, ScoreSystem.scoreValues.round[2].timeout);
		string round1WrongText = leaderboardItem.GetStringFromScore(round1WrongScore, 0f);
		string round2WrongText = leaderboardItem.GetStringFromScore(round2WrongScore, 0f);
		string round3WrongText = leaderboardItem.GetStringFromScore(round3WrongScore, 0f);
		// Don't-know answers are counted only for round index 1.
		int dontKnowCount = GeneralData.ScoreEntry_GetDontKnowAnswers(topicIndex, 1);
		// Only round 2 fills its second lower row, with the don't-know count and no score; rounds
		// 1 and 3 clear it with empty strings.
		this.round1Row.SetupLowerRow1("Incorrect:", roundWrongAndTimeoutAnswers[0].ToString(), round1WrongText);
		this.round1Row.SetupLowerRow2(string.Empty, string.Empty, string.Empty);
		this.round2Row.SetupLowerRow1("Incorrect:", roundWrongAndTimeoutAnswers[1].ToString(), round2WrongText);
		this.round2Row.SetupLowerRow2("Don't know:", dontKnowCount.ToString(), string.Empty);
		this.round3Row.SetupLowerRow1("Incorrect:", roundWrongAndTimeoutAnswers[2].ToString(), round3WrongText);
		this.round3Row.SetupLowerRow2(string.Empty, string.Empty, string.Empty);
	}

	private void SetupScoreBar()
	{
		if (this.scoreBar == null)
		{
			return;
		}
		// Returns when no quiz data is loaded, so the bar keeps whatever values it held before.
		if (GameDataJSON_Data.data.quiz == null)
		{
			return;
		}
		// This may be null for a topic with no leaderboard; then only the player's own marker is
		// set.
		LeaderboardScores leaderboard = Leaderboards.GetLeaderboardFromTopicID(ComplianceGame.GetCurrentTopicID());
		this.scoreBar.me.playerName.text = GeneralData.UserName;
		this.scoreBar.me.image.sprite = GeneralData.AvatarSprite_global;
		this.scoreBar.recalculate = true;
		int topicIndex = GeneralData.GetLastCompletedTopicIndex();
		// This overload returns a single int, which is used as the player's total for the topic.
		int myScore = GeneralData.ScoreEntry_GetLastRoundScores(topicIndex);
		// The larger of the two max-score variants is used, so the bar never goes above 1 from
		// either mode.
		float maxScore = Mathf.Max(QuizQuestionsData.GetMaxScoreForAllRounds(false), QuizQuestionsData.GetMaxScoreForAllRounds(true));
		// With a score of 600 and a max of 1200, this gives 0.5. Negative scores clamp to 0.
		this.scoreBar.scoreNormalizedMe = (float)myScore / maxScore;
		if (this.scoreBar.scoreNormalizedMe < 0f)
		{
			this.scoreBar.scoreNormalizedMe = 0f;
		}
		// -1 means the marker has no neighbour. It is overwritten below if one is found.
		this.scoreBar.scoreNormalizedPrevious = -1f;
		this.scoreBar.scoreNormalizedNext = -1f;
		if (leaderboard != null)
		{
			LeaderboardScores.ScoreEntry previousEntry = null;
			LeaderboardScores.ScoreEntry nextEntry = null;
			// The first search is by the player's name and returns the player's own entry along
			// with the entries above and below it.
			LeaderboardScores.ScoreEntry myEntry = leaderboard.FindScoresAboveAndBelow(GeneralData.UserName, out previousEntry, out nextEntry);
			// A stored entry under the same name with a different score is ignored. Neighbours are
			// found by score instead.
			if (myEntry == null || myEntry.score != myScore)
			{
				// The fallback searches by score, so neighbours are placed around the current
				// result rather than a stale stored one.
				leaderboard.FindScoresAboveAndBelow(myScore, out previousEntry, out nextEntry);
			}
			if (previousEntry != null)
			{
				this.scoreBar.scoreNormalizedPrevious = (float)previousEntry.score / maxScore;
				// Unlike the player's value, which is only floored at 0, neighbour values are
				// clamped to the range -1 to 1. A neighbour score of 1500 against a max of 1200
				// therefore becomes 1.
				this.scoreBar.scoreNormalizedPrevious = Mathf.Clamp(this.scoreBar.scoreNormalizedPrevious, -1f, 1f);
				this.scoreBar.previous.playerName.text = previousEntry.name;
				// The avatar is looked up by the entry's stored avatar name through the
				// AvatarNameMapping singleton.
				this.scoreBar.previous.image.sprite = AvatarNameMapping.Instance.FindSpriteFromName(previousEntry.avatarName);
				this.scoreBar.previous.score.text = leaderboardItem.GetStringFromScore(previousEntry.score, 0f);
			}
			else
			{
				this.scoreBar.scoreNormalizedPrevious = -1f;
			}
			if (nextEntry != null)
			{
				this.scoreBar.scoreNormalizedNext = (float)nextEntry.score / maxScore;
				this.scoreBar.scoreNormalizedNext = Mathf.Clamp(this.scoreBar.scoreNormalizedNext, -1f, 1f);
				this.scoreBar.next.playerName.text = nextEntry.name;
				this.scoreBar.next.image.sprite = AvatarNameMapping.Instance.FindSpriteFromName(nextEntry.avatarName);
				this.scoreBar.next.score.text = leaderboardItem.GetStringFromScore(nextEntry.score, 0f);
			}
			else
			{
				this.scoreBar.scoreNormalizedNext = -1f;
			}
		}
	}
}
