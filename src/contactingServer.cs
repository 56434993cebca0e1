/*
 * Runs the sign-in network step when enabled: either a first-time login request or a pin
 * verification, chosen by firstTimeLogin. Each request's callback reads the request state and HTTP
 * status, then either hands over to the SignIn script (OnPinOK or the countdown screen) or opens
 * the shared server error screen through ErrorMessage or HelpMessage, whose OK and option
 * callbacks reopen other sign-in panels or the contact form. A failed login may leave a parsed
 * body in the static failSessionTokenResults, whose session token ContactUs puts in its send URL;
 * each new online login attempt clears it first. When GeneralData says not to use the internet,
 * timed coroutines complete the flow locally without any request.
 */
using System.Collections;
using System;
using UnityEngine;
using BestHTTP;

using TMPro;

using System.Collections.Generic;




[Serializable]
public class RegistrationData
{
	public string public_id;
	public string rapid_response_code;
	public string licence_code;
	public string target_completed_at;
	
}
[Serializable]
public class FirstTimeLoginData
{
	public bool existing_player;
	public string licence_expiry;
	public RegistrationData player_registration;
	public string player_name;
}

/// <summary>
/// Body of a failed login, read in OnLoginRequestFinished when no session token came back; code and
/// username may be absent from the body and then stay null.
/// </summary>
public class FailData
{
	public string status ;
	public string error ;
	public string username;
	public string code;
}

/// <summary>
/// Parsed from a failed login's body. On the 401 path it is kept even without a session token,
/// while on other statuses it is discarded when session_token is null; ContactUs reads
/// session_token from the static copy.
/// </summary>
public class FailSessionTokenData
{
	public string status ;
	public string session_token;

	public string error;
}

public class contactingServer : MonoBehaviour
{
    public SignIn signInScript;

    /// <summary>
    /// Decides in OnEnable between sending the login request and verifying the pin.
    /// </summary>
    public bool firstTimeLogin;

    public Sprite errorUserConfused;
    public Sprite errorUserWrong;
    public Sprite errorNoInternet;
    public Sprite errorSuccess;

    public static contactingServer instance = null;

    /// <summary>
    /// display starts hidden on each enable, and Update shows it once delay seconds have passed;
    /// for example, with delay 1.2 at 60 frames per second that is about 72 frames.
    /// </summary>
    public GameObject display;
    float timer;
    float delay = 1.2f;

    /// <summary>
    /// Shared with ContactUs; null until a login fails with a parsable body, and set back to null
    /// at the start of each online login request.
    /// </summary>
    public static FailSessionTokenData failSessionTokenResults;

    void Awake ()
    {
        instance = this;
    }

    /// <summary>
    /// The network step runs each time the object is enabled, so disabling and re-enabling it
    /// repeats the request.
    /// </summary>
    void OnEnable()
    {
        if (display)
        {
            timer = delay;

            display.SetActive(false);
        }

        if (firstTimeLogin == true)
        {
            SendFirstTimeLoginRequest();
        }

        else
        {
            SendVerifyPin();
        }
    }

    void Update()
    {
        if (display)
        {
            // The countdown runs only while the display is hidden and stops once it is shown; it
            // is reset only in OnEnable.
            if (display.activeSelf == false)
            {
                // Count down to show the display info.
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    display.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Offline first-time login: after 0.1 s, reports success to SignIn and marks the user logged
    /// in, without sending anything.
    /// </summary>
    private IEnumerator dummyWait_OnPinSent()
    {
        yield return new WaitForSeconds(0.1f);
        
        signInScript.OnPinOK("OnLoginRequestFinished");
        GeneralData.LoggedIn = true;
    }

    /// <summary>
    /// Offline pin success: after 0.5 s, sets a completion date ten days from now and a fixed user
    /// name, marks the user logged in, then calls OnPinOK, so SignIn sees the filled data.
    /// serverRegistrationData must already exist.
    /// </summary>
    private IEnumerator dummyWait_OnPinOK()
    {
        yield return new WaitForSeconds(0.5f);
        GeneralData.serverRegistrationData.completionDate = DateTime.Now + TimeSpan.FromDays(10);
        GeneralData.UserName = "Sam Smith";
        GeneralData.LoggedIn = true;
        signInScript.OnPinOK("dummyWait_OnPinOK");
    }

    public void CloseServerErrorScreen()
    {
        signInScript.serverErrorScreen.Close();
    }

    /// <summary>
    /// Unlike HelpMessage, it prefixes the translated oops text, sets no option callback or sprite,
    /// and leaves the connecting panel open, so callers close it first where needed. It also stores
    /// the text on the current firewall test, if any, and reports the failure to analytics.
    /// </summary>
    void ErrorMessage(string errorMessage, OnButtonClicked callbackOK = null)
    {

		if (signInScript.FirewallTestCurrent != null)
		{
			signInScript.FirewallTestCurrent.errorText = errorMessage;
		}

		signInScript.serverErrorScreen.GetComponent<serverError>().onClickOK = callbackOK;
		signInScript.serverErrorScreen.GetComponent<serverError>().errorCode = translate.errorOops + errorMessage;

        signInScript.serverErrorScreen.Open();
        GAWrapper.Fail("Login", errorMessage);
    }
    /// <summary>
    /// The shorter overloads fill in nulls and SubjectType.none, and each ends in the five-argument
    /// version.
    /// </summary>
    public void HelpMessage(string errorMessage)
    {
        HelpMessage(errorMessage, null, null);
    }
    public void HelpMessage(string errorMessage, OnButtonClicked callbackOK)
    {
        HelpMessage(errorMessage, callbackOK, null);
    }
    public void HelpMessage(string errorMessage, OnButtonClicked callbackOK, OnButtonClicked callbackOption)
    {
        HelpMessage(errorMessage, callbackOK, callbackOption, null, ContactUs.ContactSendServerData.SubjectType.none);
    }
    public void HelpMessage(string errorMessage, OnButtonClicked callbackOK, OnButtonClicked callbackOption, Sprite sprite)
    {
        HelpMessage(errorMessage, callbackOK, callbackOption, sprite, ContactUs.ContactSendServerData.SubjectType.none);
    }
    /// <summary>
    /// Closes the connecting panel and sets the ContactUs subject, so a message sent from the
    /// contact form afterwards carries it; for example, the 401 path passes trial_request. A null
    /// sprite falls back to errorNoInternet.
    /// </summary>
    public void HelpMessage(string errorMessage, OnButtonClicked callbackOK, OnButtonClicked callbackOption, Sprite sprite, ContactUs.ContactSendServerData.SubjectType subjectType)
    {
		if (signInScript.FirewallTestCurrent != null)
		{
			signInScript.FirewallTestCurrent.errorText = errorMessage;
		}

        signInScript.panelConnecting.Close();
        signInScript.ContactUs.SetSubject(subjectType);

        signInScript.serverErrorScreen.GetComponent<serverError>().onClickOK = callbackOK;
        signInScript.serverErrorScreen.GetComponent<serverError>().onClickOption = callbackOption;
        signInScript.serverErrorScreen.GetComponent<serverError>().errorCode = errorMessage;
        signInScript.serverErrorScreen.Open();

        if (sprite == null)
            sprite = errorNoInternet;

        signInScript.serverErrorScreen.GetComponent<serverError>().Sprite(sprite);

        GAWrapper.Fail("Login", errorMessage);
    }

    public void HideErrorScreen()
    {
        signInScript.serverErrorScreen.Close();
    }
    /// <summary>
    /// Pin verification callback: 201 means accepted only if the body decodes, 406 means a wrong
    /// pin, and any other status shows the server message with its code. If any step throws, the
    /// catch still opens an error screen labelled with this method's name.
    /// </summary>
    private void OnPinVerifyRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        try
        {
            switch (request.State)
            {
                case HTTPRequestStates.Finished:
                    Debug.Log("Request Finished Successfully!\n" + response.DataAsText);
                    
                    if (response.StatusCode == 201)
					{
						// A body that fails to decode is treated as a server error even with 201,
						// and OnPinOK is not called.
						if (GeneralData.DecodePinCodeResponse(response.DataAsText) == false)
						{
							ErrorMessage(translate.instance.ConvertString("Server Data returned an error"));
                            break;
                        }

                        signInScript.OnPinOK("OnPinVerifyRequestFinished");
					}
                    else if (response.StatusCode == 406)
                    {
                        HelpMessage(translate.instance.ConvertString("The pin you entered was incorrect. Please check the email sent to you for the correct pin number and try again."), null, null, errorUserWrong);
                    }
                    else
                    {
                        ErrorMessage(response.Message + " (Code " + response.StatusCode + " )");
                    }

                    break;
                case HTTPRequestStates.Error:
                    Debug.LogError("OnPinVerifyRequestFinished Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
					signInScript.panelConnecting.Close();

					// The response message is appended only when there is a non-empty one.
					if (response != null && response.Message != null && response.Message != string.Empty)
						ErrorMessage(request.Exception.Message + " " + response.Message);
					else
						ErrorMessage(request.Exception.Message);
					break;
				case HTTPRequestStates.Aborted:
					signInScript.panelConnecting.Close();
					// Aborted and both timeouts show the exception text when there is one,
					// otherwise the state's name, for example "TimedOut".
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
				case HTTPRequestStates.ConnectionTimedOut:
					signInScript.panelConnecting.Close();
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
				case HTTPRequestStates.TimedOut:
					signInScript.panelConnecting.Close();
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
			}
        }
        catch
        {
            ErrorMessage("OnPinVerifyRequestFinished");
        }
    }

    /// <summary>
    /// Offline mode accepts only one fixed pin and never touches the network. Online, an
    /// unreachable server shows the no-internet help, whose OK reopens pin entry. SilentLogin is
    /// cleared after either online branch but not on the offline returns.
    /// </summary>
    public void SendVerifyPin()
    {
		if (GeneralData.DontAccessInternet())
		{
            if (GeneralData.UserEnteredPin == "998877")
            {
                StartCoroutine(dummyWait_OnPinOK());
                return;
            }
            else
            {
                HelpMessage("Incorrect pin number. Please try again.", PinNoNetwork_Error_OkPressed);
                return;
			}
		}

		if (PingAPI.CannotReachE3Servers())
		{
            HelpMessage("I can't connect to the internet, so you can't sign in.  Please enable the internet or go somewhere where you have internet access and try again.", PinNoNetwork_Error_OkPressed);
		}
		else
		{
			GeneralData.SendPinCode(OnPinVerifyRequestFinished);
		}
		GeneralData.SilentLogin = false;
    }

    /// <summary>
    /// OK handler for the pin errors: goes back to pin entry and closes the connecting panel.
    /// </summary>
    void PinNoNetwork_Error_OkPressed()
    {
        signInScript.enterPin.Open();
        signInScript.panelConnecting.Close();
    }

    /// <summary>
    /// Waits half a second before opening, then shows the server-supplied no-email text from
    /// ContactUs with the wrong-user sprite and a contact option.
    /// </summary>
    private IEnumerator ErrorNoEmailEntered()
    {
        yield return new WaitForSeconds(0.5f);
        HelpMessage(signInScript.ContactUs.ErrorNoEmailEntered(), null, ContactUsButton, errorUserWrong);
    }

    /// <summary>
    /// Checks run in this order: offline shortcut, analytics start, reachability, empty stored
    /// email, and only then the request. The email test compares with string.Empty, so only an
    /// empty string, not null, takes that branch.
    /// </summary>
    public void SendFirstTimeLoginRequest()
    {
        if (GeneralData.DontAccessInternet())
        {
            StartCoroutine(dummyWait_OnPinSent());
            return;
        }

        GAWrapper.Start("Login");

        if (PingAPI.CannotReachE3Servers())
        {
            HelpMessage(translate.instance.ConvertString("I can't connect to the internet, so you can't sign in. Please enable the internet or go somewhere where you have internet access and try again."), SigninNoNetwork_Error_OkPressed);
            GAWrapper.Fail("Login", "No Internet");
            GeneralData.SilentLogin = false;
        }
        else if (GeneralData.UserEmailAddress == string.Empty)
        {
            StartCoroutine(ErrorNoEmailEntered());
            GAWrapper.Fail("Login", "No Email");
            GeneralData.SilentLogin = false;
        }
        else
        {
            // Clears any token left by an earlier failure, so ContactUs cannot send with an old
            // session token while this attempt is pending.
            failSessionTokenResults = null;
            GeneralData.SendLoginRequest(OnLoginRequestFinished, false, GeneralData.SilentLogin);

        }
    }

    /// <summary>
    /// OK handler for the no-internet sign-in error: reopens the sign-in panel and closes pin entry
    /// and the connecting panel.
    /// </summary>
    void SigninNoNetwork_Error_OkPressed()
    {
        signInScript.signIn.Open();
        signInScript.enterPin.Close();
        signInScript.panelConnecting.Close();
    }

    public void ContactUsBackButton()
    {
        signInScript.panelConnecting.Close();
    }

    /// <summary>
    /// Option button on the help screens: opens the contact panel if SignIn has one, and closes the
    /// connecting panel either way.
    /// </summary>
    public void ContactUsButton()
    {
        if (signInScript.contact)
            signInScript.contact.Open();

        signInScript.panelConnecting.Close();
    }

	/// <summary>
	/// Login callback: 200 or 201 signs the user in, 202 shows the countdown screen, other statuses
	/// are parsed as failure bodies and shown, and transport failures show the exception text.
	/// </summary>
	void OnLoginRequestFinished(HTTPRequest request, HTTPResponse response)
	{
		try
		{
			switch (request.State)
			{
				// The request finished without any problem.
				case HTTPRequestStates.Finished:
					Debug.Log("Request Finished Successfully!\n" + response.DataAsText);

					if (response.StatusCode == 200 || response.StatusCode == 201) //Login Request
					{
						// The body is decoded before OnPinOK so SignIn sees the decoded data;
						// LoggedIn is set after that call.
						GeneralData.DecodeLoginRequest(response.DataAsText);
						signInScript.OnPinOK("OnLoginRequestFinished");
						GeneralData.LoggedIn = true;
						GAWrapper.End("Login");
					}
					else if (response.StatusCode == 202)
					{
						// 202 means the login was answered but cannot start yet, and SignIn shows
						// its countdown.
						GeneralData.DecodeLoginRequest_CantStart(response.DataAsText);
						signInScript.ShowCountdownScreen();
						GeneralData.SilentLogin = false;
						GAWrapper.End("Login");
					}
					else
					{
						// Every other status is reported to analytics and clears SilentLogin
						// before the body is read.
						GAWrapper.Fail("Login", "Server Response:" + response.StatusCode);
						GeneralData.SilentLogin = false;
						switch (response.StatusCode)
						{
							case 401:
								// 401 keeps the parsed result even without a session token and
								// shows the user's email centred in yellow above the server's
								// error text, with Back and Contact buttons and the trial_request
								// subject.
								failSessionTokenResults = new FailSessionTokenData();
								try
								{
									JsonUtility.FromJsonOverwrite(response.DataAsText, failSessionTokenResults);
								}
								catch (Exception ex)
								{
									failSessionTokenResults = null;
									Debug.LogException(ex);
								}
								if (failSessionTokenResults != null)
								{
									HelpMessage("<align=center><color=yellow>" + GeneralData.UserEmailAddress + "</color>\n</align><align=left>" + failSessionTokenResults.error + "\n</align>", ContactUsBackButton, ContactUsButton, errorUserConfused, ContactUs.ContactSendServerData.SubjectType.trial_request);
								}

								break;
							default:
								{
									// First try the session-token shape. JsonUtility leaves fields
									// it doesn't find as they are, so a body without a session
									// token (or malformed JSON) leaves no token results and the
									// FailData branch runs.
									failSessionTokenResults = new FailSessionTokenData();
									try
									{
										JsonUtility.FromJsonOverwrite(response.DataAsText, failSessionTokenResults);
										if (failSessionTokenResults.session_token == null)
											failSessionTokenResults = null;
									}
									catch (Exception ex)
									{
										failSessionTokenResults = null;
										Debug.LogException(ex);
									}
									if (failSessionTokenResults != null)
									{
										HelpMessage(failSessionTokenResults.error, ContactUsBackButton, ContactUsButton, errorUserConfused, ContactUs.ContactSendServerData.SubjectType.trial_request);
									}
									else
									{
										FailData failData = new FailData();
										try
										{
											JsonUtility.FromJsonOverwrite(response.DataAsText, failData);
										}
										catch (Exception ex)
										{
											failData = null;
											Debug.LogException(ex);
										}
										if (failData != null)
										{
											// Builds the bracketed suffix from the status plus
											// optional parts. For example, status "fail", no code,
											// HTTP 500 and username "u1" give "(fail/500/u1)";
											// with no username it is "(fail/500)", because a null
											// string concatenates as empty.
											var code = failData.code ?? response.StatusCode.ToString();
											code = "/" + code;
											var username = failData.username;
											if (username != null)
												username = "/" + username;
											switch (response.StatusCode)
											{
												// 472 also stores the returned username and
												// refreshes the sign-in fields, while 406 shows the
												// ContactUs server text instead of the body's error.
												case 472:
													HelpMessage(failData.error + "\n(" + failData.status + code + username + ")");
													GeneralData.UserName = failData.username;
													signInScript.SetUsernameAndEmail();
													break;
												case 406:
													HelpMessage(signInScript.ContactUs.Error406(), null, ContactUsButton, errorUserConfused, ContactUs.ContactSendServerData.SubjectType.trial_request);
													break;
												default:
													HelpMessage(failData.error + "\n(" + failData.status + code + username + ")");
													break;
											}
										}

										else
										{
											// failData is null only when parsing threw, so the raw
											// response message and status code are shown inside a
											// translated sentence.
											HelpMessage(translate.instance.ConvertString("An error occured during signing in. The error was") + "\"" + response.Message + "\" " + translate.instance.ConvertString("with an error code") + " \"" + response.StatusCode + "\"." + translate.instance.ConvertString("Please try again. If the error persists, please email hello@solrolor.com."));
										}
									}
								}
								break;
						}
					}
					break;
				// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
				case HTTPRequestStates.Error:
					// When the device reports no network, the message adds a connection hint;
					// otherwise the failure also goes to analytics.
					var internetReachabilty = Application.internetReachability;
					if(internetReachabilty == NetworkReachability.NotReachable)
					{
						Debug.LogError("OnLoginRequestFinished Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
						signInScript.panelConnecting.Close();
						ErrorMessage(request.Exception.Message + "\nYou may not have internet access. Please check your internet connection and try again.");
					}					
					else
					{
						GAWrapper.Fail("Login", " HTTPRequestStates.Error");
						Debug.LogError("OnLoginRequestFinished Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
						signInScript.panelConnecting.Close();
						ErrorMessage(request.Exception.Message);
					}
					break;
				case HTTPRequestStates.Aborted:
					GAWrapper.Fail("Login", " HTTPRequestStates.Aborted");
					signInScript.panelConnecting.Close();
					HelpMessage(translate.instance.ConvertString("The login attempt has failed (Aborted). Please try again. Thank you. (Code:470)"));
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
				case HTTPRequestStates.ConnectionTimedOut:
					GAWrapper.Fail("Login", " HTTPRequestStates.ConnectionTimedOut");
					signInScript.panelConnecting.Close();
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
				case HTTPRequestStates.TimedOut:
					GAWrapper.Fail("Login", " HTTPRequestStates.TimedOut");
					signInScript.panelConnecting.Close();
					ErrorMessage(request.Exception?.Message ?? request.State.ToString());
					break;
			}
		}
		catch (Exception ex)
		{
			// Anything thrown while handling the response ends here with a generic translated
			// message, and HelpMessage still closes the connecting panel.
			GAWrapper.Fail("Login", ex.Message);
			HelpMessage(translate.instance.ConvertString("The login attempt has failed (Unknown exception). Please try again. Thank you."));
		}
	}
}
