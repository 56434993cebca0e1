/*
* QuitButtonSetup.cs
*
* Shows the quit/sign out button only while the player is logged in
*/

using UnityEngine;

/// <summary>
/// Visibility is re-checked on every enable, so a change in login state shows up the next time this
/// opens.
/// </summary>
public class QuitButtonSetup : MonoBehaviour
{
    public GameObject quitSignOutButton;    

    void OnEnable()
    {
        if (quitSignOutButton)
        {
            if (GeneralData.LoggedIn)
                quitSignOutButton.SetActive(true);
            else
                quitSignOutButton.SetActive(false);
        }
    }
}
