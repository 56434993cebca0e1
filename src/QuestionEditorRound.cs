/*
 * Collapsible row for one round. It creates a group row per question group as a sibling under the
 * same parent and shows or hides them with the expander. Expanding it also asks its topic to show
 * this round in the preview.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class QuestionEditorRound : MonoBehaviour
{
    public QuestionEditorGroup groupPrefab;
    public List<QuestionEditorGroup> groups = new List<QuestionEditorGroup>();
    public GameObject expander;

    Round round;
    QuestionEditorTopic topic;

    public void Initialise(QuestionEditorTopic topic, Round round, int roundNum, Transform parent)
    {
        this.topic = topic;
        this.round = round;
        transform.SetParent(parent);
        // Rounds are labelled from 1: roundNum 0 is shown as "Round 1".
        GetComponentInChildren<TextMeshProUGUI>().text = "\tRound " + (roundNum+1);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        foreach (QuestionGroup group in round.questionGroup)
        {
            if(round.questionGroup.Count > 0)
            {
                QuestionEditorGroup newGroup = GameObject.Instantiate(groupPrefab);
                newGroup.Initialise(group, roundNum, transform.parent);
                groups.Add(newGroup);
            }
        }

        // Starts collapsed, because OnClick flips the expander that was just set active.
        expander.SetActive(true);
        OnClick();
    }

    public void OnClick()
    {
        expander.SetActive(!expander.activeSelf);
        foreach (QuestionEditorGroup group in groups)
        {
            // The group's own SetActive handles single-question groups by showing or hiding the
            // question row instead.
            group.SetActive(expander.activeSelf);
        }

        // Only expanding changes the preview round. Collapsing leaves the preview as it was.
        if(expander.activeSelf)
        {
            topic.ShowRound(round);
        }
    }
}
