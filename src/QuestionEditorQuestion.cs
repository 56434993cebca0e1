/*
 * Row for one question that edits the QD_Question object in place and shows its ID and text. The
 * label gets one extra tab when its group holds more than one question.
 */
using UnityEngine;
using TMPro;

public class QuestionEditorQuestion : MonoBehaviour
{
    public QuestionGroup group { get; private set; }
    public QD_Question question { get; private set; }

    public void Initialise(QuestionGroup group, QD_Question question, int roundNum, Transform parent)
    {
        this.group = group;
        this.question = question;
        transform.SetParent(parent);
        SetQuestionText(question.question);

        TextMeshProUGUI text = GetComponentInChildren<TextMeshProUGUI>();

        text.text += "\t\t" + question.uniqueID + ": " + question.question;

        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        // Starts hidden until its group or round expands.
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        QuestionEditor.instance.SetQuestion(this);
    }

    public void SetQuestionText(string text)
    {
        // Changes the data object directly, so other code that holds this question sees the new
        // text.
        question.question = text;
        // Example: in a group of three the label becomes "\t\t\tID: text". In a single-question
        // group it becomes "\t\tID: text".
        if (group.question.Count > 1)
        {
            GetComponentInChildren<TextMeshProUGUI>().text = "\t";
        }
        else
        {
            GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
        }

        TextMeshProUGUI t = GetComponentInChildren<TextMeshProUGUI>();

        t.text += "\t\t" + question.uniqueID + ": " + text;
    }

    public void SetAnswerText(string text, int index)
    {
        // Index 0 edits the correct answer, and index n edits wrong answer n-1. Example: index 2
        // reads GetWrongAnswer(1).
        Answer_Explain answer = question.correct;
        if (index != 0)
        {

            answer = question.GetWrongAnswer(index - 1);
        }

        answer.answer = text;    // "live" edit 
    }
}
