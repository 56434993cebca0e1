/*
 * Fills an end-of-round results panel from answer counts. When its button is pressed, it closes
 * the child open/close motions and waits for each to finish before switching to the next panel.
 * SetStats writes translated labels for score, percentages, rating and ranking, plus a pie fill.
 * PanelButtonPressed, HandleCloseAnimations and the CheckForClosedState coroutine carry out the
 * hand-over, with GotoNextPanel as the last step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections;
using TMPro;

public class round1stats : MonoBehaviour
{
    public Text verbalRating; //!< Excellent, poor etc
    public Text roundScore; //!< Consolidated score 
    public Text CorrectPercent; //!< %age correct
    public Text WrongPercent; //!< %age wrong
    public Text Ranking; //!< Leader board
    public Text DontKnowPercent; //!< % se selected "don't know" response

   
    public GameObject nextObject; //!< Next GameObject to activate
    public bool IgnoreAniamtionsOnNextPanel;
    private EMOpenCloseMotion[] ocmList = new EMOpenCloseMotion[0];

    public Image pieCorrect;

    void Awake()
    {
        // Collected once, and only from children active at Awake time.
        ocmList = this.GetComponentsInChildren<EMOpenCloseMotion>();
    }


    /// <summary>
    /// Pass in a load of stat values and we'll collate our results
    /// </summary>
    /// <param name="correctAnswers"></param>
    /// <param name="wrongAnswers"></param>
    /// <param name="dontKnowAnswer"></param>
    /// <param name="roundScore"></param>
    /// <param name="outOfTime"></param>
    public void SetStats (int correctAnswers, int wrongAnswers, int dontKnowAnswer, int roundScore, int outOfTime)
    {
        // Out-of-time answers count toward the total but get no percentage label of their own.
        int totalQuestions = correctAnswers + wrongAnswers + dontKnowAnswer + outOfTime;

        if (totalQuestions == 0)
        {
            Debug.LogError("oops - divisor was zero");
            // Using 1 avoids dividing by zero; with all counts zero, each percentage then shows 0.
            totalQuestions = 1;
        }

        {
            // Templates are translated before formatting, so a translation must keep its
            // placeholders. The parameter roundScore hides the field, hence this.roundScore for
            // the label.
            string tempString = translate.instance.ConvertString("Round Score: {0}");
            string s = string.Format(tempString, roundScore.ToString());    
            if (this.roundScore)
            {
                this.roundScore.text = s;
            }
        }

        {
            string tempString = translate.instance.ConvertString("Correct: {0}%");
            // Integer division truncates: 2 correct out of 3 gives 200 / 3 = 66, so the
            // percentages can add up to less than 100.
            int percent = correctAnswers * 100 / totalQuestions;
            
            string s = string.Format(tempString, percent.ToString());
            if (CorrectPercent)
            {
                CorrectPercent.text = s;
            }

            // The rating is picked from the truncated correct percentage.
            s = ScoreSystem.GetVerbalStringFromScore(percent);
            if (verbalRating)
            {
                verbalRating.text = s;
            }
        }
        
        {
            string tempString = translate.instance.ConvertString("Wrong: {0}%");
            int percent = wrongAnswers * 100 / totalQuestions;

            string s = string.Format(tempString, percent.ToString());
            if (WrongPercent)
            {
                WrongPercent.text = s;
            }
        }

        if (DontKnowPercent != null)
        {
            string tempString = translate.instance.ConvertString("Didn't know: {0}%");
            int percent = dontKnowAnswer * 100 / totalQuestions;

            string s = string.Format(tempString, percent.ToString());
            DontKnowPercent.text = s;
        }

        {
            string tempString = translate.instance.ConvertString("Company Ranking: {0}/{1}");
            // The ranking is always shown as 1 of 1.
            string s = string.Format(tempString, "1", "1");
            if (Ranking)
            {
                Ranking.text = s;
            }
        }

        
        if (pieCorrect)
        {
            // The truncated whole percentage is divided by 100f, so 2 out of 3 fills 0.66 rather
            // than 0.667.
            pieCorrect.fillAmount = (correctAnswers * 100 / totalQuestions) / 100f;
        }

    }

    void GotoNextPanel()
    {
        nextObject.SetActive (true);
        gameObject.SetActive(false);
    }


    /// <summary>
    /// We have to wait for the close animations to finish before moving on, and that is a coroutine
    /// </summary>
    public void PanelButtonPressed()
    {
        // Without nextObject the press does nothing.
        if (nextObject != null)
        {
            HandleCloseAnimations();
        }
    }


    IEnumerator CheckForClosedState()
    {
        // wait for them all to be closed
        foreach (var t in ocmList)
        {
            // Motions are checked one after another, one frame per check. All were told to close
            // together, so the wait lasts about as long as the slowest one. A motion that never
            // reaches Closed keeps the panel from moving on.
            while (t.motionState != EMBaseMotion.MotionState.Closed)
            {
                yield return null;
            }
        }

        GotoNextPanel();

    }

    void HandleCloseAnimations()
    {
        // With no motions, or when animations are to be ignored, the panel switches at once.
        if (ocmList.Length == 0 || IgnoreAniamtionsOnNextPanel)
        {
            GotoNextPanel();
            return;   // no animations
        }

        foreach (var t in ocmList)
        {
            t.Close(false);
        }


        StartCoroutine(CheckForClosedState());

    }
}
