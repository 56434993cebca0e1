/*
 * Drives a contact form. On enable, it fills the field labels and texts from inspector defaults,
 * then asks the server for replacement texts and applies them when they arrive. Contact validates
 * the fields in a fixed order, shows the popup and sends the form, while SendData(subject) sends
 * without the error dialogue. Both sends build a ContactSendServerData from the input fields and
 * PUT it to a URL that ends in the session token held in contactingServer.failSessionTokenResults,
 * so nothing is sent while that static is null; in the code here it is filled only after a login
 * request fails. Server texts are overwritten into defaultContactServerData, which the Error
 * accessors read later, and subjectType persists between sends until SetSubject changes it.
 */
using BestHTTP;
using TMPro;
using UnityEngine;

public class ContactUs : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to run Awake is the one other scripts reach through
    /// this field.
    /// </summary>
    public static ContactUs instance;

    /// <summary>
    /// Form texts read from the server's JSON; JsonUtility fills fields by exact name, so these
    /// field names must match the keys in the response body.
    /// </summary>
    [System.Serializable]
    public class ContactServerData
    {
        public ContactField.ContactFieldData name;
        public ContactField.ContactFieldData email;
        public ContactField.ContactFieldData phone;
        public ContactField.ContactFieldData companyName;
        public ContactField.ContactFieldData numberOfEmployees;
        public ContactField.ContactFieldData message;

        public string error401Text;
        public string error406Text;
        public string errorNoEmailEntered;

        public string contactEnterText;
        public string contactConfirmText;
        public string contactBackText;
        public string warning;
    }

    /// <summary>
    /// Shape of the 201 body returned after a send; only response_text is read, and it is shown in
    /// the popup for some subjects.
    /// </summary>
    [System.Serializable]
    public class ResponseData
    {
        public string status;
        public string response_text;
    }

    [System.Serializable]
    public class ContactSendServerData
    {
        /// <summary>
        /// Must stay in the same order as subjects below: SendData casts the enum to int and uses
        /// it as the array index, so bug_report (value 3) sends "bug_report".
        /// </summary>
        public enum SubjectType { none, trial_request, help_request, bug_report, back_1, back_2 };

        /// <summary>
        /// Adding to either the enum or this array without the other shifts the mapping or runs
        /// past the end of the array.
        /// </summary>
        public static string[] subjects = { "none", "trial_request", "help_request", "bug_report", "back_1", "back_2" };

        public string name;
        public string email;
        public string phone;
        public string companyName;
        public string numberOfEmployees;
        public string message;
        public string subject;

        public ContactSendServerData(string name, string email, string phone, string companyName, string numberOfEmployees, string message, string subject)
        {
            this.name = name;
            this.email = email;
            this.phone = phone;
            this.companyName = companyName;
            this.numberOfEmployees = numberOfEmployees;
            this.message = message;
            this.subject = subject;
        }
    }

    public ContactField nameField;
    public ContactField emailField;
    public ContactField phoneField;
    public ContactField companyNameField;
    public ContactField numberOfEmployeesField;
    public ContactField messageField;

    public GameObject popup;

    public TextMeshProUGUI contactEnterText;
    public TextMeshProUGUI contactConfirmText;
    public TextMeshProUGUI contactBackText;
    public TextMeshProUGUI warning;

    public SignIn signInScript;
    public SignIn_Hub signInScript_HUB;

    SelectableHandler selectableHandler;

    public GameObject popupButton;

    /// <summary>
    /// Overwritten in place by OnGetContactServerData, so Error401, Error406 and
    /// ErrorNoEmailEntered return the server's text once it has arrived, and the inspector value
    /// before that or when the request fails.
    /// </summary>
    public ContactServerData defaultContactServerData;      // backup if liniks don work



    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Re-initialises the form each time it is shown; the steps run in this order so that server
    /// data, which arrives later, lands on fields that are already reset.
    /// </summary>
    public void OnEnable()
    {
        // Runs each active child ContactField's own OnEnable before SetData below, so the values
        // set afterwards are not undone by the fields' own enable work; inactive children are not
        // found because includeInactive is not passed.
        foreach (ContactField cf in gameObject.GetComponentsInChildren<ContactField>())
        {
            cf.OnEnable();
		}

		// Cached on the first enable and reused; Contact needs it to move focus to the first
		// invalid field.
		if (selectableHandler == null)
		{
			selectableHandler = GetComponent<SelectableHandler>();
		}

        // Prefills the email with the stored user address every time the form opens, replacing
        // whatever was typed before.
        if (emailField != null)
        {
            emailField.inputField.text = GeneralData.UserEmailAddress;
        }

        // Defaults are applied first so the form has text at once; the request answers later
        // through OnGetContactServerData and replaces them only on 200 or 304.
        SetData(defaultContactServerData);
        GetContactServerData(OnGetContactServerData);

        // Hidden on every enable because Contact only proceeds while the popup is inactive.
        if (popup != null)
        {
            popup.SetActive(false);
        }
    }

    /// <summary>
    /// Optional fields and contactEnterText are skipped when unassigned (Unity's bool conversion
    /// also treats destroyed objects as false), while the confirm, back and warning texts are
    /// written directly, so those three references must be assigned.
    /// </summary>
    public void SetData(ContactServerData contactServerData)
    {
        if (nameField)
            nameField.SetData(contactServerData.name);
        if (emailField)
            emailField.SetData(contactServerData.email);
        if (phoneField)
            phoneField.SetData(contactServerData.phone);
        if (companyNameField)
            companyNameField.SetData(contactServerData.companyName);
        if (numberOfEmployeesField)
            numberOfEmployeesField.SetData(contactServerData.numberOfEmployees);
        if (messageField)
            messageField.SetData(contactServerData.message);
        if (contactEnterText)
            contactEnterText.text = contactServerData.contactEnterText;

        contactConfirmText.text = contactServerData.contactConfirmText;
        contactBackText.text = contactServerData.contactBackText;
        warning.text = contactServerData.warning;
    }

    /// <summary>
    /// With a SignIn script, closes its contact panel; otherwise shows the global first sign-in
    /// panel. It then closes the first OpenClose found under this object, searching inactive
    /// children too, and plays the neutral button sound.
    /// </summary>
    public void Back()
    {
        if (signInScript)
        {
            signInScript.contact.Close();
        }
        else
        {
            GeneralData.Instance.signInFirstPanel.SetActive(true);
        }

        gameObject.GetComponentInChildren<OpenClose>(true).Close();
        ButtonAudio.instance.Neutral();
    }

    /// <summary>
    /// Hub variant: hides the popup if it is showing and reopens the hub sign-in panel when both
    /// references exist; unlike Back, it closes no OpenClose.
    /// </summary>
    public void Back_HUB()
    {
        if (popup && popup.activeSelf)
        {
            popup.SetActive(false);
        }

        if (signInScript_HUB != null && signInScript_HUB.panelSignin != null)
            signInScript_HUB.panelSignin.SetActive(true);

        ButtonAudio.instance.Neutral();
    }

    /// <summary>
    /// Does nothing while the popup is showing, so repeated presses during a send start no second
    /// request.
    /// </summary>
    public void Contact()
    {
        if (!popup.activeSelf)
        {
            // Fields are checked in form order and continueTest blocks later reports, so only the
            // first invalid field is logged to analytics and gets focus; for example, a bad name
            // and a bad email focus the name only. Validate still runs on every assigned field,
            // because continueTest is tested last in each condition.
            bool continueTest = true;
            if (nameField && !nameField.Validate())
            {
                GAWrapper.Fail("Contact Us", "Invalid name");
                selectableHandler.SetSelectable(nameField.gameObject);
                nameField.inputField.ActivateInputField();
                continueTest = false;
            }
            if (emailField && !emailField.Validate() && continueTest)
            {
                GAWrapper.Fail("Contact Us", "Invalid email");
                selectableHandler.SetSelectable(emailField.gameObject);
                emailField.inputField.ActivateInputField();
                continueTest = false;
            }
            if (phoneField && !phoneField.Validate() && continueTest)
            {
                GAWrapper.Fail("Contact Us", "Invalid phone");
                selectableHandler.SetSelectable(phoneField.gameObject);
                phoneField.inputField.ActivateInputField();
                continueTest = false;
            }
            if (companyNameField && !companyNameField.Validate() && continueTest)
            {
                GAWrapper.Fail("Contact Us", "Invalid companyName");
                selectableHandler.SetSelectable(companyNameField.gameObject);
                companyNameField.inputField.ActivateInputField();
                continueTest = false;
            }
            if (numberOfEmployeesField && !numberOfEmployeesField.Validate() && continueTest)
            {
                GAWrapper.Fail("Contact Us", "Invalid numberOfEmployees");
                selectableHandler.SetSelectable(numberOfEmployeesField.gameObject);
                numberOfEmployeesField.inputField.ActivateInputField();
                continueTest = false;
            }
            if (continueTest)
            {
                // Shown before sending; the error dialogue's RetrySend hides it again, and a 201
                // reply may fill it with the server's text.
                popup.SetActive(true);
                SendData(OnDataSent);
            }
        }
    }

    /// <summary>
    /// Sends with the given subject through OnDataSent_NoError, so an error status is logged and
    /// reported without a dialogue; the subject stays set for later sends.
    /// </summary>
    public void SendData(ContactSendServerData.SubjectType subject)
    {
        SetSubject(subject);
        SendData(OnDataSent_NoError);
    }

    /// <summary>
    /// Persists across sends; set through SetSubject, which contactingServer.HelpMessage also
    /// calls, and read again by OnDataSent to decide whether to show the server's reply.
    /// </summary>
    ContactSendServerData.SubjectType subjectType = ContactSendServerData.SubjectType.none;
    public void SendData(OnRequestFinishedDelegate callback)
    {
        // With no stored login-failure result there is no session token for the URL, so the call
        // sends nothing and the callback never runs.
        if (contactingServer.failSessionTokenResults != null)
        {
            // When a form has no company or employee-count field, the server receives the literal
            // text assigned here instead.
            string company = "<Not supported>", numEmployees = "<Not supported>";
            if (companyNameField && companyNameField.inputField)
            {
                company = companyNameField.inputField.text;
            }
            if (numberOfEmployeesField && numberOfEmployeesField.inputField)
            {
                numEmployees = numberOfEmployeesField.inputField.text;
            }

            // The name, email, phone and message fields are read without checks, so these four
            // references must be assigned for a send.
            ContactSendServerData contactSendServerData = 
                new ContactSendServerData(
                    nameField.inputField.text,
                    emailField.inputField.text,
                    phoneField.inputField.text,
                    company,
                    numEmployees,
                    messageField.inputField.text,
                    ContactSendServerData.subjects[(int)subjectType]
                );

            SendContactSendServerData(contactSendServerData, callback);
        }
    }

    public void SetSubject(ContactSendServerData.SubjectType subjectType)
    {
        this.subjectType = subjectType;
    }

    /// <summary>
    /// Returns true only when the request was built and Send returned it; any exception, including
    /// one from a null failSessionTokenResults here, is logged and gives false. The callback runs
    /// later, when the response arrives.
    /// </summary>
    public bool SendContactSendServerData(ContactSendServerData contactSendServerData, OnRequestFinishedDelegate callback)
    {
        try
        {
            if (GeneralData.Instance.serverPanelLight)
            {
                GeneralData.Instance.serverPanelLight.Message(translate.instance.ConvertString("Sending Data"));
            }

            // The endpoint is the contact info URL, a slash and the session token; for example,
            // base B and token T give "B/T".
            RENSANOR.Url url = (RENSANOR.Url)(GeneralData.ContactInfoURL + '/' + contactingServer.failSessionTokenResults.session_token);

            HTTPRequest request = new HTTPRequest(new System.Uri((string)url), HTTPMethods.Put, callback);

            if (request != null)
            {
                // Tag keeps the sent data on the request; OnDataSent only checks that it is
                // non-null for success codes other than 201.
                request.Tag = contactSendServerData;

                // Form keys differ from the C# names: phone goes as telephone_number and message
                // as content.
                request.AddField("email", contactSendServerData.email);
                request.AddField("name", contactSendServerData.name);
                request.AddField("telephone_number", contactSendServerData.phone);
                request.AddField("company_name", contactSendServerData.companyName);
                request.AddField("number_of_employees", contactSendServerData.numberOfEmployees);
                request.AddField("content", contactSendServerData.message);
                request.AddField("subject", contactSendServerData.subject);

                HTTPRequest rt = request.Send();
                if (rt != null)
                    return true;
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogError("Exception in SendContactSendServerData" + ex.Message);
        }

        return false;
    }

    /// <summary>
    /// Opens the shared error dialogue with the translated oops prefix before the message;
    /// retryCallback receives the user's answer.
    /// </summary>
    public void ShowLoadError(string errorMessage, DialogueResponseCallback retryCallback)
    {
        GeneralData.Instance.serverPanelLight.errorScreen.SetupDialogue(translate.errorOops + errorMessage, retryCallback, null);
    }

    /// <summary>
    /// Whatever the answer, it only hides the popup, which lets Contact run again.
    /// </summary>
    public void RetrySend(bool retry)
    {
        popup.SetActive(false);
    }

    /// <summary>
    /// Error statuses are only reported and logged, with no dialogue; the sending panel is hidden.
    /// Everything else goes to OnDataSent.
    /// </summary>
    public void OnDataSent_NoError(HTTPRequest request, HTTPResponse response)
    {
        // Only a finished request with an error status is handled here; unfinished states and
        // success codes go on to OnDataSent, which reports unfinished states itself.
        if ((request.State == HTTPRequestStates.Finished) && GeneralData.IsStatusAnError(response.StatusCode))
        {
            if (GeneralData.Instance.serverPanelLight)
            {
                GeneralData.Instance.serverPanelLight.Hide(true);
            }
            GeneralData.ReportFail(request, response);
            Debug.LogError("Failed SendContactSendServerData " + request.Uri + " StatusCode " + response.StatusCode.ToString() + " " + response.DataAsText);
        }
        else
        {
            OnDataSent(request, response);
        }
    }

    public void OnDataSent(HTTPRequest request, HTTPResponse response)
    {
        // The progress panel is hidden first, whatever the outcome.
        if (GeneralData.Instance.serverPanelLight)
        {
            GeneralData.Instance.serverPanelLight.Hide(true);
        }

        switch (request.State)
        {
            case (HTTPRequestStates.Finished):
                if (GeneralData.IsStatusAnError(response.StatusCode))
                {
                    // A 404 is still shown and logged but not passed to ReportFail; every other
                    // error status is reported.
                    switch (response.StatusCode)
                    {
                        case 404:
                            break;
                        default:
                            GeneralData.ReportFail(request, response);
							break;
                    }
                    ShowLoadError(response.StatusCode.ToString(), new DialogueResponseCallback(RetrySend));
                    Debug.LogError("Failed SendContactSendServerData " + request.Uri + " response.StatusCode " + response.StatusCode.ToString() + " " + response.DataAsText);
                }
                else
                {
                    switch ((response.StatusCode))
                    {
                        // Only 201 is treated as a reply with content; JsonUtility fills
                        // responseData by field name and leaves response_text null when the body
                        // lacks it.
                        case 201:
                            {
                                ResponseData responseData = new ResponseData();
                                JsonUtility.FromJsonOverwrite(response.DataAsText, responseData);
                                // The reply is shown only for the trial, help and bug subjects and
                                // only while this object is active; none and the back subjects
                                // leave the popup as it is.
                                switch (subjectType)
                                {
                                    case ContactSendServerData.SubjectType.trial_request:
                                    case ContactSendServerData.SubjectType.help_request:
                                    case ContactSendServerData.SubjectType.bug_report:
                                        if (responseData != null && responseData.response_text != null && gameObject.activeSelf)
                                        {
                                            popupButton.SetActive(true);
                                            popup.SetActive(true);
                                            popup.GetComponentInChildren<TextMeshProUGUI>().text = responseData.response_text;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            break;
                        default:
                            // Other success codes do nothing beyond this check of the Tag set in
                            // SendContactSendServerData.
                            if (request.Tag == null)
                            {
                                Debug.LogError("OnDataSent request TAG is NULL - ITEM WONT BE REMOVED - THIS IS A SERIOUS ISSUE!");
                            }
                            break;
                    }
                }

                break;
            default:
                //Not Finished
                GeneralData.ReportFail(request, response);
                break;
        }
    }

    /// <summary>
    /// Fetches the form texts with caching off, so each enable asks again. Returns false without a
    /// request when no registration data is loaded, and true otherwise, even though the response
    /// only arrives later.
    /// </summary>
    public bool GetContactServerData(OnRequestFinishedDelegate callback)
    {
        RENSANOR.Url url = (RENSANOR.Url)GeneralData.ContactURL;

        if (GeneralData.serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerSurveyData skipped");
            return false;
        }

        Debug.Log((string)url);

        HTTPRequest request = new HTTPRequest(new System.Uri((string)url), HTTPMethods.Get, callback);

		if (request != null)
		{
			request.DisableCache = true;
			request.Send();
		}

		return true;
    }

    /// <summary>
    /// Only a finished 200 or 304 with a body is applied. JsonUtility overwrites just the keys
    /// present, so absent keys keep their earlier values, and other states or codes leave the texts
    /// set in OnEnable.
    /// </summary>
    public void OnGetContactServerData(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                Debug.Log("Request Finished Successfully!\n" + response.StatusCode);
                if (response.StatusCode == 200 || response.StatusCode == 304)
                {
                    if (response.DataAsText != null)
                    {
                        JsonUtility.FromJsonOverwrite(response.DataAsText, defaultContactServerData);
                        SetData(defaultContactServerData);
                    }
                }

                break;
        }
    }
    /// <summary>
    /// Return the current texts, which are the server's once OnGetContactServerData has applied
    /// them; contactingServer shows them in its help dialogues.
    /// </summary>
    public string Error401()
    {
        return defaultContactServerData.error401Text;
    }

    public string Error406()
    {
        return defaultContactServerData.error406Text;
    }

    public string ErrorNoEmailEntered()
    {
        return defaultContactServerData.errorNoEmailEntered;
    }
}
