/*
 * Singleton editor that builds a tree of topic rows under the scroll object once the quiz data has
 * loaded, and sends edits both to the selected question data and to a preview round. Update polls
 * until the data and quiz exist and builds the tree only once. ShowRound must run before
 * SetQuestion, and SetQuestion before QuestionEdit or AnswerEdit, because those calls use
 * currentRound and currentQuestion.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestionEditor : MonoBehaviour
{
    public List<QuizQuestionsGame> roundsFrom;
    public List<GameObject> rounds;
    public QuestionEditorTopic topicPrefab;
    public GameObject scroll;

    public static QuestionEditor instance;

    bool questionsInitialized = false;
    QuizQuestionsGame currentRound;
    QuestionEditorQuestion currentQuestion;

    private void Awake()
    {
        // The instance is set before the object deactivates itself, so rows can reach it. Update
        // runs only after something activates it.
        instance = this;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(!questionsInitialized && GameDataJSON_Data.data != null && GameDataJSON_Data.data.quiz != null)
        {

            foreach(QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
            {
                Topic(topic);
            }

            questionsInitialized = true;
        }
    }

    void Topic(QD_Topic topic)
    {
        QuestionEditorTopic newTopic = GameObject.Instantiate(topicPrefab);
        newTopic.Initialise(topic, scroll.transform);
    }

    public void ShowRound(QD_Topic topic, Round round)
    {
        // Rounds are matched by reference, and i indexes rounds and roundsFrom too, so both lists
        // must follow topic.round order. Example: selecting the second round shows rounds[1] and
        // roundsFrom[1] and hides the rest.
        for(int i=0; i<topic.round.Length; ++i)
        {
            if((object)topic.round[i] == (object)round)
            {
                rounds[i].SetActive(true);
                roundsFrom[i].gameObject.SetActive(true);
                currentRound = roundsFrom[i];
            }
            else
            {
                rounds[i].SetActive(false);
                roundsFrom[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetQuestion(QuestionEditorQuestion question)
    {
        currentQuestion = question;
            currentRound.SetupQuestion();

    }

    public void QuestionEdit(string text)
    {
        currentQuestion.SetQuestionText(text);
        currentRound.QuestionText.text = text;
    }

    public void AnswerEdit(string text, int index)
    {
        currentQuestion.SetAnswerText(text, index);

        // The preview button's label is updated to match. Index 0 is the correct answer, as in
        // SetAnswerText.
        currentRound.answerButtonData.answerButtons.GetButton(index).GetComponentInChildren<TMPro.TextMeshProUGUI>().text = text;
    }

}
