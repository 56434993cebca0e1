/*
 * Drives the hub's sign-in screens by switching panels on and off and writing what the user enters
 * into GeneralData. On enable it resets everything to the email screen, refills the saved email
 * and pin, and hands over to AlreadyLoggedInPanel when already logged in. Submitting the email or
 * the pin stores the input and opens the connecting panel. It also marks that panel's
 * contactingServer_Hub with whether this is the first-time login. The pin, countdown and
 * confirmed-pin steps close the connecting panel's motion before showing the next panel. The
 * static instance exposes the most recently awakened component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SignIn_Hub : MonoBehaviour {

	public GameObject AlreadyLoggedInPanel; // if we are already logged in, then we can dump this panel
	
	public GameObject panelSignin; // enter email address to sign in to account, this could be your very first time logging in
	public OpenClose panelConnecting; // please wait...
	public GameObject panelEnterPin; // enter pin sent to your email address
	public GameObject enterPinLoggedIn; // keep me logged in
	public GameObject panelNewPlayer; // first time playing, first or last name
	public GameObject panelCountdownToStart;
	public GameObject contactPanel;
	public GameObject serverErrorPanel; // if the server cannot be reached

    public Firewall firewallPanel;

	public InputField email;
	public InputField userEnteredPin;

	/// <summary>
	/// Motion found under panelSignin in Awake. When it is present, sign-in hides that panel by
	/// closing the motion; otherwise it deactivates the panel.
	/// </summary>
	private EMOpenCloseMotion SigninOpenClose;
	/// <summary>
	/// One-shot override for GotoPanel_NewPlayer, set by SetReturnPanel and cleared after use.
	/// </summary>
	private GameObject panelToReturnTo;
	public OpenClose serverErrorScreen;

	/// <summary>
	/// Set in Awake and overwritten by each later Awake, so it refers to the most recently awakened
	/// sign-in hub.
	/// </summary>
	static public SignIn_Hub instance;

	public GameObject avatarButton; // hides if we are not logged in

	public ContactUs contactUs {
	    get;
	    private set;
	}

	public FirewallTest firewallTestCurrent {
	    get;
	    set;
	}
	

	void Awake () {

		
		Debug.Log ("GeneralData.UniqueID " + GeneralData.UniqueID + "\n");
		instance = this;

		
		// panelSignin is not null-checked here, unlike in OnEnable, so it must be assigned or
		// Awake throws.
		SigninOpenClose = panelSignin.GetComponentInChildren<EMOpenCloseMotion> ();

		// Unity runs Awake before OnEnable on the same object, so loading here means OnEnable
		// already sees the saved email, pin and login state.
		GeneralData.Load_SavedData ();
	}

	/// <summary>
	/// Each enable resets to the email screen: the avatar button and every other panel are hidden
	/// or closed until login. Unassigned panels are skipped, but email must be assigned for
	/// SetUsernameAndEmail.
	/// </summary>
	void OnEnable() {

	    if (this.avatarButton != null) {
	        this.avatarButton.SetActive(false);
	    }
		if(serverErrorPanel != null) {
			serverErrorPanel.SetActive(false);
		}

		if(panelCountdownToStart != null) {
			panelCountdownToStart.SetActive(false);
		}

        if (panelSignin != null)
        {
            panelSignin.SetActive(true);
		}
		
		if(panelConnecting) {
			panelConnecting.Close (true);
		}

		if(panelEnterPin != null) {
			panelEnterPin.SetActive(false);
		}

		if(serverErrorScreen != null) {
			serverErrorScreen.Close(true);
		}

		if(firewallPanel != null) {
		    firewallPanel.gameObject.SetActive(false);
		}

		if(contactPanel != null) {
			// Passing true finds ContactUs even on an inactive child, and it is cached before
			// contactPanel is deactivated.
			contactUs = contactPanel.GetComponentInChildren<ContactUs> (true);
			contactPanel.SetActive(false);
		}

		SetUsernameAndEmail ();

		// Restores the last stored pin into the field; a null stored pin leaves the field's text
		// unchanged.
		if (userEnteredPin != null) {
			if (userEnteredPin.text != null) {
				if (GeneralData.UserEnteredPin != null) {
					userEnteredPin.text = GeneralData.UserEnteredPin;
				}
			}
		}

		// Sales, sales-login and demo builds call SetupDataForFailure on every enable.
		if (GeneralData.SalesVersion || GeneralData.SalesVersion_Login || StudentTags.IsDemo())
		{
		    GeneralData.SetupDataForFailure();
		}

	    // When already logged in, AlreadyLoggedInPanel is shown and this whole object is
	    // deactivated. If that panel is unassigned, the reset email screen stays up instead.
	    if (GeneralData.LoggedIn)
	    {
	        if (AlreadyLoggedInPanel && AlreadyLoggedInPanel)
	        {
	            AlreadyLoggedInPanel.SetActive(true);
	            gameObject.SetActive(false);
	        }
	    }
	}

	public void Show_MainEmailPanel() {
		if(panelSignin != null) {
			panelSignin.SetActive(true);
		}
	}

	public void SetUsernameAndEmail ()
	{
		// A stored address fills the field; an empty one clears it so text from an earlier session
		// does not linger.
		if (GeneralData.UserEmailAddress != string.Empty) {
			email.text = GeneralData.UserEmailAddress;
		} else {
			email.text = string.Empty;
		}
	}
	public void OnClickSignin ()
	{
		// Clears the saved avatar sprite name and records the typed email and pin before
		// contacting the server.
		GeneralData.savedData.avatarSprite = string.Empty;
		GeneralData.justSigningIn = true; // marks that the user has just signed in
		GeneralData.UserEmailAddress = email.text;
		GeneralData.UserEnteredPin = userEnteredPin.text;

		if(SigninOpenClose) {
			SigninOpenClose.Close(true);
		} else {
			panelSignin.SetActive (false);
		}

		// panelConnecting must carry a contactingServer_Hub. True marks this as the email step,
		// while OnClick_Pin_Next sets false for the pin step.
		panelConnecting.GetComponent<contactingServer_Hub> ().firstTimeLogin = true;
		panelConnecting.Open(false);
	}

	public void ShowCountdownScreen() {
		if(panelConnecting.GetComponentInChildren<EMOpenCloseMotion> () != null) {
			panelConnecting.GetComponentInChildren<EMOpenCloseMotion> ().Close (true);
		}
		panelCountdownToStart.SetActive(true);
	}

	public void OnClick_Countdown_TryAgain ()
	{
		panelCountdownToStart.SetActive (false);
		panelSignin.SetActive (true);
	}

	public void ShowEnterPinScreen ()
	{
		if(panelConnecting.GetComponentInChildren<EMOpenCloseMotion> () != null) {
			panelConnecting.GetComponentInChildren<EMOpenCloseMotion> ().Close (true);
		}

		// Only desktop builds show the keep-logged-in toggle, seeded from
		// GeneralData.KeepLoggedIn. Elsewhere it is hidden, which makes OnPinOK skip reading it.
		if (GeneralData.IsDesktop()) {
			if (enterPinLoggedIn) {
				enterPinLoggedIn.SetActive (true);

				Toggle alwaysLoggedInToggle = enterPinLoggedIn.GetComponentInChildren<Toggle> ();
				if (alwaysLoggedInToggle) {
					alwaysLoggedInToggle.isOn = GeneralData.KeepLoggedIn;
				}
			}
		} else {
			if (enterPinLoggedIn)
	        {
				enterPinLoggedIn.SetActive (false);
			}
		}

			panelConnecting.Close (false);
		panelEnterPin.SetActive(true);
	}

	public void OnClick_Pin_Back ()
	{
		panelConnecting.Close (false);
		panelSignin.SetActive (true);
	}

	public void OnPinOK (string from)
	{
	    // The toggle is read only while it is visible, so non-desktop builds leave KeepLoggedIn
	    // unchanged.
	    if (enterPinLoggedIn && enterPinLoggedIn.activeSelf)
	    {
            Toggle alwaysLoggedInToggle = enterPinLoggedIn.GetComponentInChildren<Toggle>();
            if (alwaysLoggedInToggle)
            {
                GeneralData.KeepLoggedIn = alwaysLoggedInToggle.isOn;

                if (GeneralData.IsWebGLBuild) {
                    // so its saved if enters their pin and cloise the app
                    GeneralData.SaveLocalOnlyData();
                }
            }
        }
		StudentPreferences.GetAvatar();
		// Starts the avatar request, then GiveAvatarAChance waits 0.25 seconds of scaled game time
		// before leaving the pin step.
		StartCoroutine(GiveAvatarAChance());
	}
	IEnumerator GiveAvatarAChance() {
		yield return new WaitForSeconds(0.25f);
		if(panelConnecting.GetComponentInChildren<EMOpenCloseMotion> () != null) {
			panelConnecting.GetComponentInChildren<EMOpenCloseMotion> ().Close (true);
		}
		GotoPanel_NewPlayer ();
		yield return null;
	}

	public void OnClick_Pin_Next ()
	{
		GeneralData.UserEnteredPin = userEnteredPin.text;
		// A pin equal to GeneralData.dummyDebugPin turns on the debug button, and that pin is
		// still submitted as usual.
		if (GeneralData.UserEnteredPin == GeneralData.dummyDebugPin) {
			GeneralData.ShowDebugButton = true;
		}
		if(SigninOpenClose) {
			SigninOpenClose.Close(true);
		} else {
			panelSignin.SetActive (false);
		}
		 // False tells the contacting panel this is the pin step rather than the first email
		 // submission.
		 panelConnecting.GetComponent<contactingServer_Hub> ().firstTimeLogin = false;
			panelConnecting.Open(false);
	}

	public void SetReturnPanel(GameObject go) {
		panelToReturnTo = go;
	}
	public void GotoPanel_NewPlayer ()
	{
		// A panel set by SetReturnPanel takes precedence once and is then cleared, so the next
		// call falls back to panelNewPlayer.
		if(panelToReturnTo) {
			panelToReturnTo.SetActive(true);
			panelToReturnTo = null;
		} else {
			panelNewPlayer.SetActive(true);
		}

		// Closes this object's own motion if it has one; otherwise the sign-in hub stays on
		// screen.
		if (gameObject.GetComponent<EMOpenCloseMotion> () != null) {
			gameObject.GetComponent<EMOpenCloseMotion> ().Close (true);
		}
	}

	
	public void OnCloseEnd ()
	{
		gameObject.SetActive (false);
	}

	void Update ()
	{
		// hub only, allows devs to update files from the server
		if (Input.GetKeyDown (KeyCode.U)) {
			// GetKeyDown is true only on the frame U goes down, so holding Ctrl with U fetches
			// once per press.
			if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
				Singleton<UpdateOperator>.Instance.Really_GetFile ();
			}
		}
	}
}
