/*
 * Reads and writes a student's preferences, currently just an avatar name, over HTTP at a URL
 * ending in GeneralData.Public_id. GetPreferences stores one static callback and sends a GET.
 * OnGetPreferencesFinished overwrites the shared static preferencesData from the reply and then
 * invokes that callback. GotAvatar, used as that callback, pushes a changed name into saved data
 * and the avatar chooser. PutAvatar goes the other way and posts the locally saved avatar.
 */
using System;
using UnityEngine;
using BestHTTP;

using RENSANOR;

public class StudentPreferences : MonoBehaviour
{
	/// <summary>
	/// Only one callback is held. A second GetPreferences before the first reply replaces it, and
	/// every later successful reply then invokes the newer one.
	/// </summary>
	static OnGotPreferences onGotPreferences;

	public delegate void OnGotPreferences();
    [Serializable]
    public class ProgressData
    {
        public HUB_Feedback.Feedback data;
    }
    [Serializable]
    public class PreferencesData
    {
        public string avatarName;

        public PreferencesData()
        {
            // Starting empty rather than null keeps GotAvatar from copying anything until a real
            // name arrives.
            avatarName = string.Empty;
        }
    }
	public static PreferencesData preferencesData = new PreferencesData();

	public static string StudentPrefernces_url
	{
		get
		{
			return GeneralData.URL_HEADER + "/preferences";
		}		
	}
	
	/// <summary>
	/// Returns false, storing no callback, when there is no public id. A true result only means a
	/// request was sent, not that it succeeded.
	/// </summary>
	public static bool GetPreferences(OnGotPreferences callback)
	{

        if (GeneralData.Public_id == string.Empty)
        {
            return false;
        }

		onGotPreferences = callback;
		RENSANOR.Url _url = StudentPrefernces_url + "/" + GeneralData.Public_id;
		HTTPRequest request = new HTTPRequest(new Uri((string)_url), HTTPMethods.Get, OnGetPreferencesFinished);
		if (request != null)
		{
			request.DisableCache = true;
			request.Send();
		}
		return true;
	}
	
    public static void PutAvatar()
    {
        // Local saved data wins here: it is copied into AvatarParameter and preferencesData before
        // posting, replacing whatever was last read from the server.
        GeneralData.AvatarParameter = GeneralData.savedData.avatarSprite;
        preferencesData.avatarName = GeneralData.AvatarParameter;
        Debug.Log("preferencesData.avatarName =" + preferencesData.avatarName);
        PutPreferences();
    }

	static void PutPreferences()
	{
        // The whole preferencesData object is serialised and sent as a form field named
        // "preferences" in a POST, not as a raw JSON body.
        string json = JsonUtility.ToJson(preferencesData);

        RENSANOR.Url _url = StudentPrefernces_url + "/" +  GeneralData.Public_id;
		HTTPRequest request = new HTTPRequest(new Uri((string)_url), HTTPMethods.Post, (originalRequest, response) =>
        {
            if (originalRequest == null)
            {
                Debug.LogError("originalRequest==null");
                return;
            }

            // Only Finished and the two timeout states are handled; any other state just logs its
            // name.
            switch (originalRequest.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (response != null)
                    {
                        // An error status is reported through GeneralData, the light server panel
                        // is told to hide, and the code is logged; nothing is retried.
                        if (GeneralData.IsStatusAnError(response.StatusCode))
                        {
                            GeneralData.ReportFail(originalRequest, response);
                            GeneralData.Instance?.serverPanelLight?.HideWithMessage(false);
                            ErrorMessage(response.StatusCode.ToString());
                        }
                        else
                        {
                            Debug.Log("Preferences put ok");
                        }
                    }
                    else
                    {
                        Debug.LogError("oops - response is null");
                    }
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    // A connection timeout falls through to this case, so both timeouts share one
                    // message, and mobile builds also suggest a better WIFI signal.
                    if (GeneralData.IsMobileBuild)
                        ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.")+ translate.instance.ConvertString("Please find somewhere with a better WIFI signal and try again."));
                    else
                        ErrorMessage(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") + translate.instance.ConvertString("Please try again."));
                    break;

                default:
                    Debug.LogError("Unhandled state " + originalRequest.State.ToString());
                    break;
            }
        });
		if (request != null)
		{
            request.AddField("preferences",json);
            request.DisableCache = true;
			request.Send();
		}
	}
	


    static void ErrorMessage(string error)
    {
        // The GET and POST paths both log through here; the message goes only to the Unity log and
        // is never shown on screen.
        Debug.LogError("OnGetPreferencesFinished Error " + error);
    }

    /// <summary>
    /// Status 404 and 204 leave preferencesData alone and skip the callback, 200 and 304 parse the
    /// body, and any other status is logged. The callback runs only after a parse leaves avatarName
    /// non-null.
    /// </summary>
    static void OnGetPreferencesFinished(HTTPRequest request, HTTPResponse response)
	{
        var state = request.State;
        if (state == HTTPRequestStates.Finished)
		{
            if (response.StatusCode == 404)
            {
                // no data on server - normally we would get a default from the server so we should shouldn't get here 
            }
            else if (response.StatusCode == 204)
			{
				Debug.Log("No change to data");
			}
			else
			if (response.StatusCode == 200 || response.StatusCode == 304)
			{
				if (response.DataAsText != null)
				{
                    GeneralData.FromJsonOverwrite(response.DataAsText, preferencesData);
                    // A null name after overwriting counts as an incompatible format, so the data
                    // resets to defaults and the callback is skipped.
                    if (preferencesData.avatarName == null) // format has changed
                    {
                        preferencesData = new PreferencesData();
                        Debug.LogError("PreferencesData data format changed");
                    }
                    else
    					onGotPreferences();
				}
            }
            else 
                ErrorMessage(response.Message + " " + response.StatusCode.ToString());
        }
        else
        {
            ErrorMessage(request.Exception != null ? request.Exception.Message : state.ToString());
        }
    }
    
    public static void GetAvatar()
    {
        GetPreferences(GotAvatar);
    }
    public static void GotAvatar()
    {
        // An empty server name is ignored, so a blank record never clears the local avatar. Saved
        // data always takes a non-empty name, but the chooser refresh and AddAvatarData run only
        // when it differs from AvatarParameter.
        if (preferencesData.avatarName != string.Empty)
        {
            GeneralData.savedData.avatarSprite = preferencesData.avatarName;
            if (preferencesData.avatarName != GeneralData.AvatarParameter)
            {
                GeneralData.AvatarParameter = GeneralData.savedData.avatarSprite;
                if (GeneralData.Instance.chooseAvatar)
                {
                    GeneralData.Instance.chooseAvatar.GotFromServer();
                }
                ServerDataSender.AddAvatarData();
            }
        }
    }
}
