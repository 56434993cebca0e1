/*
* UpdateQuestions.cs
*
* Panel to run the initial loading of Data.
*/

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;

/// <summary>
/// Loading panel: on enable it decides whether question data must be fetched and schedules the
/// fetch for a later frame through Update. It then handles the server's reply, starts any branding
/// logo downloads and closes once they finish.
/// </summary>
public class UpdateQuestions : PlaceholderPanel
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken panel.
    /// </summary>
    public static UpdateQuestions instance;

    public Branding_GameOver branding_GameOver;

    /// <summary>
    /// Time.time value after which Update starts the fetch; TryGettingtheData sets it to now plus
    /// the delay, for example now plus 0.75 seconds.
    /// </summary>
    private float timeToGetData;

    private bool triggerExit;
    /// <summary>
    /// False only while a fetch is scheduled but not yet started; it starts true so Update does
    /// nothing until TryGettingtheData clears it.
    /// </summary>
    private bool triedToGetData = true;
    /// <summary>
    /// Count of branding textures still downloading. It is set to 1 before each tracked load and
    /// decremented by that load's callback, and BrandingExit waits until it reaches zero.
    /// </summary>
    int brandImagesLoading;

    /// <summary>
    /// Data whose branding is being loaded, kept so BrandingSplashLoaded can hand it to the server
    /// panel together with the texture.
    /// </summary>
    private GameDataJSON currentJSONdata;

    /// <summary>
    /// Once true, GetBranding skips loading and just closes the panel; Load resets it when the
    /// server holds newer questions.
    /// </summary>
    public bool brandingLoaded { get; set; }

    public UpdateQuestions() { }

    void Awake()
    {
        instance = this;
        base.Awake();
    }

    private void Update()
    {
        // Runs the scheduled fetch once per TryGettingtheData call; setting the flag back stops it
        // repeating every frame.
        if (!triedToGetData && Time.time > timeToGetData)
        {
            GetLatestQuestions();
            triedToGetData = true;            
        }        
        if(triggerExit)
        {
            // Cleared before exiting so the exit happens only once per request.
            triggerExit = false;
            ExitThisPanel();
        }
    }

    private void OnEnable()
    {
        base.OnEnable();
        // Resetting both flags cancels any fetch or exit still pending from an earlier showing,
        // before Load decides afresh.
        triggerExit = false;
        triedToGetData = true; //this is a safeguard

        // The null-conditional calls skip showing the server panel when GeneralData or its server
        // panel is absent.
        GeneralData.Instance?.serverPanel?.Show();
        Load();
    }

    public void Load()
    {
        // Reads the locally stored data first. If the server reports newer questions, branding is
        // reset and a fetch is scheduled with zero delay, so it runs on the next Update. Otherwise
        // stored data is post-processed and used for branding, and a fetch with the default delay
        // is scheduled only when nothing is stored.
        GameDataJSON_Data.Load(false);
        if (GeneralData.IsServerQuestionDataNewer())
        {
            brandingLoaded = false;
            TryGettingtheData("Getting latest questions", 0f);
        }
        else
        {
            if (GameDataJSON_Data.data.HasLoadedData())
            {
                GameDataJSON_Data.PostProcessQuizData();
                GetBranding(GameDataJSON_Data.data);
                triedToGetData = true;                
            }
            else
            {
                TryGettingtheData("Updating Data From Server");
            }
        }
    }

    /// <summary>
    /// Shows a blocking message and arms Update to fetch once the delay has passed. For example, at
    /// Time.time 10 with the default delay, the fetch runs on the first frame after 10.75.
    /// </summary>
    public void TryGettingtheData(string message, float delay = 0.75f)
    {
        //this message on the parent panel along with its background. The user can NOT interact with the system
        GeneralData.Instance.serverPanel.Message( translate.instance.ConvertString(message) );
        timeToGetData = Time.time + delay;
        triedToGetData = false;        
    }

    /// <summary>
    /// Retry entry used as the error dialog's button callback; it always reschedules with the
    /// generic message and a 0.75 second delay.
    /// </summary>
    public void TryGettingtheDataFromErrorScreen (bool retry = false)
    {
        //this message on the parent panel along with its background. The user can NOT interact with the system
        GeneralData.Instance.serverPanel.Message(translate.instance.ConvertString("Updating Data From Server"));
        timeToGetData = Time.time + 0.75f;
        triedToGetData = false;
    }

    /// <summary>
    /// Takes one of three routes. With internet use disallowed, it applies branding from stored
    /// data and exits. With the servers unreachable, it exits on stored data. Otherwise it requests
    /// server data and continues in OnGetLatestQuestionsFinished.
    /// </summary>
    public void GetLatestQuestions()
    {
        if (GeneralData.DontAccessInternet())
        {
            // If the PlayerPrefs says that we're not allowed to sync, then just close this window
            // and move to the next one.
            GetBranding(GameDataJSON_Data.data);            
            ExitThisPanel();
            return;
        }
        if (PingAPI.CannotReachE3Servers())
        {
            // If we have connectivity but can't reach the servers, load what we have
            ExitThisPanel();
            return;
        }

        GeneralData.GetServerQuestionsData(OnGetLatestQuestionsFinished);
    }

    public void ExitThisPanel()
    {
        // Closes only while the panel is active, and leaves it open while the update-version
        // object is active.
        if (gameObject.activeSelf)
        {
            if (GeneralData.Instance.updateVersion.gameObject.activeSelf)
                return;

            HandleCloseAnimations();
        }
    }

    /// <summary>
    /// Shows the shared error dialog only when none is already on. It first closes the child
    /// open/close motion, then wires the dialog's button to schedule a new fetch.
    /// </summary>
    void ErrorMessage(string errorMessage, OnButtonClicked exitCallback = null)
    {
        // If we already have an error screen on, just return, we don't need to do anything
        if (GeneralData.Instance.serverPanel.ErrorOn())
            return; 
        
        EMOpenCloseMotion openCloseMotion = GetComponentInChildren<EMOpenCloseMotion>();
        if (openCloseMotion != null) openCloseMotion.Close(false);

        GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(translate.errorOops + errorMessage, TryGettingtheDataFromErrorScreen);        
    }

    /// <summary>
    /// Resets scores, saves the freshly decoded data, then starts branding from it; branding ends
    /// by closing the panel.
    /// </summary>
    public void SaveData()
    {
        ScoreSystem.scoreValues.InitialiseScores();
        GeneralData.Instance.serverPanel.Message(translate.instance.ConvertString("Saving Data"));
        GameDataJSON_Data.Save();
        GetBranding(GameDataJSON_Data.data);
    }
    
    void OnGetLatestQuestionsFinished(HTTPRequest request, HTTPResponse response)
    {        
        // 204 means no change, so the panel closes. A 200 or 304 with a body is decoded, then
        // saved only when it differs from local data. A 200 or 304 without a body falls back to
        // branding from stored data. Any other status, or a failed request, shows an error with a
        // retry button.
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // No change
                if (response.StatusCode == 204)
                {
                    Debug.Log("No change to data");
                    ExitThisPanel();
                }
                // Data retrieved
                else if (response.StatusCode == 200 || response.StatusCode == 304)
                {                   
                    if (response.DataAsText != null)
                    {
                        //DecodeServerJsonToQuestions returns true when we have loaded data that is different to what we have
                        if (GeneralData.DecodeServerJsonToQuestions(response.DataAsText))
                        {
                            SaveData();                            
                        }
                    }
                    else
                    {
                        GetBranding(GameDataJSON_Data.data);
                    }                    
                }
                else
                {
                    // Something went wrong: status code 400 this was wrong with setup, e.g. bad guid, or the schedule has expired
                    ErrorMessage(response.Message);
                }
                break;

            // Connection issue
            default:
                // For requests that did not finish, the exception text is used when present,
                // otherwise the name of the request state.
                ErrorMessage(request.Exception != null ? request.Exception.Message : request.State.ToString());
                break;
        }
    }
    /// <summary>
    /// Same status handling as OnGetLatestQuestionsFinished, but a successful body triggers a new
    /// question request whose reply goes through that handler instead of being decoded here.
    /// </summary>
    void OnGetLatestNudgesQuestionsFinished(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // No change
                if (response.StatusCode == 204)
                {
                    Debug.Log("No change to data");
                    ExitThisPanel();
                }
                // Data retrieved
                else if (response.StatusCode == 200 || response.StatusCode == 304)
                {
                    if (response.DataAsText != null)
                    {
                        //OnGetLatestQuestionsFinished calls DecodeServerJsonToQuestions that returns true when we 
                        //have loaded data that is different to what we have
                        GeneralData.GetServerQuestionsData(OnGetLatestQuestionsFinished);
                    }
                }
                else
                {
                    // Something went wrong: status code 400 this was wrong with setup, e.g. bad guid, or the schedule has expired,
                    ErrorMessage(response.Message);
                }
                break;

            // Connection issue
            default:
                ErrorMessage(request.Exception != null ? request.Exception.Message : request.State.ToString());
                break;
        }
    }    

    /// <summary>
    /// When branding is already loaded or data is null, the panel just closes. Otherwise the
    /// branding object is preferred: the customer's small logo, or else the reseller's, goes to the
    /// header, and a large splash logo is loaded and awaited by BrandingExit. Without those logos,
    /// the quiz branding logo is used for the header with the same wait.
    /// </summary>
    public void GetBranding (GameDataJSON data)
    {
        Branding2 branding = null;

        if (!brandingLoaded && data != null)
        {
            currentJSONdata = data;

            branding = data.GetBranding();
            if (branding != null)
            {
                //LOGO TEXTURE
                if ( (branding.customer.logo != null && branding.customer.logo.small != string.Empty) || (branding.reseller.logo != null && branding.reseller.logo.small != string.Empty) )
                {
                    if (branding != null)
                    {
                        if (GeneralData.Instance.header != null)
                        {
                            if (branding.customer.logo != null && branding.customer.logo.small != null && branding.customer.logo.small != string.Empty)
                            {
                                BrandingHandler.Instance.customerSmall.LoadTexture(branding.customer.logo.small, GeneralData.Instance.header.BrandingLoaded);
                            }
                            else if (branding.reseller.logo != null && branding.reseller.logo.small != null && branding.reseller.logo.small != string.Empty)
                            {
                                BrandingHandler.Instance.resellerSmall.LoadTexture(branding.reseller.logo.small, GeneralData.Instance.header.BrandingLoaded);

                            }
                        }

                        //SPLASH LOGO - LARGE EFFECT
                        string brandSplashLargeURL = null;

                        // The splash URL comes from the customer when the data selects customer
                        // branding, otherwise from a non-empty reseller large logo.
                        if (data.BrandingUseCustomer())
                        {
                            brandSplashLargeURL = branding.customer.logo.large;
                        }
                        else if (branding.reseller.logo != null && branding.reseller.logo.large != null && branding.reseller.logo.large != string.Empty)
                        {
                            brandSplashLargeURL = branding.reseller.logo.large;
                        }

                        //SPLASH LOGO & TEXT : Assigns the delegate
                        if (brandSplashLargeURL != null)
                        {                            
                            // The count is set to 1 before the download so BrandingExit keeps the
                            // panel open until BrandingSplashLoaded decrements it. The coroutine
                            // starts only on an active object because Unity cannot run coroutines
                            // on inactive ones.
                            brandingLoaded = true; 
                            brandImagesLoading =1;
                            BrandingHandler.Instance.resellerLarge.LoadTexture(brandSplashLargeURL, BrandingSplashLoaded);
                            if (this.gameObject.activeSelf)
                                StartCoroutine(BrandingExit());

                        }

                        // The customer's large logo goes to the game-over branding and is not
                        // waited on.
                        if (branding_GameOver && branding.customer.logo != null && branding.customer.logo.large != null && branding.customer.logo.large != string.Empty)
                        {
                            BrandingHandler.Instance.customerLarge.LoadTexture(branding.customer.logo.large, branding_GameOver.SetTextureAndText);
                        }

                        // With a splash download pending, BrandingExit does the closing, so return
                        // without exiting here.
                        if (brandSplashLargeURL != null) 
                            return;
                    }

                    ExitThisPanel();
                    return;
                }      
            }
            
            if (data != null)
            {
                if (data.quiz != null)
                {
                    if (data.quiz.branding != null)
                    {
                        if (data.quiz.branding.logo != null && data.quiz.branding.logo != string.Empty)
                        {
                            brandingLoaded = true;
                            brandImagesLoading = 1;
                            // The lambda passes the texture to the header, then decrements the
                            // count so BrandingExit can finish.
                            BrandingHandler.Instance.customerSmall.LoadTexture(GameDataJSON_Data.data.quiz.branding.logo, (bOk, tex) => { GeneralData.Instance.header.BrandingLoaded(bOk, tex); --brandImagesLoading; });
                            if (this.gameObject.activeSelf)
                                StartCoroutine(BrandingExit());
                                
                            return;
                        }
                    }
                }
            }
        } 

        ExitThisPanel();
    }

    /// <summary>
    /// Decrements even when loading failed, so a failed download still lets the panel close.
    /// </summary>
    void BrandingSplashLoaded(bool loaded, Texture2D texture)
    {
        if (loaded)
            GeneralData.Instance.serverPanel.SetImage(texture, currentJSONdata);
        
        --brandImagesLoading;
    }

    /// <summary>
    /// Polls every 0.1 seconds until all tracked branding downloads have reported back, then closes
    /// the panel.
    /// </summary>
    IEnumerator BrandingExit()
    {
        while (brandImagesLoading > 0)
            yield return new WaitForSeconds(0.1f);             

        ExitThisPanel();

        yield return null;
    }

}
