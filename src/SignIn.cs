/*
 * Drives a sign-in flow across several panels and runs the error screen that can interrupt it.
 * SignIn reads the launch arguments once and fills the email and name fields. On sign-in it builds
 * a display name from the email, then either opens the name panel or, for a silent login, goes
 * straight to the connecting panel. The connecting panel's contactingServer component is told this
 * is a first-time login, and serverError later reads that flag to choose where Skip and Try Again
 * lead. serverError finds the active SignIn through the static instance set in Awake, and it works
 * with either SignIn or SignIn_Hub.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System.Net.NetworkInformation;
using BestHTTP;
using System;
using UnityEngine.Networking;

public class serverError : MonoBehaviour
{
    public SignIn signInScript;
    public SignIn_Hub signInScript_HUB;
    public TMPro.TextMeshProUGUI errorText;
    public GameObject debugSkipButton;
    /// <summary>
    /// TryAgain runs this in place of its default navigation; after either button's callback runs,
    /// both callbacks are cleared.
    /// </summary>
    public OnButtonClicked onClickOK;
    public GameObject optionalButton;
    /// <summary>
    /// The optional button is shown only if this is set when the panel is enabled; Option runs it
    /// once.
    /// </summary>
    public OnButtonClicked onClickOption;
    public GameObject errorTitle;
    public Image errorImage;
    public string errorCode = "Unkown";
    private void Start()
    {
        if (debugSkipButton != null)
            debugSkipButton.SetActive(false);
    }
    /// <summary>
    /// Each time the panel is shown, the image and title are hidden until Sprite is called, the
    /// code text is written and SignIn's connecting panel is closed.
    /// </summary>
    void OnEnable()
    {
        if (errorTitle)
            errorTitle.SetActive(false);

        if (errorImage != null)
            errorImage.enabled = false;

        if (optionalButton)
            optionalButton.gameObject.SetActive(onClickOption != null);
        
        
        if (errorText != null) errorText.text = errorCode;
        
        if (debugSkipButton != null) debugSkipButton.SetActive(false);

        if (SignIn.instance != null)
            SignIn.instance.panelConnecting?.Close();
    }
    
    /// <summary>
    /// Closes whichever error screen is present, checking SignIn before SignIn_Hub, and records the
    /// skip in GeneralData before moving on.
    /// </summary>
    public void SkipTheError()
    {   
        if (signInScript && signInScript.serverErrorScreen)
        {
            signInScript.serverErrorScreen.Close();      
        }
        else if (signInScript_HUB && signInScript_HUB.serverErrorScreen)
        {
            signInScript_HUB.serverErrorScreen.Close();
        }
        
        GeneralData.skippedLoginError = true;
        
        // On a first-time login the user goes to the name panel; otherwise the name step is
        // treated as passed and OnPinOK moves on to the new-player or return panel.
        if(signInScript)
            if (contactingServer.instance.firstTimeLogin)
            {
                signInScript.ShowEnterPinScreen();
            }
            else
            {
                signInScript.OnPinOK("SkipTheError");
            }
        else if(signInScript_HUB)
        {   
            signInScript_HUB.Show_MainEmailPanel();
        }
    }

    public void Option()
    {
        if (signInScript && signInScript.serverErrorScreen)
        {
            signInScript.serverErrorScreen.Close();      
        }
        else if (signInScript_HUB && signInScript_HUB.serverErrorScreen)
        {
            signInScript_HUB.serverErrorScreen.Close();
        }
        
        if (onClickOption != null)
        {
            onClickOption();
            // Both callbacks are cleared so a later press of either button cannot replay an old
            // action.
            onClickOption = null;
            onClickOK = null;
        }
    }
    
    public void TryAgain()
    {   
        if (signInScript && signInScript.serverErrorScreen)
        {
            signInScript.serverErrorScreen.Close();      
        }
        else if (signInScript_HUB && signInScript_HUB.serverErrorScreen)
        {
            signInScript_HUB.serverErrorScreen.Close();
        }
        
        if (onClickOK != null)
        {
            onClickOK();
            onClickOK = null;
            onClickOption = null;
        }
        else
        {
            // With no callback, a first-time login goes back to the sign-in panel; otherwise the
            // name panel is shown again. This is the reverse of the branches in SkipTheError.
            if (signInScript != null)
            {
                if (contactingServer.instance.firstTimeLogin)
                {
                    signInScript.OnClick_Pin_Back();
                }
                else
                {
                    signInScript.ShowEnterPinScreen();
                }

            }
            else if (signInScript_HUB != null)
            {
                signInScript_HUB.Show_MainEmailPanel();
            }
        }
    }

    /// <summary>
    /// A non-null sprite replaces the title with the image, and null hides the image and shows the
    /// title. errorImage and errorTitle must both be assigned, because unlike OnEnable this method
    /// does not check them.
    /// </summary>
    public void Sprite(Sprite sprite)
    {
        if (sprite)
        {
            errorImage.enabled = true;
            errorImage.sprite = sprite;
            errorTitle.SetActive(false);
        }
        else
        {
            errorImage.enabled = false;
            errorTitle.SetActive(true);
        }
    }
}


public class SignIn : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; serverError uses it to close the connecting panel when the error screen is
    /// enabled.
    /// </summary>
    public static SignIn instance;

    public GameObject AlreadyLoggedInPanel;
    public ContactUs ContactUs { get; private set; }
    public OpenClose signIn;
    public OpenClose enterPin;
    public OpenClose contact;
    public OpenClose panelCountdownToStart;
    public OpenClose serverErrorScreen;
    public OpenClose panelConnecting;
    public GameObject enterPinLoggedIn;
    public GameObject panelNewPlayer;
    public Firewall firewallPanel;
    
    public FirewallTest FirewallTestCurrent { get; set; }

    public InputField email, userEnteredPin;
    
    /// <summary>
    /// A one-time destination for GotoPanel_NewPlayer, set by SetReturnPanel and cleared once used.
    /// </summary>
    private GameObject panelToReturnTo;
    
    /// <summary>
    /// Counts consecutive frames with every panel closed; Update deactivates the object when the
    /// count passes 99.
    /// </summary>
    int closedFrames = 0;
    public bool PinFound { get; private set; } = false;
    /// <summary>
    /// Limits ProcessCommandLineParamaters to one run per component, although OnEnable runs on
    /// every activation.
    /// </summary>
    private bool firstRun = true;

    void Awake()
    {
        Debug.Log("GeneralData.UniqueID " + GeneralData.UniqueID + "\n");
        instance = this;
    }
    
    void OnDisable()
    {
        Debug.Log("Sign in disabled");
    }

    /// <summary>
    /// Each activation clears the cached version and avatar and puts the panels in their starting
    /// state: sign-in open, everything else closed.
    /// </summary>
    void OnEnable()
    {
        GameDataJSON_Data.data.ClearVersion();
        GeneralData.AvatarSprite_global = null;
        GeneralData.savedData.avatarSprite = string.Empty;
        
        if(panelCountdownToStart != null)
        {
            panelCountdownToStart.Close(true);
        }
        
        if(signIn != null)
        {
            signIn.Open(true);
        }

        if(enterPin != null)
        {
            enterPin.Close(true);
        }
        
        if(panelConnecting)
        {
            panelConnecting.Close(true);
        }

        if(serverErrorScreen != null)
        {
            serverErrorScreen.Close(true);
        }

        if (firewallPanel)
        {
            firewallPanel.gameObject.SetActive(false);
        }
        
        if(contact != null)
        {
            // The search includes inactive children, since contact is closed right after this.
            ContactUs = contact.GetComponentInChildren<ContactUs>(true);
            Debug.Assert(ContactUs != null, "ContactUs is null");
            contact.Close(true);
        }

        // The command line can set the email, name and SilentLogin flag that the following steps
        // read, so it must be processed first.
        ProcessCommandLineParamaters();
        SetUsernameAndEmail();
        
        if(userEnteredPin != null && userEnteredPin.text != null && GeneralData.UserName != null )
        {
            userEnteredPin.text = GeneralData.UserName;
        }

        // Sales and demo builds always start logged out and non-silent, overriding any
        // command-line or stored login.
        if (GeneralData.SalesVersion || GeneralData.SalesVersion_Login || StudentTags.IsDemo())
        {
            GeneralData.LoggedIn = false;
            GeneralData.SilentLogin = false;
            GeneralData.SetupDataForFailure();
        }

        // An existing session hands over to AlreadyLoggedInPanel and deactivates this object.
        if (GeneralData.LoggedIn && AlreadyLoggedInPanel && AlreadyLoggedInPanel)
        {
            AlreadyLoggedInPanel.SetActive(true);
            gameObject.SetActive(false);
        }
        
        // A silent login skips the sign-in form and takes the same path as pressing Sign In with
        // the stored address.
        if (GeneralData.SilentLogin == true)
        {
            signIn.Close(true);
            DoClickSignin();
        }
    }
    
    /// <summary>
    /// Each value flag takes the next argument by advancing i, so that value is not read again as a
    /// flag; a value flag given as the last argument is ignored.
    /// </summary>
    void ProcessCommandLineParamaters()
    {
        if (!firstRun)
            return;
        
        firstRun = false;
        PinFound = false;
        bool emailFound = false;
        string cl = System.Environment.CommandLine;
        Debug.Log("Comamnd line is:" + cl);
        StudentPreferences.GetAvatar();
            
        string[] args = System.Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            Debug.Log("Comamnd line is:" + args[i]);
            
            // This check sits outside the else-if chain below, so it does not change how the value
            // flags are read.
            if(args[i] == "--LaunchedFromHub")
            {
                GeneralData.LaunchedFromHub = true;
            }


            if (args[i] == "--UserName")
            {
                i++;
                if (i < args.Length)
                {
                    GeneralData.UserEmailAddress = args[i]; 
                    emailFound = true;
                }
            }
            else if (args[i] == "--PinNumber")
            {
                i++;
                if (i < args.Length)
                {
                    GeneralData.UserEnteredPin = args[i]; 
                    PinFound = true;
                }
            }
            else if (args[i] == "--CourseMnemonic")
            {
                i++;
                if (i < args.Length)
                {
                    GeneralData.Instance.courseDataLoader.courseData.CourseMnemonic = args[i]; 
                    PinFound = true;
                }
            }
        }
            
        //  Check if user can log in,
        if (PinFound && emailFound)
        {
            GeneralData.SilentLogin = true;
            GeneralData.LoggedIn = false;
        }
        
        if (!PinFound || !emailFound)
        {
            // Otherwise a stored address and pin with KeepLoggedIn set also start a silent login;
            // if neither case applies, SilentLogin keeps its previous value.
            if (GeneralData.KeepLoggedIn && GeneralData.UserEmailAddress != string.Empty && GeneralData.UserEnteredPin != string.Empty)
                GeneralData.SilentLogin = true;
        }
        
        Debug.Log("SilentLogin = " + GeneralData.SilentLogin);
    }

    
    public void SetUsernameAndEmail()
    {
        if (this.email)
        {
            if(GeneralData.UserEmailAddress != "")
            {
                email.text = GeneralData.UserEmailAddress;
            }
            else
            {
                email.text = "";
            }
        }
    }
    
    /// <summary>
    /// Button handler; unlike the silent path through OnEnable, it clears the saved avatar before
    /// signing in.
    /// </summary>
    public void OnClickSignin()
    {
        GeneralData.savedData.avatarSprite = string.Empty;
        DoClickSignin();
    }

    public void DoClickSignin()
    {
        GeneralData.justSigningIn = true;

        if (email)
        {
            GeneralData.UserEmailAddress = email.text;
        }
        
        // The name is the text before '@'; with no '@', or with '@' first, the whole address is
        // used. UserEmailAddress must not be null here.
        int atIndex = GeneralData.UserEmailAddress.IndexOf('@');
        if (atIndex <= 0)
        {
            userEnteredPin.text = GeneralData.UserEmailAddress;
        }
        else
        {
            userEnteredPin.text = GeneralData.UserEmailAddress.Substring(0, GeneralData.UserEmailAddress.IndexOf('@'));
        }

        string digits = "0123456789";
        // A name under eight characters gets "_" plus 8 minus its length random digits, with a
        // minimum of four. For example, "bo" gets six digits, giving "bo_" followed by six digits,
        // while a seven-character name still gets four.
        if (userEnteredPin.text.Length < 8)
        {
            int amount = 8 - userEnteredPin.text.Length;
            amount = Mathf.Max(4, amount);
            userEnteredPin.text += "_";
            for (; amount > 0; amount--)
            {
                char c = digits[UnityEngine.Random.Range(0, digits.Length)];
                userEnteredPin.text += c;
            }
        }

        // Each dot-separated part is capitalised and the parts are joined with spaces, so
        // "jane.doe" becomes "Jane Doe". Empty parts, as from "a..b" or a trailing dot, are
        // skipped.
        string[] parts = userEnteredPin.text.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
        userEnteredPin.text = string.Empty;
        foreach (string part in parts)
        {
            string newPart = char.ToUpper(part[0]) + part.Substring(1);
            if (userEnteredPin.text != string.Empty)
            {
                userEnteredPin.text += " " + newPart;
            }
            else
            {
                userEnteredPin.text += newPart;
            }
        }

        signIn.Close();
        // Marks the coming server contact as a first-time login; serverError reads this flag to
        // decide where Skip and Try Again lead.
        panelConnecting.GetComponent<contactingServer>().firstTimeLogin = true;
        signIn.Close();
        ShowEnterPinScreen();
    }

    public void ShowCountdownScreen()
    {
        panelConnecting.Close();
        panelCountdownToStart.Open();
    }

    public void OnClick_Countdown_TryAgain()
    {
        panelCountdownToStart.Close();
        signIn.Open();
    }

    /// <summary>
    /// During a silent login the stored name, if there is one, is filled in and sent straight on. Otherwise the
    /// stay-logged-in toggle is offered only on desktop.
    /// </summary>
    public void ShowEnterPinScreen()
    {   
        if (GeneralData.SilentLogin == true)
        {
            if (userEnteredPin && GeneralData.UserName != string.Empty)
            {
                userEnteredPin.text = GeneralData.UserName;
            }

            // A silent login skips the name panel and goes straight to the connecting panel.
            OnClick_Pin_Next();
        }
        else
        {
            panelConnecting.Close();

            if (GeneralData.IsDesktop())
            {
                if (enterPinLoggedIn)
                {
                    enterPinLoggedIn.SetActive(true);
                    Toggle tog = enterPinLoggedIn.GetComponentInChildren<Toggle>();
                    if (tog)
                    {
                        // The toggle starts from the stored KeepLoggedIn value.
                        tog.isOn = GeneralData.KeepLoggedIn;
                    }
                }
            }
            else
            {
                if (enterPinLoggedIn)
                    enterPinLoggedIn.SetActive(false);
            }

            enterPin.Open();
        }
    }

    public void OnClick_Pin_Back()
    {
        enterPin.Close();
        signIn.Open();
    }

    /// <summary>
    /// Ends the name step: it stores the toggle choice, closes the name and connecting panels and
    /// moves on through GotoPanel_NewPlayer.
    /// </summary>
    public void OnPinOK(string from)
    {
        // If the keep logged in box is shown, store its answer
        if(enterPinLoggedIn && enterPinLoggedIn.activeSelf)
        {
            Toggle tog = enterPinLoggedIn.GetComponentInChildren<Toggle>();
            if (tog)
            {
                GeneralData.KeepLoggedIn = tog.isOn;
                // The choice is written to local storage only on desktop.
                if (GeneralData.IsDesktop())
                {
                    GeneralData.SaveLocalOnlyData();
                }
            }
        }

        enterPin.Close();
        panelConnecting.Close();
        
        GotoPanel_NewPlayer();
    }
    
    /// <summary>
    /// Copies the name field into GeneralData.UserName and opens the connecting panel, whose
    /// contactingServer is told this is a first-time login.
    /// </summary>
    public void OnClick_Pin_Next()
    {
        GeneralData.UserName = userEnteredPin.text;

        panelConnecting.GetComponent<contactingServer>().firstTimeLogin = true;
        panelConnecting.Open();
    }

    public void SetReturnPanel(GameObject go)
    {
        panelToReturnTo = go;   
    }
    
    public void GotoPanel_NewPlayer()
    {
        // A panel set by SetReturnPanel is used in place of panelNewPlayer for one call, then
        // cleared.
        if (panelToReturnTo)
        {
            panelToReturnTo.SetActive(true);
            panelToReturnTo = null;
        }
        else
        {
            panelNewPlayer.SetActive(true);
        }
        
        signIn.Close(true);
        enterPin.Close(true);
        panelConnecting.Close(true);
    }

    void Update()
    {
        // These asserts require every panel to be assigned, since the check below reads each of
        // them.
        Debug.Assert(panelCountdownToStart);
        Debug.Assert(serverErrorScreen);
        Debug.Assert(panelConnecting);
        Debug.Assert(contact);
        Debug.Assert(enterPin);
        Debug.Assert(signIn);
        
        
        // If all six panels stay closed for 100 frames in a row, the sign-in object deactivates
        // itself; any open panel resets the count.
        if (!signIn.gameObject.activeSelf && 
            !enterPin.gameObject.activeSelf & 
            !contact.gameObject.activeSelf &&
            !panelConnecting.gameObject.activeSelf &&
            !serverErrorScreen.gameObject.activeSelf &&
            !panelCountdownToStart.gameObject.activeSelf)
        {
            closedFrames++;

            if (closedFrames > 99)
            {
                this.gameObject.SetActive(false);
            }

        }
        else
        {
            closedFrames = 0;
        }
    }
}
