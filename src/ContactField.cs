/*
 * Drives one contact-form input and its instruction label. SetData stores the normal and invalid
 * label texts and the optional flag, and Validate decides which of those texts shows. Validate
 * resets the validated flag to true and, for required fields, fires onValidate. Listeners on
 * onValidate can call one of the check methods to overwrite the flag before SetValid redraws the
 * label in white or red. SetValid reads defaultData, so SetData must run before any validation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Text.RegularExpressions;

public class ContactField : MonoBehaviour
{
	[Header("Reference")]
	public TextMeshProUGUI intructionText;
	public InputField inputField;
	public Text inputPlaceholderText;
	public Text inputText;
	public bool optional;

	public UnityEvent onValidate;

	// JSON/Set Data
	[System.Serializable]
	public class ContactFieldData
	{
		public string intructionText;
		public string intructionTextInvalid;
		public string inputPlaceholderText;
		public bool optional;
	}

	/// <summary>
	/// Characters that NumericAndPlus keeps; the space and the plus sign are part of the set.
	/// </summary>
	public string allowedPhoneCharacters = "0123456789+ ";

	private bool validated;
	private ContactFieldData defaultData;

	//================================
	// Unity Functions
	//================================
	public void OnEnable()
	{
		// Clears any earlier failure so the field starts valid when shown again; the label itself
		// is only redrawn on the next SetValid.
		validated = true;
	}

	//================================
	// Public Functions
	//================================
	public void SetData(ContactFieldData contactFieldData)
	{
		defaultData = contactFieldData;

		inputPlaceholderText.text = contactFieldData.inputPlaceholderText;
		optional = contactFieldData.optional;

		SetValid();
	}

	/// <summary>
	/// Rebuilds the text, keeping only allowed characters in their order, and writes it to both
	/// texts; for example "+44 (0)7" becomes "+44 07".
	/// </summary>
	public void NumericAndPlus(string text)
	{
		string result = string.Empty;
		foreach (char letter in text)
		{
			if (allowedPhoneCharacters.Contains(letter.ToString()))
			{
				result += letter;
			}
		}
		inputText.text = result;
		inputField.text = result;
	}

	public bool Validate()
	{
		validated = true;
		// Optional fields skip the checks, so Validate returns true for them whatever was typed.
		if (optional == false)
		{
			onValidate.Invoke();
		}
		SetValid();
		return validated;
	}

	//================================
	// Private Helpers
	//================================
	public void SetValid()
	{
		if (validated)
		{
			intructionText.color = Color.white;
			intructionText.text = defaultData.intructionText;
		}
		else
		{
			intructionText.color = Color.red;
			intructionText.text = defaultData.intructionTextInvalid;
		}
	}

	public void ValidEmail()
	{
		validated = Regex.IsMatch(inputField.text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
	}

	public void ValidPhone()
	{
		// Every kept character counts, spaces and plus included, so "+44 1234" passes with exactly
		// 8.
		validated = inputField.text.Length >= 8;
	}

	public void ValidName()
	{
		validated = inputField.text.Length > 0;
	}

	public void ValidNumberOfEmployees()
	{
		validated = inputField.text.Length > 0;
	}
}
