/*
 * Base countdown timer. It starts paused, counts down by frame time after StartCountDown, and
 * stops at zero. It shows either seconds or a proportional score. A Filled image drains and shifts
 * from green to red; otherwise the text reddens during the last 5 seconds.
 */
using UnityEngine;

public class CountdownNumberTimer : MonoBehaviour
{
  public TMPro.TextMeshProUGUI timeText;
  /// <summary>
  /// Non-zero score is scaled by the remaining fraction and truncated: a score of 50 with 3 of 10
  /// seconds left gives 15.
  /// </summary>
  public int score = 0; //leave as zero for raw seconds
  public bool colorChange = true;

  protected bool timerPaused;
  protected float timerValue = 0.0f;
  protected UnityEngine.UI.Image image = null;

  private const float redTimerValue = 5.0f;
  protected float timerStartValue;

  private void Awake()
  {
    timerPaused = true;
    image = GetComponent<UnityEngine.UI.Image>();
  }

  // Update is called once per frame
  public void Update()
  {
    // Without an Image on this object, nothing updates, including the text.
    if (image == false) { return; }

    if (!timerPaused)
    {
      timerValue -= Time.deltaTime;
      if (timerValue < 0.0f)
      {
        timerValue = 0.0f;
      }

      if (image.type == UnityEngine.UI.Image.Type.Filled)
      {
        image.fillAmount = (timerValue / timerStartValue);
        if (colorChange)
        {
          image.color = Color.Lerp(Color.red, Color.green, image.fillAmount);
        }
      }
      else
      {
        if (timerValue < redTimerValue)
        {
          Color textColor = timeText.color;
          // Only the red channel changes: with 2 seconds left, r = 1 − 2/5 = 0.6.
          textColor.r = 1.0f - (timerValue / redTimerValue);
          timeText.color = textColor;
        }
        else
        {
          timeText.color = Color.black;
        }
      }

      if (score == 0)
      {
        timeText.text = timerValue.ToString("F2");
      }
      else
      {
        // Integer cast truncates toward zero.
        timeText.text = ((int)(score * (timerValue / timerStartValue))).ToString();
      }
    }
  }

  public void SetCountDownAmount(float amount)
  {
    timerStartValue = amount;
    timerValue = amount;

    if (score == 0)
    {
      timeText.text = timerValue.ToString("F2");
    }
    else
    {
      timeText.text = ((int)(score * (timerValue / timerStartValue))).ToString();
    }
  }

  public void StartCountDown()
  {
    timerPaused = false;
  }

  public void StopCountDown()
  {
    timerPaused = true;
  }

  public bool IsStopped { get { return timerPaused; } }

  public float GetCountDownTime()
  {
    return timerValue;
  }

  public virtual int GetCountDownScore()
  {
    return (int)(score * (timerValue / timerStartValue));
  }
}
