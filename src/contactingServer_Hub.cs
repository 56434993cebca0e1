using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using BestHTTP;
using TMPro;
using UnityEngine.UI;
using static ContactUs;

public class contactingServer_Hub : MonoBehaviour
{
	// single instance of contactingServer class
	public static contactingServer_Hub instance;

	public SignIn_Hub signInScript;

	public bool firstTimeLogin;
	public Sprite errorUserConfused;
	public Sprite errorUserWrong;
	public Sprite errorNoInternet;
	public Sprite errorSuccess;

	private bool hubLoginAttempt = true;
	private bool pinOk;

	public EMOpenCloseMotion emoc { get; set; }

	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}

	void OnEnable ()
	{
		pinOk = false;

		if(emoc == null)
			emoc = GetComponentInChildren<EMOpenCloseMotion>();
		
		if (firstTimeLogin)
		{
			SendFirstTimeLoginRequest();
		}
		else
		{
			HubLoginAttempt();
		}
	}

	IEnumerator dummyWait_OnPinSent()
	{
		yield return new WaitForSeconds(1.0f);
		SendVerifyPin();
	}

	IEnumerator dummyWait_OnPinOK()
	{
		yield return new WaitForSeconds(1.5f);
		GeneralData.serverRegistrationData.completionDate = System.DateTime.Now + TimeSpan.FromDays(10);
		GeneralData.UserName = "Jamie Doe";
		signInScript.OnPinOK("dummyWait_OnPinOK");
	}

	public void CloseServerErrorScreen ()
	{
		signInScript.serverErrorScreen.Close();
	}

	void ErrorMessage (string errorMessage, OnButtonClicked callbackOK = null)
	{
		if (signInScript.firewallTestCurrent != null)
			signInScript.firewallTestCurrent.errorText = errorMessage;

		if (emoc != null)
			emoc.Close();

		signInScript.serverErrorScreen.GetComponent<serverError>().onClickOK = callbackOK;
		signInScript.serverErrorScreen.GetComponent<serverError>().errorCode = translate.errorOops + errorMessage;
		signInScript.serverErrorScreen.Open();

		GAWrapper.Fail("Login", errorMessage);
	}

	public void HelpMessage (string errorMessage)
	{
		HelpMessage(errorMessage,null,null);
	}

	public void HelpMessage (string errorMessage,OnButtonClicked callbackOK)
	{
		HelpMessage(errorMessage, callbackOK,null);
	}

	public void HelpMessage (string errorMessage,OnButtonClicked callbackOK,OnButtonClicked callbackOption)
	{
		HelpMessage(errorMessage, callbackOK,callbackOption,null);
	}

	public void HelpMessage (string errorMessage, OnButtonClicked callbackOK, OnButtonClicked callbackOption, Sprite sprite)
	{
		HelpMessage(errorMessage, callbackOK, callbackOption, sprite, ContactUs.ContactSendServerData.SubjectType.none);
	}

	public void HelpMessage (string errorMessage, OnButtonClicked callbackOK, OnButtonClicked callbackOption, Sprite sprite, ContactSendServerData.SubjectType subjectType)
	{
		if (signInScript.firewallTestCurrent != null)
			signInScript.firewallTestCurrent.errorText = errorMessage;

		if(signInScript.panelConnecting != null)
			signInScript.panelConnecting.Close();
		signInScript.contactUs.SetSubject(subjectType);
		signInScript.serverErrorScreen.GetComponent<serverError>().onClickOK = callbackOK;
		signInScript.serverErrorScreen.GetComponent<serverError>().onClickOption = callbackOption;
		signInScript.serverErrorScreen.GetComponent<serverError>().errorCode = errorMessage;
		signInScript.serverErrorScreen.Open();
		if (sprite == null)
			sprite = errorNoInternet;
		signInScript.serverErrorScreen.GetComponent<serverError>().Sprite(sprite);

		GAWrapper.Fail("Login", errorMessage);
	}

	public void HideErrorScreen ()
	{
		signInScript.serverErrorScreen.Close();
	}

	// Update is called once per frame
	void Update ()
	{
		if (ServerDataSender.isSendingData && !ServerDataSender.HaveWeRetriedEnough())
			return;

		if (pinOk)
		{
			signInScript.OnPinOK("OnPinVerifyRequestFinished");
			pinOk = false;
		}
	}

	void OnPinVerifyRequestFinished (HTTPRequest request, HTTPResponse response)
	{
		switch (request.State)
		{
		case HTTPRequestStates.Finished:
			Debug.Log("Request Finished Successfully! (Code " + response.StatusCode + ")");
			if (response.StatusCode == 201)
			{
				if (!GeneralData.DecodePinCodeResponse(response.DataAsText))
				{
					ErrorMessage(translate.instance.ConvertString("Server Data returned an error"), null);
				}
				else
				{
					pinOk = true;
				}
			}
			else if (response.StatusCode == 406) //406: The request was rejected because the supplied pin code is not accepted for that session token. Please try submitting the correct pin code for the session token.
			{
				HelpMessage(translate.instance.ConvertString("The pin you entered was incorrect. Please check the email sent to you for the correct pin number and try again."), null, null, errorUserWrong);
			}
			else if (response.StatusCode == 401) // 401: The session token has been used more times than the number of authorised device bindings (1).
			{
				GeneralData.LoggedIn = true;
				pinOk = true;
			}
			else // Bad Pin
			{
				ErrorMessage(response.Message + " (Code " + response.StatusCode + " )", null);
			}
			break;

		case HTTPRequestStates.Error:
			Debug.LogError("OnPinVerifyRequestFinished Request Finished with Error! " + (request.Exception != null ?
					request.Exception.Message + "\n" + request.Exception.StackTrace : "No Exception"));
			if (emoc != null)
				emoc.Close();
			if (response != null && response.Message != null && response.Message != string.Empty)
				ErrorMessage((request.Exception?.Message +" "+ response.Message), null);
			else
				ErrorMessage(request.Exception?.Message, null);
			break;

		case HTTPRequestStates.Aborted:
		case HTTPRequestStates.ConnectionTimedOut:
		case HTTPRequestStates.TimedOut:
			if (emoc != null)
				emoc.Close();
			ErrorMessage(request.Exception != null ? request.Exception.Message : request.State.ToString(), null);
			break;
		}
	}

	void SendVerifyPin()
	{
		if (GeneralData.DontAccessInternet())
		{
			if (GeneralData.UserEnteredPin == "998877")
			{
				StartCoroutine(dummyWait_OnPinOK());
				return;
			}

			HelpMessage("Incorrect pin number. Please try again.", PinNoNetwork_Error_OkPressed);
		}
		else
		{
			if (PingAPI.CannotReachE3Servers())
			{
				HelpMessage("I can't connect to the internet, so you can't sign in.  Please enable the internet or go somewhere where you have internet access and try again.", PinNoNetwork_Error_OkPressed);
			}
			else
			{
				GeneralData.SendPinCode(OnPinVerifyRequestFinished);
			}
		}
	}

	void PinNoNetwork_Error_OkPressed()
	{
		signInScript.panelEnterPin.gameObject.SetActive(true);
		if (emoc != null)
			emoc.Close();
	}

	IEnumerator ErrorNoEmailEntered ()
	{
		yield return new WaitForSeconds(0.5f);
		HelpMessage(signInScript.contactUs.ErrorNoEmailEntered(), null, ContactUsButton, errorUserWrong);
	}
	
	public void HubLoginAttempt ()
	{
		firstTimeLogin = true;
		hubLoginAttempt = true;
		AttemptLogin();
	}

	void SendFirstTimeLoginRequest ()
	{
		hubLoginAttempt = false;
		firstTimeLogin = true;
		AttemptLogin();
	}

	void AttemptLogin ()
	{
		if (GeneralData.DontAccessInternet())
		{
			StartCoroutine(dummyWait_OnPinSent());
			return;
		}

		GAWrapper.Start("Login");

		if(PingAPI.CannotReachE3Servers())
		{
			HelpMessage(translate.instance.ConvertString("I can't connect to the internet, so you can't sign in. Please enable the internet or go somewhere where you have internet access and try again."), SigninNoNetwork_Error_OkPressed);
			GAWrapper.Fail("Login", "No Internet");
		}
		else if (GeneralData.UserEmailAddress == string.Empty)
		{
			StartCoroutine(ErrorNoEmailEntered());
			GAWrapper.Fail("Login", "No Email");
		}
		else
		{
			contactingServer.failSessionTokenResults = null;
			if (hubLoginAttempt)
			{
				string course = GeneralData.HubCourseData.FindFirstValidCourseMnemonic();
				GeneralData.SendLoginRequest(OnLoginRequestFinished, course, false, true);
				GeneralData.loginRequest = null;
			}
			else
			{
				GeneralData.Instance.SetCourseData("com.solrolor.app.hub");
				GeneralData.SendLoginRequest(OnLoginRequestFinished, true, false);
			}
		}
	}

	void SigninNoNetwork_Error_OkPressed ()
	{
		signInScript.panelSignin.gameObject.SetActive(true);
		if (emoc != null)
			emoc.Close();
	}
    public void ContactUsBackButton()
    {
        signInScript.panelSignin.SetActive(true);
        signInScript.panelConnecting.Close();
    }
	public void ContactUsButton ()
	{
		if(signInScript.contactPanel)
		{
			if (emoc != null)
				emoc.Close();

			signInScript.contactPanel.SetActive(true);
			EMOpenCloseMotion eMOpenCloseMotion = signInScript.contactPanel.GetComponentInChildren<EMOpenCloseMotion>();
			if (eMOpenCloseMotion != null)
				eMOpenCloseMotion.Open();
		}
	}

	void OnLoginRequestFinished (HTTPRequest request, HTTPResponse response)
	{
		try
		{
			switch (request.State)
			{
			// The request finished without any problem.
			case HTTPRequestStates.Finished:
				Debug.Log("Request Finished Successfully! (Code " + response.StatusCode + ")");
				if (response.StatusCode == 200 || response.StatusCode == 201 )
				{
					if (hubLoginAttempt)
					{
						GeneralData.DecodeLoginRequest(response.DataAsText);
						#if STUDENT
						#else
						HUB_Main.GetHubCourseListPublicIds();
						SendVerifyPin();
						#endif
					}
					else
					{
						// Only HUBs host show the signin details and allow you to enter details manually.
						signInScript.ShowEnterPinScreen();
						
						GeneralData.HubCourseData = new HUB_CourseList();
						GeneralData.HubCourseData.Decode(response.DataAsText);
						GeneralData.HubCourseData.hub_download_url = GeneralData.HubCourseData.hub_download_url.TrimEnd('/');
						HUB_Main.GetHubCourseListPublicIds();
						GeneralData.serverRegistrationData = new ServerRegistrationData();
						GeneralData.serverRegistrationData.licenseExpiryDate = GeneralData.ConvertStringToDateTime("2020-12-24T00:00:00.000Z");
						GeneralData.serverRegistrationData.licence_code = "1234";
						GeneralData.serverRegistrationData.rapid_response_code = string.Empty;
						if (GeneralData.HubCourseData != null)
						{
							GeneralData.Public_id = GeneralData.HubCourseData.FindValidPublicID();
						}
					}
					GAWrapper.End("Login");
				}
				else if (response.StatusCode == 202)
				{
					// We are in countdown!!!
					GeneralData.DecodeLoginRequest_CantStart(response.DataAsText);
					signInScript.ShowCountdownScreen();
					GAWrapper.End("Login");
				}
				else
				{
					GAWrapper.Fail("Login", "Server Response:"+response.StatusCode);
					// Added to allow decode of trial request handled fail from server return code of 401
					contactingServer.failSessionTokenResults = new FailSessionTokenData();
					try
					{
						JsonUtility.FromJsonOverwrite(response.DataAsText, contactingServer.failSessionTokenResults);
					}
					catch (Exception)
					{
						contactingServer.failSessionTokenResults = null;
					}

					switch(response.StatusCode)
					{
						case 401:
							if (contactingServer.failSessionTokenResults != null)
								HelpMessage(contactingServer.failSessionTokenResults.error ,ContactUsBackButton, ContactUsButton, errorUserConfused, ContactUs.ContactSendServerData.SubjectType.trial_request);
							break;
						default:
							FailData failData = new FailData();
							try
							{
								JsonUtility.FromJsonOverwrite(response.DataAsText, failData);
							}
							catch (System.Exception exception)
							{
								failData = null;
								Debug.LogException(exception);
							}
							if (failData != null)
							{
								string codeExtra = failData.code;
								if (codeExtra == null)
									codeExtra = response.StatusCode.ToString();
								codeExtra = "/" + codeExtra;
								string usernameExtra = failData.username;
								if (usernameExtra != null)
									usernameExtra = "/" + usernameExtra;
								switch(response.StatusCode)
								{
									case 472:
										HelpMessage(failData.error + "\n(" + failData.status + codeExtra + usernameExtra + ")");
										GeneralData.UserName = failData.username;
										signInScript.SetUsernameAndEmail();
										break;
									case 406:
										HelpMessage(signInScript.contactUs.Error406(), null, ContactUsButton, errorUserConfused, ContactSendServerData.SubjectType.trial_request);
										break;
									case 403:
										HelpMessage(failData.error + "\n(" + failData.status + codeExtra + usernameExtra + ")", null, ContactUsButton);
										break;
									default:
										HelpMessage(failData.error + "\n(" + failData.status + codeExtra + usernameExtra + ")");
										break;
								}
							}
							else
							{
								HelpMessage(translate.instance.ConvertString("An error occured during signing in. The error was") + "\"" + response.Message + "\" " + translate.instance.ConvertString("with an error code") +" \"" + response.StatusCode + "\"."
								            + translate.instance.ConvertString("Please try again If the error persists, please email hello@solrolor.com."));
							}
							break;
					}
				}
				break;

			// The request finished with an unexpected error. The request's Exception property may contain
			// more info about the error.
			case HTTPRequestStates.Error:

				GAWrapper.Fail("Login", " HTTPRequestStates.Error");
				if (response != null)
				{
					Debug.LogError("Response.status = " + response.StatusCode);
					Debug.LogError("Response.dataastext = " + response.DataAsText);
				}
				else
				{
					Debug.LogError("Response is null");
				}

				if (request.Exception != null)
				{
					Debug.LogError("Exception status type " + request.Exception.GetType());
				}

				Debug.LogError("OnLoginRequestFinished Request Finished with Error! " + (request.Exception != null ?
					request.Exception.Message + "\n" + request.Exception.StackTrace : "No Exception"));
				if (emoc != null)
					emoc.Close();
				HelpMessage(translate.instance.ConvertString("Connection_UnknownErrorSignin"), SigninNoNetwork_Error_OkPressed);
				break;

			case HTTPRequestStates.Aborted:
				GAWrapper.Fail("Login", " HTTPRequestStates.Aborted");
				if (emoc != null)
					emoc.Close();
				HelpMessage(translate.instance.ConvertString("The login attempt has failed (Aborted). Please try again. Thank you. (Code:470)"));
				ErrorMessage(request.Exception.Message, null);
				break;

			case HTTPRequestStates.ConnectionTimedOut:
				GAWrapper.Fail("Login", " HTTPRequestStates.ConnectionTimedOut");
				if (emoc != null)
					emoc.Close();
				ErrorMessage(request.Exception.Message, null);
				break;

			case HTTPRequestStates.TimedOut:
				GAWrapper.Fail("Login", " HTTPRequestStates.TimedOut");
				if (emoc != null)
					emoc.Close();
				ErrorMessage(request.Exception.Message, null);
				break;
			}
		}
		catch (Exception e)
		{
			GAWrapper.Fail("Login", e.Message);
			HelpMessage(translate.instance.ConvertString("The login attempt has failed (Unknown exception). Please try again. Thank you."));
		}
	}
}
