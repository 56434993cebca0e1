/*
 * Forwards a click to its ButtonList, passing the Button it wraps; buttonList and index are set
 * from outside, and the highlight starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyButton : MonoBehaviour
{
	public Button button { get; set; }
	public int index { get; set; }
	public ButtonList buttonList { get; set; }
	public Image highlight;

	private void Awake()
	{
		if (this.button == null)
		{
			this.button = base.GetComponentInChildren<Button>();
		}
		if (this.highlight)
		{
			this.highlight.enabled = false;
		}
	}

	public void OnButtonClick()
	{
		this.buttonList.OnClick(this.button);
	}
}
