/*
 * Relays text typed into an editor field to the QuestionEditor singleton, as either the question
 * text or one answer. The answer's index comes from this field's button within AnswerButtons.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionEditorInputField : MonoBehaviour
{
    InputField inputField;
    public AnswerButtons answerButtons;
    Button button;

    private void OnEnable()
    {
        // Each reference is looked up once and then cached.
        if(inputField == null)
        {
            inputField = GetComponentInChildren<InputField>();
        }

        if (answerButtons == null)
        {
            answerButtons = GetComponentInParent<AnswerButtons>();
        }

        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }

        if (inputField)
        {
            // On every enable the field's text is cleared and the field is hidden.
            inputField.textComponent.text = string.Empty;
            inputField.gameObject.SetActive(false);
        }
    }

    public void EditQuestion(string text)
    {
        QuestionEditor.instance.QuestionEdit(text);
    }
    public void EditAnswer(string text)
    {
        // Index 0 means the correct answer. A higher index selects a wrong answer in
        // SetAnswerText.
        int index = answerButtons.Index(button);
        QuestionEditor.instance.AnswerEdit(text, index);
    }

    public void OnEndEdit(string text)
    {
        if (inputField)
        {
            inputField.textComponent.text = string.Empty;
        }
    }
}
