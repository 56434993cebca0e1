/*
 * Intro panel that passes on to the continue-welcome panel whenever it is enabled. Its Yes and No
 * handlers log the choice, set the next prompt 30 days ahead and then advance to the same panel.
 * Yes advances only after the OneSignal prompt reports the user's answer.
 */
using UnityEngine;
using TMPro;

public class PushNotificationsPanel : IntroPanel
{
    public GameObject nextPanelContinueWelcome;
    public TextMeshProUGUI panelDescription;
    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// nextObject must be set before PanelButtonPressed runs. The panel then hides itself.
    /// </summary>
    private void GotoContinueWelcomePanel()
    {
        nextObject = nextPanelContinueWelcome;
        PanelButtonPressed();
        this.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        base.OnEnable();    

        if(oneSignalWrapper.HaveAskedForPermision() == true)
        {
            GotoContinueWelcomePanel();
            return;
        }

        if(GeneralData.NextNotificationPrompt > System.DateTime.Now)
        {
            GotoContinueWelcomePanel();
            return;
        }else
        {
            GotoContinueWelcomePanel();
            return;
        }
    }

    void SetNextPromptTime()
    {
        // Example: a choice made now blocks the next prompt until 30 days from now.
        GeneralData.NextNotificationPrompt = System.DateTime.Now.AddDays(30);
    }

    public void OnClick_Yes()
    {
        SetNextPromptTime();
        GAWrapper.Marker("PushNofifcationsMsg", "Yes");
        OneSignal.PromptForPushNotificationsWithUserResponse(OneSignal_promptForPushNotificationsReponse);
    }

    /// <summary>
    /// Called by OneSignal with the user's answer. It logs the answer and then advances like the
    /// other paths.
    /// </summary>
    void OneSignal_promptForPushNotificationsReponse(bool accepted)
    {
        Debug.Log("OneSignal_promptForPushNotificationsReponse: " + accepted);
        GAWrapper.Marker("PushNofifcations_USERRESPONSEMsg", accepted.ToString() );
        nextObject = nextPanelContinueWelcome;
        PanelButtonPressed();
    }

    public void OnClick_No()
    {
        SetNextPromptTime();
        GAWrapper.Marker("PushNofifcationsMsg", "No");
        // Only the No path also sets the game mode to Normal.
        GeneralData.GameMode = GameMode.Normal;
        
        nextObject = nextPanelContinueWelcome;
        PanelButtonPressed();
    }
}
