/*
 * Fills an info box from a format template taken from the box's initial text. Both setup methods
 * format that same stored template, so its placeholders must suit either argument order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOver_DIEQ : MonoBehaviour {
	public TextMeshProUGUI infoBox;
    private string originalString = string.Empty;

    
    void Awake()
    {
        // The template is captured once, so later calls format the original text and not an
        // already formatted one.
        originalString = infoBox.text;
    }
    public void SetupInfoBox_WrongAnswer(string explanation, int pointsScored, int correctAnswers)
    {
        // Fallback for when the template is still empty, for example if this is called before
        // Awake.
        if (originalString == string.Empty)
        {
            originalString = infoBox.text;
        }
        infoBox.text = string.Format(originalString, explanation, pointsScored, correctAnswers);
    }
    public void SetupInfoBox_TimeOut(int pointsScored, int correctAnswers)
    {
        if (originalString == string.Empty)
        {
            originalString = infoBox.text;
        }
        // Points go in {0} and correct answers in {1} here, whereas the wrong-answer setup puts
        // the explanation in {0}.
        infoBox.text = string.Format(originalString, pointsScored, correctAnswers);
    }
}
