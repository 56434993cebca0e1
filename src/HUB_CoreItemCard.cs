/*
 * A Unity UI card for one course: it shows a background and a logo chosen by course type, a title
 * and description, and a launch button whose label is translated and whose colours come either
 * from a given colour pair or from a fixed label-to-colour table. SetBuildInfo ties the card to a
 * feedback entry that is shared per public id, reusing a matching entry in
 * HUB_Feedback.feedbackList or adding a new one. Initialise resets the button image's tint and
 * then applies the normal colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class HUB_CoreItemCard : MonoBehaviour
{
	public Image backgroundImage;
	public Image courseTypeImage;
	public TextMeshProUGUI courseNameText;
	public TextMeshProUGUI courseExplanationText;
	public TextMeshProUGUI buttonText;
	public Button launchButton;

	public HUB_Feedback.Feedback.Display feedbackDisplay;
	public HUB_Feedback.Feedback feedback;

	[Header("images which are used in the background")]
	public Sprite[] backgrounds;
	[Header("images which are used as the course logo")]
	public Sprite[] courseTypeImages;

	[Header("Button Colours")]
	public Color normal;
	public Color download;
	public Color disabled;
	public Color passed;
	public Color complete;

	private BuildInfo buildInfo;

	public HUB_PanelDataItem panelDataItem { get; set; }

	private bool requiresDownload;

	public bool NeedToDownloadCourse ()
	{
		return requiresDownload;
	}

	public void Initialise ()
	{
		// Under a colour-tint transition, Unity multiplies the graphic's colour by the
		// colour-block colour, so opaque white lets the block alone decide what is shown.
		Image image = launchButton.gameObject.GetComponent<Image>();
		if(image)
		{
			image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		SetButtonNormal();
	}

	public void SetCourseType (APPTYPE type)
	{
		if (backgroundImage != null)
		{
			// Both the array length and a null slot are checked, so a type with no sprite keeps
			// the current one; type 3 with two backgrounds leaves the background unchanged.
			if (backgrounds.Length > (int)type)
			{
				if (backgrounds[(int)type] != null)
				{
					backgroundImage.sprite = backgrounds[(int)type];
				}
			}
		}
		if (courseTypeImage != null)
		{
			if (courseTypeImages.Length > (int)type)
			{
				if (courseTypeImages[(int)type] != null)
				{
					courseTypeImage.sprite = courseTypeImages[(int)type];
				}
			}
		}
	}

	public void SetCourseText (string courseTitle, string courseDescription)
	{
		if (courseNameText != null)
			courseNameText.text = courseTitle;
		if (courseExplanationText != null)
			courseExplanationText.text = courseDescription;
	}

	public void SetBuildInfo (BuildInfo buildInfo, HUB_PanelDataItem cardInfo, string public_id)
	{
		this.buildInfo = buildInfo;
		// Entries are matched by public_id. The first match is restored onto this card and the
		// method returns, so the list gets no duplicate.
		foreach (HUB_Feedback.Feedback search in HUB_Feedback.feedbackList)
		{
			if (search.public_id == public_id)
			{
				search.FeedbackRestore(this);
				feedback = search;
				return;
			}
		}

		feedback = new HUB_Feedback.Feedback(this, public_id);
		HUB_Feedback.feedbackList.Add(feedback);
	}

	public BuildInfo GetBuildInfo ()
	{
		return buildInfo;
	}

	public void SetTempButtonText (string text)
	{
		if (buttonText != null)
		{
			// The label is translated before display, while SetButtonText's switch matches the
			// untranslated key.
			buttonText.text = translate.instance.ConvertString(text);
		}
	}

	public void SetButtonText (string text, HUB_Main.ButtonAndTextColor color, bool useColor = false)
	{
		SetTempButtonText(text);

		if (useColor)
		{
			SetButtonColour(color.image);
			if (buttonText != null)
				buttonText.color = color.text;
		}
		else
		{
			// The match is exact and case-sensitive, and any other label gets the normal colour;
			// "PASSED" maps to passed, but "Passed" maps to normal.
			switch (text)
			{
				case ("Download"): SetButtonColour(download); break;
				case ("Unavailable"): SetButtonColour(download); break;
				case ("Checking"): SetButtonColour(download); break;
				case ("Play"): SetButtonColour(passed); break;
				case ("Play More"): SetButtonColour(passed); break;
				case ("PASSED"): SetButtonColour(passed); break;
				case ("View"): SetButtonColour(complete); break;
				case ("Done"): SetButtonColour(disabled); break;
				case ("RUNNING"): SetButtonColour(disabled); break;
				default: SetButtonColour(normal); break;
			}
		}
	}

	public void Disablebutton (bool disable)
	{
		if (launchButton != null)
		{
			Debug.Log(buildInfo.productName + " " + disable);
			launchButton.interactable = !disable;
		}
	}

	public void SetButtonNormal ()
	{
		SetButtonColour(normal);
	}

	public void SetButtonColour (Color color)
	{
		// ColorBlock is a struct, so it is copied, edited and assigned back.
		var colors = launchButton.colors;
		colors.normalColor = color;
		// Highlighted is 10% brighter and pressed is 25% darker. Multiplying a Color also scales
		// alpha, so normal (0.5,0.5,0.5,1) gives highlighted (0.55,0.55,0.55,1.1) and pressed
		// (0.375,0.375,0.375,0.75).
		colors.highlightedColor = color * 1.1f;
		// The disabled tint is always the inspector's disabled colour, whatever colour is passed
		// in.
		colors.disabledColor = disabled;
		colors.pressedColor = color * 0.75f;
		launchButton.colors = colors;
	}

	public void CheckServer (string UnavailableText, string DownloadText)
	{
	}

	private void SetRequiresDownload (bool requiresDownload)
	{
		this.requiresDownload = requiresDownload;
	}
}
