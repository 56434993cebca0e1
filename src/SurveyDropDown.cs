/*
 * State for one survey drop-down: its current selection, selector, child drop-downs and flags.
 * Enabling it hides the unanswered marker.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SurveyDropDown : MonoBehaviour
{
    public TMP_Dropdown dropdown;
    public TextMeshProUGUI unanswered;
    public string selection = string.Empty;
    public string selector { get; set; }
    public bool firstRemoved = false;
    public List<SurveyDropDown> child = new List<SurveyDropDown>();
    /// <summary>
    /// Starts true; SurveyDropDownEvent clears it and ignores the first toggle-on it sees.
    /// </summary>
    public bool firstSelect = true;

    private void OnEnable() 
    {
        unanswered.enabled = false;
    }
}
