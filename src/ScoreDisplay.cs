/*
 * ScoreData holds scoring values for four rounds. The constructor sets defaults, and
 * InitialiseScores can replace them with the tables for score version 1 or 2, where a course-data
 * version overrides the game-data version. ScoreDisplay keeps a real score and a displayed score,
 * and a coroutine counts the displayed score towards the real one over time. The text is coloured
 * by the score's sign, or as a star score.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScoreData
{
	/// <summary>
	/// Always four entries, whether after construction or after InitialiseScores, in the order
	/// given by the trailing comments.
	/// </summary>
	public List<RoundScoreData> round = new List<RoundScoreData>();
	public List<int> starValues;

	public ScoreData()
	{
		// Initialise to some defaults.
		round.Add(new RoundScoreData(25, -5, -5, 0, new List<int>() { 0, 0, 0 })); // TDT
		round.Add(new RoundScoreData(50, -25, -25, 0, new List<int>() { 0, 0, 0 })); // TOMS
		round.Add(new RoundScoreData(25, -20, -20, 0, new List<int>() { 0, 0, 0 })); // INC
		round.Add(new RoundScoreData(50, 0, 0, 0, new List<int>() { 0, 0, 0 })); // UID
		starValues = new List<int>() { 0, 0, 0 };
	}

	public void InitialiseScores()
	{
		// A course-data scoreVersion other than -1 replaces the game data's; any version other
		// than 1 or 2 keeps the current lists.
		if (GeneralData.Instance.courseDataLoader.courseData.scoreVersion != -1)
		{
			GameDataJSON_Data.data.score_version = GeneralData.Instance.courseDataLoader.courseData.scoreVersion;
		}

		switch (GameDataJSON_Data.data.score_version)
		{
			case 1:
			{
				round.Clear();
				round.Add(new RoundScoreData(125, 0, 0, 0, new List<int>() { 125, 50, 25 })); // TDT
				round.Add(new RoundScoreData(125, 0, 0, 0, new List<int>() { 125, 50, 25 })); // TOMS
				round.Add(new RoundScoreData(125, 0, 0, 0, new List<int>() { 125, 50, 25 })); // INC
				round.Add(new RoundScoreData(50, 0, 25, 0, new List<int>() { 50, 25, 10 })); // UID
				starValues = new List<int>() { 0, 0, 0 };
			}
			break;

			case 2:
			{
				round.Clear();
				round.Add(new RoundScoreData(250, -5, -5, 0, new List<int>() { 25, 15, 5 })); // TDT
				round.Add(new RoundScoreData(250, -25, -25, 0, new List<int>() { 75, 50, 25 })); // TOMS
				round.Add(new RoundScoreData(250, -25, -25, 0, new List<int>() { 25, 15, 5 })); // INC
				round.Add(new RoundScoreData(250, 0, 25, 0, new List<int>() { 50, 25, 10 })); // UID
				starValues = new List<int>() { 250, 500, 1000 };
			}
			break;
		}
	}

	public class RoundScoreData
	{
		public int correct;
		public int incorrect;
		public int timeout;
		public int partial;
		public List<int> timeAddScore;

		public RoundScoreData(int correct, int incorrect, int timeout, int partial, List<int> timeAddScore)
		{
			this.correct = correct;
			this.incorrect = incorrect;
			this.timeout = timeout;
			this.partial = partial;
			this.timeAddScore = timeAddScore;
		}
	}
}

public class ScoreDisplay : MonoBehaviour
{
	private int displayedScore;
	private int actualScore;
    public TextMeshProUGUI scoreText;
    public Color colorTextPositive;
    public Color colorTextNegative;
    public Color colorTextStar;

    private void OnEnable()
	{
		// Disabling the object stops its coroutines, which then never decrement runningCor, so the
		// count is reset here with the scores.
		displayedScore = 0;
		actualScore = 0;
		runningCor = 0;
	}

	/// <summary>
	/// Returns nValue unchanged so the caller can reuse the added amount.
	/// </summary>
	public int AddToScore(int nValue, float time)
	{
		actualScore += nValue;
		StartCoroutine(IncrementScore(time));
		return nValue;
	}

    public int AddToScore(int nValue, bool starScore = false)
    {
        actualScore += nValue;
        StartCoroutine(IncrementScore(0.5f, starScore));
        return nValue;
    }
    public int GetScore()
	{
		return actualScore;
	}

	public int SetScore(int nValue)
	{
		actualScore = nValue;
		// A time of 0 takes the immediate path, so the text jumps straight to the new score.
		StartCoroutine(IncrementScore(0));
		return nValue;
	}

	public void SetScoreBlank()
	{
		if (scoreText)
		{
			scoreText.text = string.Empty;
        }
    }


	private int runningCor = 0;

	private System.Collections.IEnumerator IncrementScore(float incrementTime, bool starScore = false)
	{
		runningCor++;
		// A non-star call made while another animation runs exits at once; the running loop
		// re-reads actualScore on each pass, so the added value is still shown. Star calls always
		// run.
		if (starScore == false && runningCor > 1)
		{
			runningCor--;
			yield return null;
		}
		else
		{
			if (incrementTime != 0)
			{
				while (displayedScore != actualScore)
				{
					float lerp = 0;
					float displayScoreFloat = displayedScore;
					float actualScoreFloat = actualScore;
					// Going from 100 to 200 over 0.5 s at 60 fps, lerp rises about 0.033 per
					// frame, so the shown value steps through 103, 106 and so on, truncated, and
					// reaches 200 after about 30 frames.
					while (lerp < 1)
					{
						lerp += Time.deltaTime / incrementTime;
						lerp = Mathf.Clamp(lerp, 0, 1);
						displayedScore = (int)Mathf.Lerp(displayScoreFloat, actualScoreFloat, lerp);
						UpdateScoreText(starScore);
						yield return null;
					}
					// Snaps to this pass's target; if actualScore changed meanwhile, the outer
					// loop runs another pass.
					displayedScore = (int)actualScoreFloat;
				}
				UpdateScoreText(starScore);
			}
			else
			{
				// This path ignores starScore, so the colour comes only from the score's sign.
				displayedScore = actualScore;
				UpdateScoreText();
			}

			runningCor--;
		}
		yield return null;
	}

	private void UpdateScoreText(bool starScore = false)
	{
		if (ScoreSystem.instance.scoreTexts == null)
		{
			Debug.LogError("Oops - ScoreSystem.instance.scoreText is null");
			return;
		}

		// Zero counts as positive; a negative score always uses the negative colour, even for star
		// scores.
		if (displayedScore >= 0)
		{
			if (starScore)
			{
				scoreText.color = colorTextStar;
			}
			else
			{
				scoreText.color = colorTextPositive;
			}
		}
		else if (displayedScore < 0)
		{
			scoreText.color = colorTextNegative;
		}

		scoreText.text = leaderboardItem.GetStringFromScore(displayedScore, 0);
	}
}
