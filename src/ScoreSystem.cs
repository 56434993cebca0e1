/*
 * Keeps one global score in static fields and animates how it is shown. It uses the single scene
 * instance set in Awake to run coroutines and reach its texts, image and colors, so that instance
 * must exist before any static call. AddToScore and SetScore change actualScore at once and start
 * IncrementScore, which counts displayedScore toward it, tinting by direction and rewriting every
 * score text each frame. Score and ScoreWithoutAdd also show a popup on a given object, which
 * either blinks in place or rises and fades, chosen by the loaded score version and useNew. The
 * remaining static methods are formatting helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScoreSystem : MonoBehaviour
{
	/// <summary>
	/// Each entry gets the same text and tint; null entries are skipped.
	/// </summary>
	public List<TextMeshProUGUI> scoreTexts;
	public Color colorStar;
	public Color colorPositive;
	public Color colorNegative;
	public Color colorEqual;
	public Color colorTextStar;
	public Color colorTextPositive;
	public Color colorTextNegative;
	public Color colorTextEqual;
	public Image image;
	/// <summary>
	/// The number currently on screen; it trails actualScore while a count-up runs and equals it
	/// afterwards.
	/// </summary>
	private static int displayedScore = 0;
	public static int actualScore = 0;
	/// <summary>
	/// Only changed by AddToTime; the coroutines' local time variables shadow it and never touch
	/// it.
	/// </summary>
	private static float time = 0;
	/// <summary>
	/// Set by Awake, so the last instance to wake is the one the static methods use.
	/// </summary>
	public static ScoreSystem instance = null;

	/// <summary>
	/// Paired by index with percentage, whose thresholds run from high to low; Start asserts that
	/// both lengths match.
	/// </summary>
	private static string[] VerbalRatings = {"Perfect!", "Excellent", "Great!", "Very Good", "Good", "Okay", "Not so good", "Could do better", "Really Bad Day?" };
	private static int[] percentage =      {100,         80,          60,       40,          30,     20,     10,            1,                 0                 };
	public static ScoreData scoreValues = new ScoreData();
	public static float scoreLerpTime = 2f;
	/// <summary>
	/// Number of IncrementScore coroutines counted as running; IncrementScore uses it so that only
	/// one count-up runs at a time.
	/// </summary>
	private static int runningCor = 0;
	

	private const float pauseTime = 0f;
	/// <summary>
	/// Seconds the NewScoreCoroutine popup stays fully opaque before it starts fading.
	/// </summary>
	private const float alphapauseTime = 0.4f;

	private void Awake()
	{
		instance = this;
	}

	// Disabling or destroying the owner stops its count-ups without their decrement, so the count
	// starts again from none.
	private void OnDisable()
	{
		runningCor = 0;
	}

	// Start is called before the first frame update
	void Start()
	{
		UpdateScoreText();
		Debug.Assert(VerbalRatings.Length == percentage.Length);
	}

	public static void ForceScoreAfterLoad(int nScore)
	{
		displayedScore = nScore;
		actualScore = nScore;
		UpdateScoreText();
	}

	/// <summary>
	/// Both overloads return the added value unchanged so callers can use it inline.
	/// </summary>
	public static int AddToScore(int nValue, float time)
	{
		actualScore += nValue;
		instance.StartCoroutine(IncrementScore(time));
		return nValue;
	}

	public static int AddToScore(int nValue, bool starScore = false)
	{
		actualScore += nValue;
		instance.StartCoroutine(IncrementScore(scoreLerpTime, starScore));
		return nValue;
	}

	/// <summary>
	/// A zero duration makes IncrementScore snap straight to the new value. If a count-up is
	/// already running, that one reaches the new value when it ends.
	/// </summary>
	public static int SetScore(int nValue)
	{
		actualScore = nValue;
		instance.StartCoroutine(IncrementScore(0f));
		return nValue;
	}

	public static int GetScore()
	{
		return actualScore;
	}	

	public static void AddToTime(float nTime)
	{
		time += nTime;
	}

	public static float GetTime()
	{
		return time;
	}

	/// <summary>
	/// Tints by comparing the shown and real score. Rising uses the positive colors, or the star
	/// colors when starScore is set; falling uses the negative colors; equal uses the equal colors.
	/// The text comes from leaderboardItem.GetStringFromScore.
	/// </summary>
	private static void UpdateScoreText(bool starScore = false)
	{
		//Handle the colour changing
		if (instance.scoreTexts != null)
		{
			if (displayedScore < actualScore)
			{
				if (starScore)
				{
					if (instance.image != null)
					{
						instance.image.color = instance.colorStar;
					}
					//Change colour
					foreach (TextMeshProUGUI text in instance.scoreTexts)
					{
						if (text)
						{
							text.color = instance.colorTextStar;
						}
					}
				}
				else
				{
					//Lerping to higher score
					if (instance.image != null)
					{
						instance.image.color = instance.colorPositive;
					}
					//Change colour
					foreach (TextMeshProUGUI text in instance.scoreTexts)
					{
						if (text)
						{
							text.color = instance.colorTextPositive;
						}
					}
				}
			}
			else if (displayedScore > actualScore)
			{
				//Lerping to lower score
				if (instance.image != null)
				{
					instance.image.color = instance.colorNegative;
				}
				//Change colour
				foreach (TextMeshProUGUI text in instance.scoreTexts)
				{
					if (text)
					{
						text.color = instance.colorTextNegative;
					}
				}
			}
			else
			{
				//At the actual Score
				if (instance.image != null)
				{
					instance.image.color = instance.colorEqual;
				}
				//Change colour
				foreach (TextMeshProUGUI text in instance.scoreTexts)
				{
					if (text)
					{
						text.color = instance.colorTextEqual;
					}
				}
			}


			//Need to find all children and their texts
			foreach (TextMeshProUGUI text in instance.scoreTexts)
			{
				if (text)
				{
					text.text = leaderboardItem.GetStringFromScore(displayedScore);
				}
			}
		}
		else
		{
			Debug.LogError("Oops - ScoreSystem.instance.scoreText is null");
		}
	}

	/// <summary>
	/// When another count-up is already running, this call undoes its count and exits after one
	/// frame. The running one still ends by snapping to actualScore, so a score added midway shows
	/// up at the end instead of being animated.
	/// </summary>
	private static IEnumerator IncrementScore(float incrementTime, bool starScore = false)
	{
		runningCor++;
		if (runningCor > 1)
		{
			runningCor--;
			yield return null;
		}
		else
		{

			if (incrementTime != 0)
			{
				float lerp = 0;
				// Start and target are captured once. For example, 100 to 150 over 2 seconds shows
				// (int)Lerp(100, 150, 0.5) = 125 after one second; the cast truncates.
				float displayScoreFloat = displayedScore;
				float actualScoreFloat = actualScore;
				// The loop ends because Clamp returns exactly 1 once the sum passes it.
				while (lerp != 1)
				{
					lerp += Time.deltaTime / incrementTime;
					lerp = Mathf.Clamp(lerp, 0, 1);
					displayedScore = (int)Mathf.Lerp(displayScoreFloat, actualScoreFloat, lerp);
					UpdateScoreText(starScore);
					yield return null;
				}
			}
			displayedScore = actualScore;
			// Called without starScore; at this point shown equals real, so the equal colors apply
			// anyway.
			UpdateScoreText();
			runningCor--;
		}
	}
	/// <summary>
	/// Formats as "3 / 5" for x = 3, y = 5.
	/// </summary>
	public static string xOutOfy(int x, int y)
	{
		return x.ToString() + " / " + y.ToString();
	}

	//converts a number to a string with a + symbol infront if it is a positive score
	public static string ScoreToString(int score)
	{
		if (score > 0)
		{
			return "+" + score.ToString();
		}
		else if (score < 0)
		{
			return score.ToString();
		}
		// Zero gives an empty string rather than "0"; 5 gives "+5" and -3 gives "-3".
		return string.Empty;
	}

	public static Color ScoreToColour(int score)
	{
		// Zero counts as positive and gets green.
		if (score >= 0)
		{
			return new Color(0, 1, 0);
		}
		return new Color(1, 0, 0);
	}

	public static Color ScoreToOutlineColour(int score)
	{
		if (score >= 0)
		{
			return new Color(0, 0, 0, 0.75f);
		}
		// The Vector4 converts implicitly to opaque white.
		return new Vector4(1, 1, 1, 1);
	}

	public static string GetVerbalStringFromScore(int nPercentCorrect)
	{
		// Returns the rating of the first threshold the percent reaches. For example, 75 fails 100
		// and 80, meets 60, and gives "Great!". Because the last threshold is 0, only negative
		// input reaches the fallback, which returns that same last rating.
		for (int i = 0; i < percentage.Length; i++)
		{
			if (nPercentCorrect >= percentage[i])
			{
				return VerbalRatings[i];
			}
		}
		return VerbalRatings[VerbalRatings.Length - 1];
	}

	/// <summary>
	/// Shows the popup without changing the score. It writes the value into the first
	/// TextMeshProUGUI and tints the first Image among the object's children, inactive ones
	/// included, then starts the animation. Returns the score, or 0 when there is no object.
	/// </summary>
	public static int ScoreWithoutAdd(int score, GameObject scoreObject, float scoreHoldTime, bool useNew, Vector2 clickPosition)
	{
		if (scoreObject != null)
		{
			Color prevColor = scoreObject.GetComponentInChildren<Image>(true).color;
			if (score >= 0)
			{
				scoreObject.GetComponentInChildren<TextMeshProUGUI>(true).text = score.ToString();
				scoreObject.GetComponentInChildren<Image>(true).color = instance.colorPositive;
			}
			else
			{
				scoreObject.GetComponentInChildren<TextMeshProUGUI>(true).text = score.ToString();
				scoreObject.GetComponentInChildren<Image>(true).color = instance.colorNegative;
			}

			var version = GameDataJSON_Data.data.score_version;
			switch (version)
			{
				// Only score version 1 with useNew gets the rising popup; every other case blinks.
				case 1:
					if (useNew)
					{
						instance.StartCoroutine(NewScoreCoroutine(score, scoreObject, scoreHoldTime, clickPosition));
					}
					else
					{
						instance.StartCoroutine(ScoreCoroutine(score, scoreObject, prevColor, scoreHoldTime));
					}
					break;
				default:
					instance.StartCoroutine(ScoreCoroutine(score, scoreObject, prevColor, scoreHoldTime));
					break;
			}
			return score;
		}
		return 0;
	}

	public static int Score(int score, GameObject scoreObject, float scoreHoldTime, bool useNew)
	{
		return Score(score, scoreObject, scoreHoldTime, useNew, false, Vector2.zero);
	}


	/// <summary>
	/// The popup is shown first, then the value is added and returned by AddToScore.
	/// </summary>
	public static int Score(int score, GameObject scoreObject, float scoreHoldTime, bool useNew, bool starScore, Vector2 clickPosition)
	{
		ScoreWithoutAdd(score, scoreObject, scoreHoldTime, useNew, clickPosition);
		return AddToScore(score, starScore);
	}
	/// <summary>
	/// Blinks the text for scoreHoldTime, then restores the object's original active state.
	/// </summary>
	public static IEnumerator ScoreCoroutine(int score, GameObject scoreObject, Color previousColor, float scoreHoldTime)
	{
		float time = 0;
		bool active = scoreObject.gameObject.activeSelf;
		if (!active)
		{
			scoreObject.gameObject.SetActive(true);
		}
		while (time < scoreHoldTime)
		{
			time += Time.deltaTime;
			// (time * 2) % 1 is under 0.5 for the first quarter second of each half second, so the
			// text toggles every 0.25 s. At 0.2 s the value is 0.4 and the text shows; at 0.3 s it
			// is 0.6 and the text hides.
			if ((time * 2) % 1 < 0.5f)
			{
				scoreObject.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
			}
			else
			{
				scoreObject.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
			}
			yield return new WaitForEndOfFrame();
		}
		if (!active)
		{
			scoreObject.gameObject.SetActive(false);
		}
		else
		{
			// Ending visible matters when the object stays active, since the last frame may have
			// hidden the text.
			scoreObject.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
		}
		yield return null;
	}

	/// <summary>
	/// Rises from clickPosition by a quarter of the screen height while fading, then always
	/// deactivates the object; a CanvasGroup on scoreObject itself must be present.
	/// </summary>
	public static IEnumerator NewScoreCoroutine(int score, GameObject scoreObject, float scoreHoldTime, Vector2 clickPosition)
	{
		float time = 0;
		Vector3 startPosition = clickPosition;
		scoreObject.gameObject.SetActive(true);
		while (time < scoreHoldTime)
		{
			time += Time.deltaTime;

			//Fade out after a pause
			float alpha;
			{
				// Alpha stays 1 for alphapauseTime, then falls as 1 - t squared, where t is the
				// share of the remaining time used. With a 1.4 s hold at 0.9 s, t = 0.5 and alpha
				// = 0.75.
				float lerp = (time - alphapauseTime) / (scoreHoldTime - alphapauseTime);
				if (lerp < 0)
				{
					alpha = 1;
				}
				else
				{
					lerp *= lerp;
					alpha = lerp;
					alpha = Mathf.Clamp(1 - alpha, 0, 1);
				}
			}
			scoreObject.GetComponent<CanvasGroup>().alpha = alpha;


			//Up over time - lerp
			//Calcaulting the LERP VALUE
			float lerp2;
			{
				if (time < 0)
				{
					lerp2 = 1;
				}
				else
				{
					// lerp2 = 1 - (time / hold) squared, so the popup moves slowly at first and
					// faster later. With a 2 s hold at 1 s, lerp2 is 0.75 and the popup is a
					// quarter of the way up.
					float lerp = time / scoreHoldTime;
					lerp *= lerp;
					lerp2 = lerp;
					lerp2 = Mathf.Clamp(1 - lerp2, 0, 1);
				}
			}

			//Calcaulting the LERP
			Vector3 end = startPosition;
			end.y += Screen.height / 4f;
			scoreObject.transform.position = Vector3.Lerp(end, startPosition, lerp2);
			//Fixing the SnapIssue
			scoreObject.transform.localPosition += Vector3.up;
			scoreObject.transform.localPosition -= Vector3.up;

			yield return null;
		}
		//We need to disable it otherwise they may be its own soruce of raycast blocking causing no buttons to function
		scoreObject.gameObject.SetActive(false);
		yield return null;
	}

}
