/*
 * Intro panel where the player picks Normal or Ninja difficulty. Each button records a GAWrapper
 * marker, sets GeneralData.GameMode, selects the matching next panel and then advances through
 * PanelButtonPressed.
 */
using UnityEngine;
using TMPro;

public class difficultyLevelPanel : IntroPanel 
{
    public GameObject nextPanelNormal;
    public GameObject nextPanelNinja;
    public TextMeshProUGUI panelDescription;

    public void OnClick_Ninja()
    {
        GAWrapper.Marker("Difficulty Level", "Ninja"); 
        GeneralData.GameMode = GameMode.Ninja;
        nextObject = nextPanelNinja;
        PanelButtonPressed();
    }

    public void OnClick_Normal()
    {
        GAWrapper.Marker("Difficulty Level", "Normal");
        GeneralData.GameMode = GameMode.Normal;
        nextObject = nextPanelNormal;
        PanelButtonPressed();
    }
}
