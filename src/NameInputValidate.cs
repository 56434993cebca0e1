using UnityEngine;
using UnityEngine.UI;

public class NameInputValidate : MonoBehaviour 
{
	public InputField nameInputToValidate;
	Button nextButton;
	ColourPingPongImage cppi;

	// Use this for initialization
	void Start () 
	{
		nextButton = gameObject.GetComponent<Button>();
		cppi = gameObject.GetComponent<ColourPingPongImage>();
	}
	
	/// <summary>
	/// Only the length is checked: eight or more characters passes.
	/// </summary>
	bool VerifyName(string address)
	{
		return address.Length >= 8;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs every frame, so the button and its highlight follow the input as the text changes.
		if (nextButton)
		{
			string test = nameInputToValidate.text;
			
			if (VerifyName(test))
			{
				if (cppi)
					cppi.enabled = true;
				nextButton.interactable = true;
			}
			else
			{
				if (cppi)
					cppi.enabled = false;
				nextButton.interactable = false;
			}
		}//if parent button asserted
	}// Update
}
