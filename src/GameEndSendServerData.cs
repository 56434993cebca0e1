/*
 * Panel that, when enabled, sends pending pass/fail and update data to the server, and hides
 * itself once nothing is left unsent. After each send attempt, a 2 second delay keeps Update idle.
 * Update then polls the unsent state. A recorded pass/fail or update error opens an error dialog
 * and resets the error to OK, so each error is shown once. Without an error, it shows a connection
 * dialog when offline or after more than 10 total retries, then idles until the user presses try
 * again. OnClickTryAgain clears both errors and restarts the send.
 */
using System.Collections;
using System.Net;
using UnityEngine;
using UnityEngine.UI;

public class GameEndSendServerData : MonoBehaviour {
    /// <summary>
    /// While true, Update does nothing, giving sending 2 seconds before any error check, and the
    /// offline or retries dialog its answer before the next.
    /// </summary>
    public bool delay = true;

    IEnumerator DelayDialogDisppearance()
    {
        yield return new WaitForSeconds(2f);
        delay = false;
    }
	private void OnEnable()
	{
        RetryData();
    }

    void RetryData()
	{
        // Retry counters are cleared so the "more than 10" check counts only the attempts in this
        // round.
        ServerDataSender.ClearListRetryCounters();
        delay = true;
        GeneralData.PassFailData_SendResult();
        // When nothing is pending and the pass/fail result was sent, the panel hides at once and
        // no delay coroutine is started.
        if (GeneralData.UpdateHandler_IsThereUnsentData() || !GeneralData.PassFail_SentOK())
        {
            GeneralData.UpdateHandler_SendUnsentData();
            StartCoroutine(DelayDialogDisppearance());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (delay)
        {
            return;
        }
        // Also checks the ServerDataSender queue, which the initial check in RetryData does not.
        bool anythingUnsent = GeneralData.UpdateHandler_IsThereUnsentData() || !GeneralData.PassFail_SentOK() || ServerDataSender.AnyItemsToSend();
        if (anythingUnsent == false)
        {
            gameObject.SetActive(false);
        }
        else
        {
            if (GeneralData.PassFail_IsError())
            {
                Debug.LogError("GeneralData.PassFail_IsError() returned TRUE ("+ GeneralData.passFailData_lastError_StatusCode + ")");
                string message = translate.errorOops + GeneralData.passFailData_lastErrorMessage + string.Format(translate.errorPleaseMakeSure,  -18, GeneralData.passFailData_lastErrorMessage);
                GeneralData.Instance.serverPanelLight.errorScreen.SetupDialogue(message, OnClickTryAgain);
                // Resetting the error to OK with an empty message stops the same dialog from
                // opening again on the next frame.
                GeneralData.PassFail_SentError((int)HttpStatusCode.OK, string.Empty);
            }
            else
            if (GeneralData.UpdateHandler_IsError())
            {
                Debug.LogError("GeneralData.UpdateHandler_IsError() returned TRUE (" + GeneralData.lastErrorCode + ")");
                string message = translate.errorOops + GeneralData.lastErrorMessage + string.Format(translate.errorPleaseMakeSure, -17, GeneralData.lastErrorMessage);
                GeneralData.Instance.serverPanelLight.errorScreen.SetupDialogue(message, OnClickTryAgain);
                GeneralData.UpdateHandler_SentError((int)HttpStatusCode.OK, string.Empty);
            }
            else
            {
                NetworkReachability reach = Application.internetReachability;
                if (reach == NetworkReachability.NotReachable)
                {
                    GeneralData.Instance.serverPanelLight.errorScreen.SetupDialogue("An error occured sending the data to our servers.  Please check your internet connection or WIFI is turned on and try again.", OnClickTryAgain);
                    // No coroutine clears delay here, so Update stays idle until OnClickTryAgain
                    // calls RetryData.
                    delay = true;
                }
                else 
                if (ServerDataSender.TotalRetryAttempts() > 10)
                {
                    GeneralData.Instance.serverPanelLight.errorScreen.SetupDialogue("An error occured sending the data to our servers.  Please check your internet connection and try again.", OnClickTryAgain);
                    delay = true;
                }
            }
        }
    }
    public void OnClickTryAgain(bool retry)
	{
        GeneralData.UpdateHandler_SentError((int)HttpStatusCode.OK, string.Empty);
        GeneralData.PassFail_SentError((int)HttpStatusCode.OK, string.Empty);
        RetryData();
    }
}
