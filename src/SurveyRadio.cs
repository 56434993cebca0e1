/*
 * Colours a radio answer button on or off. On a click or a reset, it clears the unanswered warning
 * on the current Survey's radio and scale sections. Each frame it keeps its layout element's
 * minimum height equal to the label's rendered height, so long answers get room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SurveyRadio : MonoBehaviour
{
	public Toggle toggle;
	public Image button;
    public Image highlight;
	public TextMeshProUGUI text;
	public Color off;
	public Color on;
	public List<SurveyRadio> questions = new List<SurveyRadio>();
	private bool toggled;
    LayoutElement layoutElement;


    void OnEnable()
    {
        // Fetched on each enable; when no LayoutElement is found, the height sync in Update is
        // skipped.
        layoutElement = gameObject.GetComponentInChildren<LayoutElement>();
    }

    /// <summary>
    /// Resets the button to the off colour and clears the same unanswered warnings a click does.
    /// </summary>
    public void Off()
	{
		button.color = off;
		toggled = false;
		Survey.instance.radioData.unanswered.color = Survey.instance.notAnswered;
		Survey.instance.radioData.unansweredImage.enabled = false;
        Survey.instance.scaleData.unanswered.color = Survey.instance.notAnswered;
        Survey.instance.scaleData.unansweredImage.enabled = false;

    }

	public void OnButtonClick()
    {
		// The colour follows toggle.isOn, so a click that leaves the toggle off shows the off
		// colour.
		if(toggle.isOn) button.color = on;
		else button.color = off;
		toggled = true;
		Survey.instance.radioData.unanswered.color = Survey.instance.notAnswered;
		Survey.instance.radioData.unansweredImage.enabled = false;
        Survey.instance.scaleData.unanswered.color = Survey.instance.notAnswered;
        Survey.instance.scaleData.unansweredImage.enabled = false;

    }


    private void Update()
    {
        if( layoutElement != null )
        {
            // Compares first, so the min height, and with it the layout, only changes when the
            // text's rendered height changes.
            if(text.renderedHeight != layoutElement.minHeight)
            {
                layoutElement.minHeight = text.renderedHeight; 
            } 
        }
    }
}
