/*
 * An OpenClose dialog that shows an error message with a retry button and an optional cancel
 * button labelled with the cancel text. The stored callback receives true on retry and false on
 * cancel before the dialog closes. The dialog opens on enable and again on SetupDialogue.
 */
using UnityEngine;
using TMPro;

public class simpleServerError : OpenClose
{
    public GameObject cancelButton;

    void OnEnable ()
    {
        Open(false);     
    }

    DialogueResponseCallback retry;
    public TextMeshProUGUI displayedText;

    public void SetupDialogue(string errorMessage, DialogueResponseCallback retry, string cancel = null )
    {
        if (cancelButton)
        {
            if (cancel != null)
            {
                cancelButton.gameObject.SetActive(true);
                cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = cancel;
            }
            else
                cancelButton.gameObject.SetActive(false);
        }
        if (displayedText)
        {
            displayedText.text = errorMessage;
        }

        this.retry = retry;

        Open(false);
    }

    public void OnClick_Retry()
    {
        ButtonAudio.instance.Neutral();
        // A null callback is allowed; the dialog still closes.
        retry?.Invoke(true);
        HandleCloseAnimations();
    }

    public void OnClick_Cancel()
    {
        ButtonAudio.instance.Neutral();
        retry?.Invoke(false);
        HandleCloseAnimations();
    }

    void HandleCloseAnimations()
    {
        Close(false);
    }
}
