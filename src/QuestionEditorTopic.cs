/*
 * Top row for one topic, labelled with its heading. It creates rows only for rounds that have
 * question groups, shows or hides them with the expander, and passes ShowRound on to the editor
 * together with its topic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class QuestionEditorTopic : MonoBehaviour
{
    public QuestionEditorRound roundPrefab;
    public List<QuestionEditorRound> rounds = new List<QuestionEditorRound>();
    public GameObject expander;

    QD_Topic topic;

    public void Initialise(QD_Topic topic, Transform parent)
    {
        this.topic = topic;
        transform.SetParent(parent);
        GetComponentInChildren<TMPro.TextMeshProUGUI>().text = topic.heading;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        // roundNum counts skipped rounds too, so it keeps the position in topic.round. Example:
        // rounds with 0, 2 and 3 groups give rows "Round 2" and "Round 3".
        int roundNum = 0;
        foreach(Round round in topic.round)
        {
            if (round.questionGroup.Count > 0)
            {
                QuestionEditorRound newRound = GameObject.Instantiate(roundPrefab);
                newRound.Initialise(this, round, roundNum, transform.parent);
                rounds.Add(newRound);
            }
            roundNum++;
        }

        // Starts collapsed, with its round rows hidden.
        expander.SetActive(true);
        OnClick();
    }

    public void OnClick()
    {
        expander.SetActive(!expander.activeSelf);
        foreach(QuestionEditorRound round in rounds)
        {
            // Only the round rows are toggled. Group and question rows are separate siblings and
            // keep their own visibility.
            round.gameObject.SetActive(expander.activeSelf);
        }
    }

    public void ShowRound(Round round)
    {
        QuestionEditor.instance.ShowRound(topic, round);
    }

}
