/*
 * Countdown variant whose Filled image grows as time elapses (or shrinks when inverted). It shows
 * "Bonus" with either the seconds left or a score that GeneralData derives from the elapsed
 * fraction.
 */
using UnityEngine;
public class CountdownBar : CountdownNumberTimer
{
  private const float ratioMin = 0.25f;
  private const float ratioMid = 0.50f;
  private const int scoreMax = 50;
  private const int scoreMid = 25;
  private const int scoreMin = 10;

  public bool inverted;

  private void Update()
  {
    if (!timerPaused)
    {
      // Unlike the base class, this clamps and refreshes the text even while paused.
      timerValue -= Time.deltaTime;
    }
    if (timerValue < 0.0f)
    {
      timerValue = 0.0f;
    }

    if (image.type == UnityEngine.UI.Image.Type.Filled)
    {
      // Elapsed fraction: starting from 10 seconds with 4 left gives 0.6, or 0.4 when inverted.
      image.fillAmount = (1.0f - timerValue / timerStartValue);

      if (inverted)
      {
        image.fillAmount = 1.0f - image.fillAmount;
      }
    }

    SetText();
  }

  private void SetText()
  {
    if (score == 0)
    {
      timeText.text = translate.instance.ConvertString("Bonus") + " " + timerValue.ToString("F2");
    }
    else
    {
      timeText.text = translate.instance.ConvertString("Bonus") + " " + GetCountDownScore().ToString();
    }
  }

  public void SetCountDownAmount(float amount)
  {
    timerStartValue = amount;
    timerValue = amount;

    SetText();
  }

  public float GetCountDownRatio()
  {
    return (1.0f - timerValue / timerStartValue);
  }

  public override int GetCountDownScore()
  {
    // A zero start value is scored as 0 elapsed, which avoids dividing by zero.
    if (timerStartValue == 0.0f)
    {
      return GeneralData.MinigameQuestionTimeToScore(0.0f);
    }
    return GeneralData.MinigameQuestionTimeToScore(1.0f - timerValue / timerStartValue);
  }

  public float TimeFromStart()
  {
    return timerStartValue - timerValue;
  }
}
