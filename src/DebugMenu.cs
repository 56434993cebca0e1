/*
 * Debug menu panel. On enable it hides its sub-dialogues and copies the GeneralData.debugInfo
 * flags, question mode and resetProgress into its toggles and dropdown. On exit it writes the
 * toggles back, parses the percent field, saves player prefs and closes itself. Other buttons open
 * the info dialogue or the second panel, or force a progress reset that rebuilds the player
 * session and passes a fresh session and zeroed leaderboard entries to ServerDataSender.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DebugMenu : MonoBehaviour
{
    public GameObject DebugInfo1Dialogue;
    public GameObject Panel2;

    [Header("Panel 1")]
    public Toggle OneTopicOnly;
    public Toggle AlwaysCorrect;
    public GameObject percentCorrect;
    public Toggle AlwaysPass;
    public Toggle UnlockAllLevels;
    public Toggle ResetProgress;

    public Dropdown dropDown;

 
    private void OnEnable()
    {
       Panel2.SetActive(false);
       DebugInfo1Dialogue.SetActive(false);

        if(AlwaysPass)
            AlwaysPass.isOn = GeneralData.debugInfo.alwaysPass;
        if(UnlockAllLevels)
            UnlockAllLevels.isOn = GeneralData.debugInfo.unlockAllLevels;

        // ResetProgress is used here and in ExitButtonPressed with no null check, unlike the other
        // toggles, so it has to be assigned in the inspector.
        ResetProgress.isOn = GeneralData.resetProgress;
        if(OneTopicOnly)
            OneTopicOnly.isOn = GeneralData.debugInfo.oneTopicOnly;
        if(AlwaysCorrect)
            AlwaysCorrect.isOn = GeneralData.debugInfo.alwaysCorrect;
        if(dropDown)
            dropDown.value = (int)GeneralData.debugInfo.debugQuestionMode;

        // Brings the percent field's visibility and text into line with the AlwaysCorrect toggle
        // set just above.
        OnClickAllCorrect();
    }
    

    public void ExitButtonPressed()
    {
        if(AlwaysCorrect)
            GeneralData.debugInfo.alwaysCorrect = AlwaysCorrect.isOn;
        if(OneTopicOnly)
            GeneralData.debugInfo.oneTopicOnly = OneTopicOnly.isOn;
        if(UnlockAllLevels)
            GeneralData.debugInfo.unlockAllLevels = UnlockAllLevels.isOn;
        if(AlwaysPass)
            GeneralData.debugInfo.alwaysPass = AlwaysPass.isOn;

        int percent;
        // The field holds a whole percentage: "75" becomes 0.75, "150" clamps to 1 and "-20"
        // clamps to 0. Non-numeric text leaves the stored value unchanged.
        if (GeneralData.debugInfo.alwaysCorrect
            && percentCorrect && int.TryParse(percentCorrect.GetComponentInChildren<InputField>(true).text, out percent))
        {
            GeneralData.debugInfo.percentCorrect = Mathf.Clamp((float)percent / 100f, 0f, 1f);
        }

        GeneralData.resetProgress = ResetProgress.isOn;
        GeneralData.WriteAndSavePlayerPrefs("DebugMenu ExitButtonPressed");

        gameObject.SetActive(false);
    }


    public void SetDebugQuestionMode(int val)
    {
        // The dropdown index is cast directly to DebugQuestionMode, so the order of the dropdown
        // options has to follow the order of the enum.
        GeneralData.debugInfo.debugQuestionMode = (DebugQuestionMode)dropDown.value;
    }

    public void OnClickInfoButton()
    {
        DebugInfo1Dialogue.SetActive(true);
    }

    public void OnClickPanel2Button()
    {
        Panel2.SetActive(true);
    }

    public void OnClickForceLoadQuestions()
    {
    }

    public void OnClickForceResetProgress()
    {
        GeneralData.ResetPlayerSession();

        GeneralData.savedData.dateTimeSaved = System.DateTime.Now.ToString("O");
        // The save time is stamped before the session is added, and Add_Leaderboard is then called
        // for indices 0 and 1 with zero values.
        ServerDataSender.AddPlayerSession();
        ServerDataSender.Add_Leaderboard(0, 0, 0);
        ServerDataSender.Add_Leaderboard(1, 0, 0);
    }

    public void OnClickAllCorrect()
    {
        if (percentCorrect)
        {
            percentCorrect.SetActive(AlwaysCorrect.isOn);
            // Shows the stored fraction as a rounded whole percentage; for example 0.42 displays
            // as 42.
            percentCorrect.GetComponentInChildren<InputField>(true).text = ((int)Mathf.Round(GeneralData.debugInfo.percentCorrect * 100f)).ToString();
        }
    }
}
