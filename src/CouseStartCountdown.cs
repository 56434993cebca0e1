/*
 * Shows the time left until the course starts as two-digit day, hour, minute and second fields,
 * refreshed on enable and on every frame; once that time has run out it asks the sign-in panel to
 * try again.
 */
using UnityEngine;
using TMPro;

public class CouseStartCountdown : MonoBehaviour
{
    public TextMeshProUGUI days;
    public TextMeshProUGUI hours;
    public TextMeshProUGUI minutes;
    public TextMeshProUGUI seconds;
    public SignIn signInPanel;

    void OnEnable()
    {
        UpdateDisplay();
    }

    void Update()
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        var countdown = GeneralData.TimeSpanToCourseStart();
        // Because this runs every frame, the retry call repeats on each frame for as long as the
        // time stays at or below zero and this component is enabled.
        if (countdown.TotalSeconds <= 0 && signInPanel)
            signInPanel.OnClick_Countdown_TryAgain();

        if (days != null)
            days.text = countdown.Days.ToString("D2");
        if (hours != null)
            hours.text = countdown.Hours.ToString("D2");
        if (minutes != null)
            minutes.text = countdown.Minutes.ToString("D2");
        if (seconds != null)
            seconds.text = countdown.Seconds.ToString("D2");
    }

    void OnClicked_TryAgain()
    {
        gameObject.SetActive(false);
    }
}
