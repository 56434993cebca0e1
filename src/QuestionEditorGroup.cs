/*
 * Collapsible row for one question group. It creates one question row per question as a sibling
 * under the same parent rather than as a child, and shows or hides those rows with the expander.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class QuestionEditorGroup : MonoBehaviour
{
    public QuestionEditorQuestion questionPrefab;
    public List<QuestionEditorQuestion> questions = new List<QuestionEditorQuestion>();
    public GameObject expander;

    QuestionGroup group;

    public void Initialise(QuestionGroup group, int roundNum, Transform parent)
    {
        this.group = group;
        transform.SetParent(parent);
        // The leading tabs indent the label below its round.
        GetComponentInChildren<TextMeshProUGUI>().text = "\t\tQuestionGroup " + group.questionID;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        foreach (QD_Question question in group.question)
        {
            QuestionEditorQuestion newQuestion = GameObject.Instantiate(questionPrefab);
            // The question rows are placed under this row's parent, so hiding this row does not
            // hide them.
            newQuestion.Initialise(group, question, roundNum, transform.parent);
            questions.Add(newQuestion);
        }

        // The expander is set active and then toggled by OnClick, so the group starts collapsed
        // with its questions hidden.
        expander.SetActive(true);
        OnClick();
    }

    public void SetActive(bool enable)
    {
        // A group with one question hides its own row and shows or hides the question row
        // directly.
        if (group.question.Count == 1)
        {
            foreach (QuestionEditorQuestion question in questions)
            {
                question.gameObject.SetActive(enable);
            }
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(enable);
        }
    }

    public void OnClick()
    {
        expander.SetActive(!expander.activeSelf);
        foreach(QuestionEditorQuestion question in questions)
        {
            question.gameObject.SetActive(expander.activeSelf);
        }
    }
}
