/*
 * Component holding the toggle group for one radio question's answers.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class SurveyRadioQuestion : MonoBehaviour {

	public ToggleGroup questionParent;

}
