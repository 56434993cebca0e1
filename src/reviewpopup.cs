/*
 * Reusable modal message box. Each Set method writes the text, shows or hides the OK and Cancel
 * buttons and activates the popup. OK hides it and then runs the one stored callback, while Cancel
 * only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class reviewpopup : MonoBehaviour
{
    public delegate void OnButtonClicked();

	public Text popupText;
	public Button okButton, cancelButton;

	// Use this for initialization
	void Start ()
    {
	    
	}

    OnButtonClicked callbackOK;

    public void SetNoButton(string text)
    {
        popupText.text = text;
		okButton.gameObject.SetActive(false); cancelButton.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

	public void SetOK(string text, OnButtonClicked callbackOK = null)
    {
        this.callbackOK = callbackOK;

		popupText.text = text;
		okButton.gameObject.SetActive(true); cancelButton.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void SetOkCancel(string text, OnButtonClicked callbackOK = null)
    {
        this.callbackOK = callbackOK;

		popupText.text = text;
		okButton.gameObject.SetActive(true); cancelButton.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

	/// <summary>
	/// Hiding comes before the callback, so a callback that reopens the popup, as the chained
	/// confirmations do, stays visible.
	/// </summary>
	public void OnOkButton()
    {
        gameObject.SetActive(false);

        if (callbackOK != null)
            callbackOK();
    }

	public void OnCancelButton()
    {
        gameObject.SetActive(false);
    }
}
