/*
 * Drives a star-rating row of survey buttons: clicking one lights it and every button before it,
 * and Stars reads the rating back from those highlights.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonList : MonoBehaviour {
	public TextMeshProUGUI subQuestion;
	public TextMeshProUGUI start;
	public TextMeshProUGUI end;
	public TextMeshProUGUI unanswered;
	public Transform buttonParent;
	public List<SurveyButton> buttons;

	public void OnEnable() {
		buttons = GetComponentsInChildren<SurveyButton>().ToList();
	}

	public void OnClick(Button selected) {
		// Progress is counted only on the first answer; any highlight already lit means a rating
		// was given before.
		bool first = true;
		for (int i = 0; i < buttons.Count; i++) {
			if (buttons[i].highlight.enabled) {
				first = false;
				break;
			}
		}

		if (first) Survey.instance.IncrementProgress();

		for (int i = 0; i < buttons.Count; i++) {
			if (buttons[i].isActiveAndEnabled) buttons[i].highlight.enabled = false;
		}

		// Lights buttons from index 0 up to the selected one, so clicking the third lights three.
		for (int i = 0; i < buttons.Count; i++) {
			buttons[i].highlight.enabled = true;
			if (buttons[i].button == selected) {
				unanswered.enabled = false;
				break;
			}
		}
	}
	/// <summary>
	/// Scans from the end for the last lit highlight, e.g. returns 3 when three are lit, or 0 when
	/// none are.
	/// </summary>
	public int Stars() {
		for (int i = buttons.Count - 1; i >= 0; i--)
			if (buttons[i].highlight.enabled) return i + 1;

		return 0;
	}
}
