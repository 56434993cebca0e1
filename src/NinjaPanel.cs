/*
 * Two buttons set the next panel, ninja path or skill level, before handing off through
 * PanelButtonPressed.
 */
using UnityEngine;

public class NinjaPanel : IntroPanel
{
	public GameObject skillLevel;
	public GameObject nextPanelNinja;

	public void OnClickContinue ()
	{
		nextObject = nextPanelNinja;
		PanelButtonPressed();
	}
	public void OnClickBack()
	{
		nextObject = skillLevel.gameObject;
		PanelButtonPressed();
	}
}
