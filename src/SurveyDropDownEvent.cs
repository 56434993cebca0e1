/*
 * Relays a drop-down item's toggle turning on to the parent Survey, passing the option whose text
 * matches the item's label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SurveyDropDownEvent : MonoBehaviour
{
    public Survey survey;
    public SurveyDropDown surveyDropDown;
    public Toggle toggle;

    public void SelectOnChanged(bool last)
    {
        if (toggle.isOn)
        {
            // The first toggle-on seen for this drop-down only clears the flag and is not
            // forwarded.
            if (surveyDropDown.firstSelect)
            {
                surveyDropDown.firstSelect = false;
                return;
            }
            survey = GetComponentInParent<Survey>();
            foreach(var option in surveyDropDown.dropdown.options)
            {
                // Compares each option with the first TextMeshPro label under this item; if no
                // option text matches, nothing is sent.
                if(option.text == gameObject.GetComponentInChildren<TextMeshProUGUI>().text)
                {
                    survey.SelectOnChanged(surveyDropDown, option);
                    return;
                }
            }
        }
    }
}
