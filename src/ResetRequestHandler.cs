/*
 * Asks the server whether this device must drop local content or log out, acknowledges the
 * instruction, carries it out and records what was done so confirmations can be queued later.
 * CheckForReset is a small state machine that moves at most one stage per call and must be called
 * repeatedly; Reset_CheckForReset rewinds it to SendRequest and sets checkingReset. The two
 * BestHTTP callbacks move it out of the waiting stages. resetDataFromServer holds the decoded
 * instruction that the perform and confirm methods read. performedReset holds flags for completed
 * actions until ResetRequest_SendAllConfirmations clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using RENSANOR;
using Newtonsoft.Json;

public class ResetRequestHandler : MonoBehaviour
{
    /// <summary>
    /// Set true by Reset_CheckForReset and false when CheckForReset reaches Finished.
    /// </summary>
    public static bool checkingReset { get; set; } // is this script checking if reset should occur
    public static bool needToDoAReset = false;

    /// <summary>
    /// Each value is its own bit so types combine; for example, Videos | Questions is 5.
    /// </summary>
    [Flags] public enum ResetTypes { None = 0, Videos = 1, Subtitles = 2, Questions = 4, Local_data = 8, Logout = 16 };

    #region Data from server

    private class Reset
    {
        /// <summary>
        /// Each int here and in Delete works as a flag: any nonzero value asks for the action and
        /// zero skips it.
        /// </summary>
        public int logout;
        public Delete delete = new Delete();
    }

    private class Delete
    {
        public int videos;
        public int subtitles;
        public int questions;
        public int local_data; 
    }

    // The class is a copy of the server data - so don't delete entries
    private class ResetDataRootObject
    {
        /// <summary>
        /// Passed back with every confirmation so the server can match it to this instruction.
        /// </summary>
        public string notification_id = string.Empty;
        public Reset reset = new Reset();
    }

    /// <summary>
    /// Replaced, not edited, on each successful decode and on 204, 401, 403 and 404 replies.
    /// ResetRequestPerformReset and the confirm methods read it.
    /// </summary>
    static private ResetDataRootObject resetDataFromServer = new ResetDataRootObject();
    
    /// <summary>
    /// Only its flags are used; each is set to 1 when an action runs and back to 0 when its
    /// confirmation is queued.
    /// </summary>
    static private ResetDataRootObject performedReset = new ResetDataRootObject();
    
    #endregion

    /// <summary>
    /// Sends nothing itself; the request goes out on the next CheckForReset call.
    /// </summary>
    public static void Reset_CheckForReset()
    {
        resetStage = ResetRequestHandler.Reset_Stages.SendRequest; // manual reset
        checkingReset = true; // tell ourselves to :-)
    }

    private enum Reset_Stages { SendRequest, WaitRequest, SendAck, WaitAck, Done, Reset, Finished };
    /// <summary>
    /// Starting at SendRequest means the first CheckForReset sends a request even without
    /// Reset_CheckForReset; Finished does not move on by itself.
    /// </summary>
    static private Reset_Stages resetStage = Reset_Stages.SendRequest;


    // This is basically a FSM
    public static void CheckForReset()
    {
        // A full cycle runs SendRequest, WaitRequest until the reply, SendAck, WaitAck until the
        // ack reply, Done, Reset, Finished. A failed send or a failed reply jumps to Done, so the
        // Reset stage runs in every cycle.
        switch(resetStage)
        {
            // ask the server if a reset is needed
            case Reset_Stages.SendRequest:
                if (RequestResetStates())
                {
                    resetStage = Reset_Stages.WaitRequest;
                }
                else
                {
                    resetStage = Reset_Stages.Done;
                }
                break;

            // Stays here until OnResetSettingsFinished changes the stage; this method has no
            // timeout.
            case Reset_Stages.WaitRequest:
                break;

            case Reset_Stages.SendAck:
                if (AckResetStates())
                {
                    resetStage = Reset_Stages.WaitAck;
                }
                else
                {
                    resetStage = Reset_Stages.Done;
                }
                break;

            case Reset_Stages.WaitAck:
                break;

            // From Done it takes three more calls before checkingReset turns false: to Reset, to
            // Finished, then the Finished branch.
            case Reset_Stages.Done:
                resetStage = Reset_Stages.Reset;
                break;

            case Reset_Stages.Reset:
                // Runs whether or not the acknowledgement succeeded, because
                // OnAckResetStates_Finished moves to Done in every case.
                ResetRequestPerformReset();
                resetStage = Reset_Stages.Finished;
                break;
            case Reset_Stages.Finished:
            default:
                checkingReset = false;
                break;
        }

    }


    #region Request Reset settings

    /// <summary>
    /// Ask the server if a reset is needed
    /// </summary>
    /// <returns>true if the request worked</returns>
    public static bool RequestResetStates()
    {
        // Returning false here sends nothing and makes CheckForReset go straight to Done.
        if (GeneralData.DontAccessInternet())
            return false;

        if (PingAPI.CannotReachE3Servers())
            return false;

        try
        {
            // The path is the settings URL, then the public id, then the device id, each after a
            // slash.
            Url Url = GeneralData.ResetSettingsURL + "/" + GeneralData.Public_id + "/" + GeneralData.UniqueID;

            // This check runs after the URL is built and before anything is sent.
            if (GeneralData.serverRegistrationData == null)
            {
                Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
                return false;
            }

            HTTPRequest request = new HTTPRequest(
                new Uri(Url),
                HTTPMethods.Get, // better to use post in case the URL gets deleted
                OnResetSettingsFinished);

            // Caching is off so each check gets a fresh answer from the server instead of a stored
            // copy.
            request.DisableCache = true;

            if (request != null)
            {
                // Send only starts the request; true means it went out, and the reply arrives
                // later in OnResetSettingsFinished.
                request.Send();
            }
        }
        catch (Exception e)
        {
            // Any exception here, such as a malformed address rejected by new Uri, returns false.
            Debug.LogError("Exception in RequestResetStates" + e.Message);
            return false;
        }
        return true;
    }

    public static bool ResetRequest_DecodePayload(string jsonString)
    {
        // Decodes into the shared resetDataFromServer.
        return ResetRequest_DecodePayload(ref resetDataFromServer, jsonString);
    }

    static bool ResetRequest_DecodePayload(ref ResetDataRootObject resetData, string jsonString)
    {
        try
        {
            // On success the target is replaced by a whole new object, so fields missing from the
            // JSON fall back to their defaults; an empty body or a JSON null gives all defaults.
            resetData= JsonConvert.DeserializeObject<ResetDataRootObject>(jsonString) ?? new ResetDataRootObject();
            return true;
        }
        catch (Exception e)
        {
            // The assignment never ran, so the target still holds its previous object.
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// When the server responds - parse the reset data it sent
    /// Then move on to performing the reset
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>

    private static void OnResetSettingsFinished(HTTPRequest request, HTTPResponse response)
    {
        // A decoded reset is acknowledged first; every other outcome leads to Done, so the reset
        // stage runs on whatever resetDataFromServer holds at that point.
        resetStage = Reset_Stages.Done; // defailt stage

        // Any request state other than Finished, such as an error, abort or timeout, goes to the
        // outer default.
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
            {

                switch(response.StatusCode)
                {
                    case 200:      // an update
                    case 304:      // a  content update
                           Debug.Log("OnResetSettingsFinished - reset data returned");
                        // Only a body that decodes leads to an acknowledgement; a bad body goes to
                        // Done with resetDataFromServer unchanged.
                        if (ResetRequest_DecodePayload(response.DataAsText) == true)
                        {

                            
                            resetStage = Reset_Stages.SendAck; // acknowledge, then do a reset
                        }
                        else
                        {
                            resetStage = Reset_Stages.Done; // failed - go to next state          
                        }
                        break;
                    case 204:
                        Debug.Log("OnResetSettingsFinished - all ok");
                        // 204 means nothing to do; resetting to defaults makes the Reset stage
                        // perform no action.
                        resetDataFromServer = new ResetDataRootObject() ; // all blanked out into default value
                        resetStage = Reset_Stages.Done; // done
                    break;
                    
                    case 401:                 // Unauthorised
                    case 403:                 // forbidden
                    case 404:                 // resource not available
                        // Clearing here as well means an instruction from an earlier reply is not
                        // run again.
                        resetDataFromServer = new ResetDataRootObject(); 
                        resetStage = Reset_Stages.Done; // done
                        Debug.LogError("Reset Query error " + response.StatusCode);
                        break;
                        
                    // Other codes leave resetDataFromServer as it was and keep the Done stage set
                    // at the top.
                    default:
                        GeneralData.ReportFail(request, response);
                        Debug.LogError("Reset Query error " + response.StatusCode);
                        break;
                }
            }
            break;
                default:
                    GeneralData.ReportFail(request, response);
                    // There was an error with the request.
                    // Most probably caused by a communication error.
                     resetStage = Reset_Stages.Done; // go to next state          
                     Debug.LogError("Reset error " + request.State);
                      break;
             } 
    }

    #endregion


    #region Ack results
    /// <summary>
    /// Acknowledge the reset request to the server
    /// </summary>
    /// <returns></returns>
    public static bool AckResetStates() 
    {
        // Returning false makes CheckForReset go to Done without sending any acknowledgement.
        if (GeneralData.DontAccessInternet())
            return false;

        if(PingAPI.CannotReachE3Servers())
            return false;
        
        try
        {
            Url Url = GeneralData.AckResetSettingsURL;
            
            // Invoke the class constructor
            HTTPRequest request = new HTTPRequest(new System.Uri(Url),  HTTPMethods.Post, OnAckResetStates_Finished);

            if (request != null)
            {
                // The form carries the public id and the device id; notification_id is not sent
                // here.
                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("device_uid", GeneralData.UniqueID);

                // True means sent; the answer arrives in OnAckResetStates_Finished.
                request.Send();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in SendVideoStats" + e.Message);
            return false;
        }
        return true;
    }

    static void OnAckResetStates_Finished(HTTPRequest request, HTTPResponse response)
    {
        // Success and failure both lead to Done; failures are only reported.
        resetStage = Reset_Stages.Done; // defailt stage

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                {
                    switch(response.StatusCode)
                    {
                        case 200:    // all ok
                            Debug.Log("OnAckResetStates_Finished - all ok");
                            break;
                        default:
                            GeneralData.ReportFail(request, response);
                            break;
                    }
                }

                break;
            default:
                GeneralData.ReportFail(request, response);
                break;
        }
    }

    /// <summary>
    /// Each confirm method queues one confirmation through ServerDataSender. It pairs a single
    /// ResetTypes value with the notification_id that resetDataFromServer holds when the method is
    /// called.
    /// </summary>
    public static void ResetRequest_ConfirmReset_Subtitles()
    {
        ServerDataSender.AddReset_Confirm(resetDataFromServer.notification_id, ResetTypes.Subtitles);
    }

    public static void ResetRequest_ConfirmReset_Video()
    {
        ServerDataSender.AddReset_Confirm(resetDataFromServer.notification_id, ResetTypes.Videos);
    }

    public static void ResetRequest_ConfirmReset_Questions()
    {
        ServerDataSender.AddReset_Confirm(resetDataFromServer.notification_id, ResetTypes.Questions);
    }

    public static void ResetRequest_ConfirmReset_LocalData()
    {
        ServerDataSender.AddReset_Confirm(resetDataFromServer.notification_id, ResetTypes.Local_data);
    }

    public static void ResetRequest_ConfirmReset_Logout()
    {
        ServerDataSender.AddReset_Confirm(resetDataFromServer.notification_id, ResetTypes.Logout);
    }

    /// <summary>
    /// Logout
    /// This one is slightly different - this is bigger issue than the others
    /// </summary>
    public static void ResetRequest_Check_Logout()
    {
        // Logout is skipped while a sign-in is in progress, but player prefs are still saved and
        // the logout is still recorded as performed.
        if (resetDataFromServer.reset.logout != 0)
        {
            if (GeneralData.justSigningIn == false)
            {
                GeneralData.LoggedIn = false;
                Debug.LogWarning("Reset force logout");
            }
            GeneralData.WriteAndSavePlayerPrefs("ResetRequestHandler ResetRequest_Check_Logout");
            performedReset.reset.logout = 1;
        }
    }

    public static void ResetRequestPerformReset()
    {
        // Logout comes first, then videos, subtitles, questions and local data, each only when its
        // flag is nonzero. resetDataFromServer is not cleared afterwards, so a second call repeats
        // the same actions.
        ResetRequest_Check_Logout();

        if(resetDataFromServer.reset.delete.videos != 0)
        {
            TopicVideoManagerMP4.Instance.DeleteLocal_VideoFiles();
            // The performed flag is set only after the delete call returns.
            performedReset.reset.delete.videos = 1;
            Debug.LogWarning("Performing delete videos");
        }

        if (resetDataFromServer.reset.delete.subtitles != 0)
        {
            TopicVideoManagerMP4.Instance.DeleteLocal_Subtitles();
            performedReset.reset.delete.subtitles = 1;
            Debug.LogWarning("Performing delete subtitles");
        }

        if (resetDataFromServer.reset.delete.questions != 0)
        {

            GameDataJSON_Data.DeleteLocalQuestions();
            performedReset.reset.delete.questions = 1;
            Debug.LogWarning("Performing delete questions");
        }

        if (resetDataFromServer.reset.delete.local_data != 0)
        {
            GeneralData.Delete_SavePersistentGameData();
            performedReset.reset.delete.local_data = 1;
            Debug.LogWarning("Performing delete local data");
        }
    }

    public static void ResetRequest_SendAllConfirmations()
    {
        // Each flag is cleared before its confirmation is queued, so every performed action is
        // confirmed once. One confirmation is queued per type, in the order logout, videos,
        // subtitles, questions, local data.
        if(performedReset.reset.logout !=0)
        {
            performedReset.reset.logout = 0;
            ResetRequest_ConfirmReset_Logout();
        }

        if (performedReset.reset.delete.videos != 0)
        {
            performedReset.reset.delete.videos = 0;
            ResetRequest_ConfirmReset_Video();
        }

        if (performedReset.reset.delete.subtitles != 0)
        {
            performedReset.reset.delete.subtitles = 0;
            ResetRequest_ConfirmReset_Subtitles();
        }

        if (performedReset.reset.delete.questions != 0)
        {
            performedReset.reset.delete.questions = 0;
            ResetRequest_ConfirmReset_Questions();
        }

        if (performedReset.reset.delete.local_data != 0)
        {
            performedReset.reset.delete.local_data = 0;
            ResetRequest_ConfirmReset_LocalData();
        }
    }

    #endregion

    /// <summary>
    /// Turn the enums from the flags into a string
    /// </summary>
    public static string ResetRequest_ResetTypesToString(ResetTypes resetTypes)
    {
        // Names are appended as videos, subtitles, questions, logout, local_data, each quoted and
        // followed by a comma. Example: Videos | Logout (17) builds "videos","logout", before the
        // trailing comma is dropped; None gives an empty string.
        string s = string.Empty;

        if ((resetTypes & ResetTypes.Videos) == ResetTypes.Videos)
            s += "\"videos\",";

        if ((resetTypes & ResetTypes.Subtitles) == ResetTypes.Subtitles)
            s += "\"subtitles\",";

        if ((resetTypes & ResetTypes.Questions) == ResetTypes.Questions)
            s += "\"questions\",";

        if ((resetTypes & ResetTypes.Logout) == ResetTypes.Logout)
            s += "\"logout\",";

        if ((resetTypes & ResetTypes.Local_data) == ResetTypes.Local_data)
            s += "\"local_data\",";

        // The check keeps Remove from being called with -1, which would throw.
        if (s != string.Empty)
            s = s.Remove(s.Length-1);  // delete the last char

        return s;
    }


    /// <summary>
    /// We've got a new set of values from the server to set the new values according to the state machine
    /// </summary>
    /// <param name="resetTypes"></param>
    /// <param name="jsonPayload"></param>
    /// <returns></returns>
    static bool ResetRequest_UpdateStructureFromPayload(ref ResetDataRootObject resetData, ResetTypes resetTypes, string jsonPayload)
    {
        // Decoding into a fresh object leaves resetData untouched if parsing fails. Fields missing
        // from the payload decode as 0, so a selected type missing from it is cleared.
        ResetDataRootObject tempStructure = new ResetDataRootObject();
        if(ResetRequest_DecodePayload(ref tempStructure, jsonPayload) == false)
            return false;
        
        // Only selected types are copied, and notification_id is never copied. Example: Subtitles
        // | Logout with every flag 1 in the payload sets only subtitles and logout to 1 and leaves
        // the other three as they were.
        if ((resetTypes & ResetTypes.Videos) == ResetTypes.Videos)
            resetData.reset.delete.videos = tempStructure.reset.delete.videos;

        if ((resetTypes & ResetTypes.Subtitles) == ResetTypes.Subtitles)
            resetData.reset.delete.subtitles = tempStructure.reset.delete.subtitles;

        if ((resetTypes & ResetTypes.Questions) == ResetTypes.Questions)
            resetData.reset.delete.questions = tempStructure.reset.delete.questions;

        if ((resetTypes & ResetTypes.Logout) == ResetTypes.Logout)
            resetData.reset.logout = tempStructure.reset.logout;

        if ((resetTypes & ResetTypes.Local_data) == ResetTypes.Local_data)
            resetData.reset.delete.local_data = tempStructure.reset.delete.local_data;

        return true;
    }
    
    public static bool ResetRequest_UpdateStructureFromPayload(ResetTypes resetTypes, string jsonPayload)
    {
        // Applies the merge to the shared resetDataFromServer.
        return ResetRequest_UpdateStructureFromPayload(ref resetDataFromServer, resetTypes, jsonPayload);
    }

}
