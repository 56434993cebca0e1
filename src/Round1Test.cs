/*
 * Drives a question editor for the current round. Three per-round cursors pick a topic, a question
 * group and a question from GameDataJSON_Data.data.quiz. SetupQuestion pushes that question's
 * heading, text, answers and explanations into the assigned UI fields and dialogs. The Next and
 * Prev buttons move the cursors like an odometer, and the input handlers write edited text back
 * into the shared quiz data before redrawing. The round comes from the static infobox.round, so
 * each round keeps its own cursor position, and every edit path ends in SetupQuestion.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;




public class Round1Test : MonoBehaviour
{
    /// <summary>
    /// Shown when time runs out; SetupQuestion fills its explanation with the correct answer's
    /// explanation.
    /// </summary>
    public QG_PopupDialog outOfTime;
    /// <summary>
    /// Receives the correct answer and its explanation. It is set up with
    /// SetDialogueAsWrongDialog(false, false), unlike the wrongDontKnow dialogs.
    /// </summary>
    public WrongOrDontKnowDialog dontKnowDialog;
    public Text questionID, groupID, topicID;
    public Toggle problemQuestion;
    public Image backgroundPanel;

    /// <summary>
    /// Filled in order with wrong answers as "Answer : ..." text. A null slot is skipped without
    /// using up a wrong answer.
    /// </summary>
    public GameObject[] answerText = new GameObject[3];
    public GameObject[] topicText = new GameObject[4];
    public GameObject[] questionText = new GameObject[4];
    /// <summary>
    /// Slot i shows wrong answer i's explanation, with the correct answer as its heading.
    /// UpdateExplanationFromInput reads edits back by the same index.
    /// </summary>
    public WrongOrDontKnowDialog[] wrongDontKnow = new WrongOrDontKnowDialog[2];
    /// <summary>
    /// Slot 0 always shows the correct answer, and slot x (x ≥ 1) shows wrong answer x - 1.
    /// UpdateButtonFromInput uses the same mapping when writing back.
    /// </summary>
    public GameObject[] buttons = new GameObject[2];

    /// <summary>
    /// Cursor arrays indexed by infobox.round (0 or 1): the topic, the group within that topic's
    /// round, and the question within that group. They start at zero. They must point at an
    /// existing question, because SetupQuestion and the edit handlers index straight through them.
    /// </summary>
    int[] nTopicIndex = new int[2];
    int[] nQuestionGroup = new int[2];
    int[] nQuestion = new int[2];

    // Start is called before the first frame update
    void Start()
    {
        SetupQuestion();
    }

    void OnEnable()
    {
        // Redraws whenever the object is re-activated, so the view shows the cursor stored for the
        // round that is current at that moment.
        SetupQuestion();
    }

    void SetupInfoText()
    {
        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];

        int nMaxQuestions = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question.Count;
        int nMaxGroups = topicData.round[infobox.round].questionGroup.Count;

        // Positions are shown one-based: question index 2 in a group of 5 reads "(3 of 5)". The
        // group and topic labels count the same way.
        string idString = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question[nQuestion[infobox.round]].uniqueID + " (" + (nQuestion[infobox.round] + 1) + " of " + nMaxQuestions + ")";
        string groupString = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].questionID + " (" + (nQuestionGroup[infobox.round] + 1) + " of " + nMaxGroups + ")";
        string topicString = topicData.topicID + " (" + (nTopicIndex[infobox.round] + 1) + " of " + GameDataJSON_Data.data.quiz.topic.Count + ")";

        if (questionID != null)
            questionID.text = idString;

        if (groupID != null)
            groupID.text = groupString;

        if (topicID != null)
            topicID.text = topicString;

        // The toggle and background are only touched when the toggle is assigned. The stored flag
        // is mirrored into the toggle, with a red background for a flagged question and gray
        // otherwise.
        if (problemQuestion != null)
        {
            if (topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question[nQuestion[infobox.round]].problemQuestion == true)
            {
                problemQuestion.isOn = true;
                backgroundPanel.color = Color.red;
            }
            else
            {
                problemQuestion.isOn = false;
                backgroundPanel.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Recolours the background from the stored flag only, without touching the toggle.
    /// UpdateProblemQuestion calls it after writing the toggle's value into the data.
    /// </summary>
    void SetColorFromProblem()
    {
        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];

        if (topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question[nQuestion[infobox.round]].problemQuestion == true)
        {
            backgroundPanel.color = Color.red;
        }
        else
        {
            backgroundPanel.color = Color.gray;
        }
    }

    public void UpdateProblemQuestion()
    {
        // Does nothing unless this component is both active and enabled, so no question's flag is
        // written while the editor is hidden.
        if (isActiveAndEnabled)
        {
            QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];

            if (problemQuestion != null)
            {
                topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question[nQuestion[infobox.round]].problemQuestion = problemQuestion.isOn;

                SetColorFromProblem();
            }
        }
    }

    /// <summary>
    /// Advances like an odometer: the question moves first, the group advances only when the
    /// question wraps to 0, and the topic advances only when the group wraps. Example: at question
    /// 2 of a 3-question group, the question becomes 0 and the group steps on. Returns true only
    /// when the topic itself wrapped back to 0, that is, after the very last question.
    /// </summary>
    bool IncrementQuestionGroupTopic()
    {
        if (GameDataJSON_Data.data.quiz == null) return false;

        if (IncrementQuestion())
        {
            if (IncrementQuestionGroup())
            {
                return IncrementTopicIndex();
            }
        }

        return false;
    }
    /// <summary>
    /// Steps back in reverse. When the question underflows, the group steps back. The question is
    /// then reset to the last index of the newly selected group, because DecrementQuestion sized it
    /// by the group being left. If the group also underflowed, the topic steps back and the group
    /// and question move to the last entries of the new topic.
    /// </summary>
    bool DecrementQuestionGroupTopic()
    {
        if (GameDataJSON_Data.data.quiz == null) return false;

        if (DecrementQuestion())
        {
            bool ret = DecrementQuestionGroup();

            nQuestion[infobox.round] = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question.Count - 1;

            if (ret)
            {
                ret = DecrementTopicIndex();

                nQuestionGroup[infobox.round] = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup.Count - 1;
                nQuestion[infobox.round] = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question.Count - 1;

                return ret;
            }
        }

        return false;
    }

    /// <summary>
    /// Each of these six helpers changes one cursor for the current round and returns true only
    /// when that cursor wrapped. That return value is what lets the callers cascade to the next
    /// level.
    /// </summary>
    bool IncrementTopicIndex()
    {
        

        nTopicIndex[infobox.round]++;
        if (nTopicIndex[infobox.round] >= GameDataJSON_Data.data.quiz.topic.Count)
        {
            nTopicIndex[infobox.round] = 0;
            return true;
        }

        return false;
    }
    bool DecrementTopicIndex()
    {
        nTopicIndex[infobox.round]--;
        if (nTopicIndex[infobox.round] < 0)
        {
            nTopicIndex[infobox.round] = GameDataJSON_Data.data.quiz.topic.Count - 1;
            return true;
        }

        return false;
    }

    bool IncrementQuestionGroup()
    {
        nQuestionGroup[infobox.round]++;
        if (nQuestionGroup[infobox.round] >= GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup.Count)
        {
            nQuestionGroup[infobox.round] = 0;
            return true;
        }

        return false;
    }
    bool DecrementQuestionGroup()
    {
        nQuestionGroup[infobox.round]--;
        if (nQuestionGroup[infobox.round] < 0)
        {
            nQuestionGroup[infobox.round] = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup.Count - 1;
            return true;
        }

        return false;
    }
    /// <summary>
    /// The wrap test reads the count through the current topic and group cursors, so it has to run
    /// before those cursors move.
    /// </summary>
    bool IncrementQuestion()
    {
        nQuestion[infobox.round]++;
        if (nQuestion[infobox.round] >= GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question.Count)
        {
            nQuestion[infobox.round] = 0;
            return true;
        }

        return false;
    }
    bool DecrementQuestion()
    {
        nQuestion[infobox.round]--;
        if (nQuestion[infobox.round] < 0)
        {
            nQuestion[infobox.round] = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]].round[infobox.round].questionGroup[nQuestionGroup[infobox.round]].question.Count - 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the edited text as the current topic's heading, even when empty, then redraws. The
    /// two Debug.Log lines only report whether text was entered.
    /// </summary>
    public void UpdateHeaderFromInput(InputField input)
    {
        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];

        if (input.text.Length > 0)
            Debug.Log("Text has been entered");
        else if (input.text.Length == 0)
            Debug.Log("Main Input Empty");

        topicData.heading = input.text;

        SetupQuestion();
    }

    /// <summary>
    /// Same pattern for the current question's text.
    /// </summary>
    public void UpdateQuestionFromInput(InputField input)
    {
        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];
        QuestionGroup questionGroup = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]];
        QD_Question questionData = questionGroup.question[nQuestion[infobox.round]];

        if (input.text.Length > 0)
            Debug.Log("Text has been entered");
        else if (input.text.Length == 0)
            Debug.Log("Main Input Empty");

        questionData.question = input.text;
        
        SetupQuestion();
    }

    /// <summary>
    /// Reads the topic, group and question selected by the current round's cursors. Only a null
    /// quiz or an empty topic list stops it early.
    /// </summary>
    public void SetupQuestion()
    {
        //Sanity
        if (GameDataJSON_Data.data.quiz == null) return;
        if (GameDataJSON_Data.data.quiz.topic.Count == 0) return;

        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];
        string topicString = topicData.heading;
        QuestionGroup questionGroup = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]];
        QD_Question questionData = questionGroup.question[nQuestion[infobox.round]];

        foreach (GameObject text in topicText)
        {
            if (text == null) continue;

            // When the slot holds an InputField, the heading goes into that field and the first
            // Text found under the slot is disabled. Otherwise the heading goes straight into the
            // first Text.
            InputField textCont = text.GetComponentInChildren<InputField>();
            if (textCont)
            {
                textCont.text = topicString;
                Text textContText = text.GetComponentInChildren<Text>();
                if (textContText != null)
                {
                    textContText.enabled = false;
                }
            }
            else
            {
                Text textCont1 = text.GetComponentInChildren<Text>();
                if (textCont1 != null)
                {
                    textCont1.text = topicString;
                }
            }
        }

        string questionString = questionData.question;

        foreach (GameObject text in questionText)
        {
            if (text == null) continue;

            InputField textCont = text.GetComponentInChildren<InputField>();
            if (textCont != null)
            {
                textCont.text = questionString;
            }
            else
            {
                Text textCont1 = text.GetComponentInChildren<Text>();
                if (textCont1 != null)
                {
                    textCont1.text = questionString;
                }
            }
        }

        //Assume 0 is correct always
        if (buttons[0] != null)
        {
            InputField textCont = buttons[0].GetComponentInChildren<InputField>();
            if (textCont != null)
            {
                textCont.text = questionData.GetCorrectAnswer().answer;
            }
            else
            {
                Text textCont1 = buttons[0].GetComponentInChildren<Text>();
                if (textCont1 != null)
                {
                    textCont1.text = questionData.GetCorrectAnswer().answer;
                }
            }
        }

        //Wrong answers
        for (int x = 1; x < buttons.Length; x++)
        {
            if (buttons[x] == null) continue;

            InputField textCont = buttons[x].GetComponentInChildren<InputField>();
            if (textCont != null)
            {
                textCont.text = questionData.GetWrongAnswer(x - 1).answer;
            }
            else if (buttons[x] != null)
            {
                Text textCont1 = buttons[x].GetComponentInChildren<Text>();
                if (textCont1 != null)
                {
                    textCont1.text = questionData.GetWrongAnswer(x - 1).answer;
                }
            }
        }

        //Wrong mouse over 
        int wrongAnswerIndex = 0;
        foreach(WrongOrDontKnowDialog dialog in wrongDontKnow)
        {
            // A null slot still advances the index, so dialog i stays paired with wrong answer i.
            if (dialog == null) { wrongAnswerIndex++; continue; }

            dialog.headingText.text = questionData.GetCorrectAnswer().answer;
            dialog.explanationText.text = questionData.GetWrongAnswer(wrongAnswerIndex).explain;

            if (dialog.explanationTextInput)
            {
                dialog.explanationTextInput.text = questionData.GetWrongAnswer(wrongAnswerIndex).explain;
            }

            dialog.SetDialogueAsWrongDialog(true, false);

            wrongAnswerIndex++;
        }

        //Round 1 stuff
        wrongAnswerIndex = 0;
        foreach (GameObject text in answerText)
        {
            if (text == null) continue;

            Text textCont = text.GetComponentInChildren<Text>();
            textCont.text = "Answer : " + questionData.GetWrongAnswer(wrongAnswerIndex).answer;

            wrongAnswerIndex++;
        }

        if (outOfTime != null)
        {
            outOfTime.explanationText.text = questionData.GetCorrectAnswer().explain;
        }

        if (dontKnowDialog != null)
        {
            dontKnowDialog.headingText.text = questionData.GetCorrectAnswer().answer;
            dontKnowDialog.explanationText.text = questionData.GetCorrectAnswer().explain;
            dontKnowDialog.SetDialogueAsWrongDialog(false, false);
        }

        // Runs last so the ID labels and problem flag match the question just drawn.
        SetupInfoText();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only acts while the object is active in the hierarchy. Moving past the last question of the
    /// last topic wraps round to the first.
    /// </summary>
    public void OnClickNextQuestion()
    {
        if (gameObject.activeInHierarchy)
        {
            IncrementQuestionGroupTopic();
            SetupQuestion();
        }
    }

    /// <summary>
    /// Moving back from the very first question wraps to the last question of the last topic.
    /// </summary>
    public void OnClickPrevQuestion()
    {
        if (gameObject.activeInHierarchy)
        {
            DecrementQuestionGroupTopic();
            SetupQuestion();
        }
    }

    /// <summary>
    /// Fixed-index wrappers that can each be bound to a single-argument InputField event. Index 0
    /// is the correct answer, and 1 to 3 are wrong answers 0 to 2.
    /// </summary>
    public void UpdateButtonFromInput0(InputField input)
    {
        UpdateButtonFromInput(input, 0);
    }
    public void UpdateButtonFromInput1(InputField input)
    {
        UpdateButtonFromInput(input, 1);
    }
    public void UpdateButtonFromInput2(InputField input)
    {
        UpdateButtonFromInput(input, 2);
    }
    public void UpdateButtonFromInput3(InputField input)
    {
        UpdateButtonFromInput(input, 3);
    }
    
    /// <summary>
    /// Example: UpdateButtonFromInput3 writes input.text into wrong answer 2. The redraw afterwards
    /// pushes the new value to every field that shows it.
    /// </summary>
    public void UpdateButtonFromInput(InputField input, int button)
    {
        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];
        QuestionGroup questionGroup = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]];
        QD_Question questionData = questionGroup.question[nQuestion[infobox.round]];

        if (button == 0)
        {
            questionData.GetCorrectAnswer().answer = input.text;
        }
        else
        {
            questionData.GetWrongAnswer(button - 1).answer = input.text;
        }
        SetupQuestion();
    }

    //0 = wrong 1, 1 = wrong 2
    public void UpdateExplanationFromInput(InputField input, int answerExplain)
    {
        // answerExplain picks both the dialog slot and the wrong answer, matching the pairing
        // SetupQuestion sets up. The text is taken from the dialog's own explanationTextInput. A
        // null dialog returns at once, and a dialog without that input writes nothing but still
        // redraws.
        WrongOrDontKnowDialog dialog = wrongDontKnow[answerExplain];
        if (dialog == null) return;

        QD_Topic topicData = GameDataJSON_Data.data.quiz.topic[nTopicIndex[infobox.round]];
        QuestionGroup questionGroup = topicData.round[infobox.round].questionGroup[nQuestionGroup[infobox.round]];
        QD_Question questionData = questionGroup.question[nQuestion[infobox.round]];

        if (dialog.explanationTextInput != null)
        {
            questionData.GetWrongAnswer(answerExplain).explain = dialog.explanationTextInput.text;
        }

        SetupQuestion();
    }
    /// <summary>
    /// Binds slot 0, the first wrong answer's explanation, to a single-argument event.
    /// </summary>
    public void UpdateExplanationFromInput0(InputField input)
    {
        UpdateExplanationFromInput(input, 0);
    }
}
