/*
 * Shows answer feedback in a QG_PopupDialog, colouring the panel, the button label and a darker
 * scrollbar by result type. SetDialogueTypeAndCallbackAndText sets colour, callback and text in
 * one call, while SetDialogueAsWrongDialog only recolours. Each frame, Update stretches the
 * explanation text to its rendered height so the scroll view can scroll it. SetOnClose and
 * OnClosed pass a close callback through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WrongOrDontKnowDialog : QG_PopupDialog
{
    public ScrollRect scrollRect;
    public Scrollbar scrollbar;
    public string extraText;

    public enum DialogueType { Wrong, DontKnow, OutOfTime, correct, partial }
    OnClose onClose;
    Color colour = Color.white;
    public DialogueColors dialogueColors;
    Button wrongButton;
    [Serializable]
    public class DialogueColors
    {
        public Color wrong, dontknow, outOfTime, correct, partial;
    }

    public delegate void OnClose();

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The first Button under this object is looked up once, on the first enable, and kept from
        // then on.
        if(wrongButton == null)
        {
            wrongButton = this.GetComponentInChildren<Button>();
        }
    }

    /// <summary>
    /// Replaces every match of oldValue using the given comparison, so case-insensitive replacement
    /// is possible. The search resumes after the inserted text, so a newValue that contains
    /// oldValue is not replaced again. Example with OrdinalIgnoreCase: aXbx with x and yy gives
    /// ayybx, then ayybyy.
    /// </summary>
    public static string Replace(string originalString, string oldValue, string newValue, StringComparison comparisonType)
    {
        int startIndex = 0;
        int pos;
        while ((pos = originalString.IndexOf(oldValue, startIndex, comparisonType)) != -1)
        {
            originalString = originalString.Substring(0, pos) + newValue + originalString.Substring(pos + oldValue.Length);
            startIndex = pos + newValue.Length;
        }
        return originalString;
    }

    public void SetDialogueTypeAndCallbackAndText(DialogueType type, PopupOkButtonCallback callbackOkPressed = null, string header = null, string explanation = null, List<string> correctAnswersText = null)
    {
        colour = Color.white;
        // correct, and any value not listed, use the correct colour.
        switch (type)
        {
            case DialogueType.Wrong:
                colour = dialogueColors.wrong;
                break;
            case DialogueType.DontKnow:
                colour = dialogueColors.dontknow;
                break;
            case DialogueType.OutOfTime:
                colour = dialogueColors.outOfTime;
                break;
            case DialogueType.partial:
                colour = dialogueColors.partial;
                break;
            case DialogueType.correct:
            default:
                colour = dialogueColors.correct;
                break;
        }

        Button button = GetComponentInChildren<Button>();
        TextMeshProUGUI text = null;
        if (button)
            text = button.GetComponentInChildren<TextMeshProUGUI>();

        // The first Image found among the children, inactive ones included, takes the full colour.
        GetComponentInChildren<Image>(true).color = colour;

        // The scrollbar gets the same hue and saturation at three quarters of the brightness; for
        // example, (1, 0.5, 0) becomes (0.75, 0.375, 0).
        Color.RGBToHSV(colour, out float H, out float S, out float V);
        V *= 0.75f;
        Color c = Color.HSVToRGB(H, S, V);

        scrollbar.GetComponentInChildren<Image>(true).color = c;

        //do the text
        if (text)
            text.color = colour;

        // A null callback leaves in place the one already set.
        if (callbackOkPressed != null)
            SetButtonCallback(callbackOkPressed);

        // Text changes only when a header or an explanation is given; a null explanation still
        // shows extraText, since string concatenation treats null as empty.
        if (header != null || explanation != null)
            SetText(header, explanation + extraText);

        if (GetComponentInParent<SelectableHandler>() != null)
        {
            GetComponentInParent<SelectableHandler>().Find("SetDialogueTypeAndCallbackAndText");
        }
    }

    public void SetDialogueAsWrongDialog(bool wrong, bool correct = false) // used to (only) change the colour
    {
        Button button = GetComponentInChildren<Button>();
        TextMeshProUGUI text = null;
        if (button)
            text = button.GetComponentInChildren<TextMeshProUGUI>();

        colour = Color.white;
        // wrong wins when both flags are true; neither gives the don't-know colour.
        if (wrong)
            colour = dialogueColors.wrong;
        else if (correct)
            colour = dialogueColors.correct;
        else
            colour = dialogueColors.dontknow;

        GetComponentInChildren<Image>().color = colour;

        //do the text
        if (text)
            text.color = colour;
    }

    void Update()
    {
        //update the size of the explanation text to fit its content
        if (scrollRect && scrollbar)
        {
            RectTransform rt = explanationText.GetComponent<RectTransform>();
            Vector2 v2 = rt.sizeDelta;
            v2.y = explanationText.renderedHeight;
            rt.sizeDelta = v2;
        }
    }

    public void WrongActivateButton(bool enable)
    {
        // Needs wrongButton, which is found on the first OnEnable.
        wrongButton.interactable = enable;
    }

    public void SetOnClose(OnClose callback)
    {
        onClose = callback;
    }

    public void OnClosed()
    {
        // The callback is kept after use, so each OnClosed call runs it again.
        if (onClose == null) return;
        onClose();
    }
}
