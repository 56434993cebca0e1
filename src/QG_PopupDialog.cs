/*
 * Drives a popup with a heading, explanation text and one OK button that calls a callback set by
 * its owner. Awake finds the first Button and InputField among the popup's children, and Start
 * hooks the button to OkButtonPressed and opens the animator in its closed state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QG_PopupDialog : MonoBehaviour
{
	public TextMeshProUGUI headingText;
	public TextMeshProUGUI explanationText;

	public InputField explanationTextInput; // Admin Editable

	private EMOpenCloseMotion OCanimation;
	protected PopupOkButtonCallback callbackOkPressed;

    private Button okButton;

    public virtual void Awake()
    {
        okButton = GetComponentInChildren<Button>();
        explanationTextInput = GetComponentInChildren<InputField>();
    }

    public virtual void OnEnable()
    {
        // Make sure our animator is closed 
        if (OCanimation)
        {
		    OCanimation.HideUIElement();
		    OCanimation.SetStateToClose();
		    OCanimation.Open(false);
        }
    }

    void Start()
	{
		this.OCanimation = this.GetComponent<EMOpenCloseMotion>();
		if (this.OCanimation != null)
			this.OCanimation.Open(false);

		if (okButton)
	    {
		    this.okButton.onClick.AddListener(() => { this.OkButtonPressed(); });
	    }
    }

	public void SetText(string header, string explanation)
	{
		if(headingText)
		{
			this.headingText.text = header;
			this.explanationText.text = string.Empty;
		}
		else
		{
			// For Question Generator
			this.explanationText.text = "<color=#FFF568>" + translate.instance.ConvertString("Explanation:") + "</color>\n";
		}
		this.explanationText.text = this.explanationText.text + explanation;
	}

	public void SetExplanationText(string explanation)
	{
		this.explanationText.text = explanation;
	}

    public void SetButtonCallback(PopupOkButtonCallback callbackOkPressed)
	{
        this.callbackOkPressed = callbackOkPressed;
	}

	/// <summary>
	/// Button Events
	/// </summary>

	public void OkButtonPressed()
	{
		Debug.Assert(this.callbackOkPressed != null);
		// The assert only reports a missing callback; the press is then ignored.
		if(callbackOkPressed == null) return;

		this.callbackOkPressed();
	}
}
