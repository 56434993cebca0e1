/*
 * Keeps a static queue of outgoing items, each a DataListObject subclass, and uploads them to the
 * game's server one at a time through BestHTTP. The Add methods build items and put them in
 * dataSendQueue, and some of them keep only one item of a kind. SendData is called again and
 * again; it picks a Send_ method by the exact type of the head item, and that method builds a
 * request through CreateHTTPRequest with the item as its Tag. Every reply comes back to
 * OnDataSent, which removes the item and passes the reply to the reset, game-complete,
 * leaderboard, tags or progress handlers, or hands a failure to HandleFailedSend for reordering
 * and a timed retry. The static flags sendingData and nextSend keep SendData to one request in
 * flight and space out its attempts, and Save and Load carry the queue across sessions in player
 * prefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RENSANOR;
using BestHTTP;
using Newtonsoft.Json;

/// <summary>
/// The queue, flags and error state are static and shared by every instance; only SendData,
/// Send_StatsData, Send_MinigameInfo and MoveNotSameAsTopItemToTop need an instance to be called.
/// </summary>
public class ServerDataSender : MonoBehaviour
{
    /// <summary>
    /// Holds a stats JSON string that Send_MinigameInfo posts unchanged as the minigame_stats
    /// field.
    /// </summary>
    [Serializable]
    public class MinigameStatsInfo : DataListObject {
        public string statsJSON;
        public MinigameStatsInfo()
        {
        }
    }

    /// <summary>
    /// Push registration details queued by AddOneSignalInfo. A 406 reply removes this item without
    /// a retry.
    /// </summary>
    [Serializable]
    public class OneSignalInfo : DataListObject
    {
        public string userID;
        public string pushToken;
        public OneSignalInfo()
        {
        }
    }

    /// <summary>
    /// Holds only the sprite name. AddAvatarData replaces any queued item whose name differs, so at
    /// most one of these is queued through that method.
    /// </summary>
    [Serializable]
    public class SendAvatarInfo : DataListObject
    {
        public string AvatarSprite_global_name;
        public SendAvatarInfo()
        {
        }
    }


    /// <summary>
    /// The sender reads no data from this item; its type alone selects Send_ResetQuery, which
    /// builds the GET path from the player ids at send time.
    /// </summary>
    [Serializable]
    public class SendResetQuery : DataListObject
    {
        public int dummy;
        public SendResetQuery()
        {

        }
    }

    /// <summary>
    /// Queued by AddReset_Confirm. Send_ResetConfirmation turns resetTypes into list text and sends
    /// it with notification_id.
    /// </summary>
    [Serializable]
    public class SendResetConfirmation : DataListObject
    {
        public string notification_id;
        public ResetRequestHandler.ResetTypes resetTypes;
        public SendResetConfirmation()
        {

        }
    }

    /// <summary>
    /// progressJSON is a snapshot taken by AddPlayerSession when the item is queued, and timeAdded
    /// records when that happened.
    /// </summary>
    [Serializable]
    public class PlayerSession : DataListObject
    {
        public string progressJSON;
        public System.DateTime timeAdded;
        public PlayerSession()
        {

        }

    }


    /// <summary>
    /// Send_Timezone reads no field of this item; it works out the offset itself when the request
    /// is built.
    /// </summary>
    [Serializable]
	public class SendTimeZoneData : DataListObject
    {
        public int dummyTimezoneData;
        public SendTimeZoneData()
        {

        }

    }


	/// <summary>
	/// Carries no data; its type selects a GET whose reply goes to HandleGameCompleteQuery.
	/// </summary>
	[Serializable]
	public class SendQueryGameComplete : DataListObject
	{
		public int dummy;
		public SendQueryGameComplete()
		{

		}
	}


    /// <summary>
    /// One answered question. AddStatsData fills it, and Send_StatsData turns its fields into form
    /// fields as text.
    /// </summary>
    [Serializable]
    public class SendStatsData : DataListObject
    {
        public string nudges_guid;
        public UInt32 course_element_id;
        public int question_round;
        public int question_sequence;
        public DateTime device_question_reported_time;
        public int correct_answer_position;
        public int chosen_answer_position;
        public int points;
        public int answer_time_millisecs;
        public int result;
        public int app_duration;
        public int app_duration_focused;
        public string answer_index_string;
    }


    /// <summary>
    /// ID is set to Public_id when queued, but Send_StudentTagsQuery builds its path from
    /// GeneralData.Public_id at send time.
    /// </summary>
    [Serializable]
    public class SendStudentTagsQuery : DataListObject
    {
        public string ID;
        public SendStudentTagsQuery()
        {

        }
    }

    /// <summary>
    /// ReportFail fills this with the state and a translated message for the latest failure. The
    /// defaults of Finished, 200 and empty text stay until a failure overwrites them.
    /// </summary>
    public class ErrorState
    {
        public HTTPRequestStates currentState = HTTPRequestStates.Finished;
        public HTTPRequestStates lastErrorState = HTTPRequestStates.Finished;
        public int lastErrorResponse = 200;

        public string lastErrorMessage = string.Empty;
    }



    /// <summary>
    /// Receives the course mnemonic that was sent and the public id read from the login reply.
    /// </summary>
    public delegate void SilentLoginCallback(string mnemonic, string publicID);

    /// <summary>
    /// SendData has no type branch for this item. Add_SilentLoginRequest sets sendFunction, so
    /// SendData reaches Send_SilentLoginRequest through that delegate.
    /// </summary>
    [Serializable]
    public class SendSilentLoginRequest : DataListObject
    {
        public string mnemonic;
        public string email;
        public string pin;

        public SilentLoginCallback resultCallback;
        public SendSilentLoginRequest()
        {
        }
    }

    /// <summary>
    /// caller receives the raw reply through HandleGetHubProgress in every request state, before
    /// the item is removed or retried.
    /// </summary>
    [Serializable]
    public class SendGetHubProgress : DataListObject
    {
        public string ID;
        public HUB_Feedback.Feedback caller;
        public SendGetHubProgress()
        {
        }
    }


    /// <summary>
    /// A topic score. topicID 0 selects the overall high score endpoint in Send_LeaderboardData,
    /// and extraJSONData is sent only for topics.
    /// </summary>
    [Serializable]
    public class SendLeaderboardData : DataListObject
    {
        public UInt32 topicID;
        public int    score;
        public int uTime;
        public bool passed;
        public bool ninja;
        public int numStars;

        public string extraJSONData;
        public SendLeaderboardData() { }
    }

    /// <summary>
    /// Overall totals. Add_PassFailResult keeps only the newest one in the queue.
    /// </summary>
    [Serializable]
    public class SendPassFailResult : DataListObject
    {
        public int score;
        public int app_duration;
        public int app_duration_focused;
        public bool passed;
        public bool ninja;
        public SendPassFailResult() { }
    }

    /// <summary>
    /// Built by AddNudgeSession, which puts it at the front of the queue.
    /// </summary>
    [Serializable]
    public class SendNudgeSession : DataListObject
    {
        public bool      notify;
        public int      daysToNext;
        public DateTime dateOfNext;
        public string progressJSON;
        public SendNudgeSession() { }
    }


    /// <summary>
    /// Player prefs key under which Save, Load and Delete_Save store the queue.
    /// </summary>
    private const string storedDataName = "SendDataQ";
	/// <summary>
	/// Stays null until ClearAllErrors creates it.
	/// </summary>
	private static ErrorState errorState;

    /// <summary>
    /// Only index 0 is ever tried by SendData. AddNudgeSession inserts at the front, the other Add
    /// methods append, HandleFailedSend moves failures to the back, and MoveNotSameAsTopItemToTop
    /// can bring another type forward.
    /// </summary>
    private static List<DataListObject> dataSendQueue = new List<DataListObject>();
    /// <summary>
    /// Set true by SendData once a request has started, and cleared at the end of OnDataSent. While
    /// it is true SendData starts nothing.
    /// </summary>
    private static bool sendingData = false;
    /// <summary>
    /// A time on the realtimeSinceStartup clock; SendData does nothing before it. Zero lets the
    /// next call go at once.
    /// </summary>
    private static float nextSend = 0.0f;

	/// <summary>
	/// Read-only view of sendingData for other code.
	/// </summary>
	public static bool isSendingData { get { return sendingData; } }


	// ================================================================================================================

	private bool Send_StatsData(SendStatsData item)
	{
		// This sender has no try block, unlike the static senders, so an exception while building
		// the request reaches the caller of SendData.
		var request = CreateHTTPRequest(new Uri(GeneralData.StatsURL), HTTPMethods.Post, item);
		if (request != null)
		{
            // public_id is added only once GeneralData.Public_id has been set.
            if(GeneralData.Public_id != null)
                request.AddField("public_id", GeneralData.Public_id);

		    request.AddField("course_element_id", item.course_element_id.ToString());
		    request.AddField("question_round", item.question_round.ToString());
		    request.AddField("question_sequence", item.question_sequence.ToString());
		    // DateTime.ToString uses the device's current culture format, so the time text can
		    // differ between devices.
		    request.AddField("device_question_reported_time", item.device_question_reported_time.ToString());
		    request.AddField("correct_answer_position", item.correct_answer_position.ToString());
		    request.AddField("chosen_answer_position", item.chosen_answer_position.ToString());
		    request.AddField("points", item.points.ToString());
		    request.AddField("answer_time_millisecs", item.answer_time_millisecs.ToString());
		    request.AddField("result", item.result.ToString());
		    request.AddField("app_duration", item.app_duration.ToString());
            // The app version and device uid go with every answer, read when the request is built.
            request.AddField("app_version", Application.version);
            request.AddField("uid", GeneralData.UniqueID);
            // questions_version is read from the loaded question data at send time, not at queue
            // time.
            request.AddField("questions_version", GameDataJSON_Data.data.version.ToString());

            if (item.answer_index_string != null)
            		request.AddField("answer_index", item.answer_index_string);

		    // Send returns the request once it is queued with BestHTTP; true here leads SendData
		    // to set sendingData.
		    if (request.Send() != null)
		        return true;
	    }	    
	    return false;
    }

    // ====================================================================================

    public static void OnDataSent(HTTPRequest request, HTTPResponse response)
	{
        // BestHTTP calls this once per request built by CreateHTTPRequest, with the queued item as
        // Tag. It decides whether the item leaves the queue or stays for a retry, and it always
        // clears sendingData at the end.
        if(request != null)
        { 
            // Recovers the queued item from the request so that the reply can be matched to it.
            DataListObject item = request.Tag as DataListObject;
            var type = item.GetType();
        
            // Progress replies go to the caller first, on every state including failures; the item
            // still passes through the switch below for removal or retry.
            if (type.Equals(typeof(SendGetHubProgress)))
            {
                HandleGetHubProgress(item as SendGetHubProgress, request);
            }
        }

      
		// Runs whether or not request was null, so the null check above only guards the progress
		// hand-off; request.State is read here either way.
		switch (request.State)
		{
			// Finished means an HTTP response arrived; its status code still decides between
			// success and failure below.
			case HTTPRequestStates.Finished:
                // The same Tag object is used for the removal calls in this branch.
                DataListObject task = request.Tag as DataListObject;
                // An item with its own callback is removed after the callback regardless of status
                // code, so such items are never retried by this class.
                if (task.onDataSentCallback != null)
                {
                    task.onDataSentCallback(request, response);
                    dataSendQueue.Remove(task);
                }
                else if (GeneralData.IsStatusAnError(response.StatusCode))
                {
                    // GeneralData.ReportFail runs first; HandleFailedSend then moves the item and
                    // sets the retry time.
                    GeneralData.ReportFail(request, response);
                    HandleFailedSend(request.Tag as DataListObject, response.StatusCode);
                }
                else if (request.Tag == null)
                {
                    Debug.LogError("OnDataSent request TAG is NULL - ITEM WONT BE REMOVED - THIS IS A SERIOUS ISSUE!");
                    // Without a tag the finished item cannot be found, so the head of the queue is
                    // dropped on the assumption that it was the item in flight.
                    dataSendQueue.Remove(dataSendQueue[0]);
                }
                else
                {
                    // Removal comes before the reply handling below, so an exception in a handler
                    // cannot leave a delivered item queued for a resend.
                    dataSendQueue.Remove(task);

                    // Only these four types need anything done with a successful reply; any other
                    // delivered item is simply gone from the queue.
                    Type type = task.GetType();
                    if (type.Equals(typeof(SendResetQuery)))
                    {
                        // The body may order a reset, and HandleResetResponse decides that from
                        // the status and the text.
                        HandleResetResponse(response.StatusCode, response.DataAsText);
                    }
                    else if (type.Equals(typeof(SendQueryGameComplete)))
                    {
                        HandleGameCompleteQuery(response.StatusCode, response.DataAsText);
                    }
                    else if (type.Equals(typeof(SendLeaderboardData)))
                    {
                        // Tag is cast again to reach the leaderboard fields.
                        SendLeaderboardData item = request.Tag as SendLeaderboardData;
                        GeneralData.ScoreEntry entry = new GeneralData.ScoreEntry();
                        // The leaderboard reload uses the topic id from the stored extra JSON, not
                        // item.topicID.
                        JsonUtility.FromJsonOverwrite(item.extraJSONData, entry);
                        // Requests a fresh leaderboard for the topic just submitted.
                        Leaderboards.GetLeaderboardFromServer(entry.topicID, 1);
                    }
                    else if (type.Equals(typeof(SendStudentTagsQuery)))
                    {
                        try
                        {
                            // A malformed tags reply is logged and leaves the previous StudentTags
                            // data in place; the item is already removed so it is not re-queried.
                            StudentTags.data = JsonConvert.DeserializeObject<StudentTagsData>(response.DataAsText);
                        }
                        catch (Exception exception)
                        {
                           Debug.LogException(exception);
                        }
                    }
                } 
                break;

			// Timeouts, aborts and errors all land here. When no response exists the status is
			// passed as 0, which gives the short two-frame retry in HandleFailedSend.
			default:
				GeneralData.ReportFail(request, response);
				if (response != null)
					HandleFailedSend(request.Tag as DataListObject, response.StatusCode);
				else
					HandleFailedSend(request.Tag as DataListObject, 0);
				break;
		}

		// Cleared last so SendData cannot start a second request while this reply is still being
		// handled; only one item is ever in flight.
		sendingData = false;
    }

    // ==================================================================================================

    private static void HandleResetResponse(int StatusCode, string responseText)
    {
		// Only the status codes listed act on reset state; any other code is logged and changes
		// nothing.
		switch (StatusCode)
		{
			case 200:
			case 304:
			    // Both 200 and 304 carry a payload that may order a reset; a payload that does not
			    // decode leaves needToDoAReset unchanged.
			    if (ResetRequestHandler.ResetRequest_DecodePayload(responseText))
			    {
			        ResetRequestHandler.needToDoAReset = true;
			        ResetRequestHandler.ResetRequest_Check_Logout();
			    }
			    else
			    {
			    }
				break;

			// 204 means no reset is pending, so any earlier flag is cleared.
			case 204:
				ResetRequestHandler.needToDoAReset = false;
			    break;
			default:
			    // The reset flag is left as it was for unexpected codes.
			    Debug.LogError("HandleResetResponse recieved a " + StatusCode);
				break;
		}
    }

    private static void HandleGameCompleteQuery(int StatusCode, string responseText)
    {
        // For 200 and 304 the body goes to GeneralData.PassFail_DecodeQueryPayload, and its result
        // is not used here; other codes are only logged.
        switch (StatusCode)
        {
            case 200:
            case 304:
                if(GeneralData.PassFail_DecodeQueryPayload(responseText))
                {
                }
                break;
            default:
                Debug.LogError("HandleResetResponse recieveid a " + StatusCode);
                break;
        }
    }

    private static void HandleGetHubProgress(SendGetHubProgress item, HTTPRequest request)
    {
        // The caller may have been destroyed or never set; the reply is then simply dropped.
        if (item == null || item.caller == null) return;

        // request.Response is the same response that OnDataSent received, so the caller sees every
        // state, including null on timeouts.
        item.caller.OnGetProgressFinished(request, request.Response);
    }

    /// <summary>
    /// Posts the whole stats object as JsonUtility JSON in the video_stats field, with the public
    /// id beside it.
    /// </summary>
    public static bool Send_VideoStats(videoclipPanelStats stats)
    {
        try
        {
            Url uri = GeneralData.VideoViewingStatsURL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, stats);
            if (request != null)
            {
                // JsonUtility writes only the fields Unity can serialise on the stats object.
                string json = JsonUtility.ToJson(stats);

                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("video_stats", json);

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_VideoStats" + e.Message);
        }

        return false;
    }






    /// <summary>
    /// Posts the device's UTC offset with the public id; the queued item only serves as the Tag.
    /// </summary>
    public static bool Send_Timezone(SendTimeZoneData item)
        {
        try
        {
            // UtcNow minus Now gives minutes to add to local time to get UTC, so a zone ahead of
            // UTC is negative; e.g. UTC+2 sends -120. It is taken when sent, not when queued.
            float timezoneOffsetInMinutes = (float)(DateTime.UtcNow - DateTime.Now).TotalMinutes;

            Url uri = GeneralData.TimezoneURL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            if (request != null)
            {
                request.AddField("public_id", GeneralData.Public_id);
                // The float is written in the device's current culture format.
                request.AddField("timezoneoffset_minutes", timezoneOffsetInMinutes.ToString());

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_Timezone" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Posts the queued sprite name under avatar_name with the public id.
    /// </summary>
    public static bool Send_AvatarInfo(SendAvatarInfo item)
    {
        try
        {
            Url uri = GeneralData.AvatarURL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            if (request != null)
            {
                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("avatar_name", item.AvatarSprite_global_name);

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_Timezone" + e.Message);
        }

        return false;
    }


    // ==================================================================================
    public static HTTPRequest CreateHTTPRequest(Uri uri, HTTPMethods methodType, object item)
    {
        // Every request built here reports back to OnDataSent with the queued item as Tag; that is
        // how the item is found again for removal or retry.
        var request = new HTTPRequest(uri, methodType, OnDataSent);
        if (request != null)
        {
            request.Tag = item;
            // 20 seconds each for connecting and for the whole request, after which BestHTTP ends
            // it with a timeout state that HandleFailedSend treats as a retry.
            request.ConnectTimeout = TimeSpan.FromSeconds(20);
            request.Timeout = TimeSpan.FromSeconds(20);
        }
        return request;
    }
    
	public static bool Send_ResetQuery(SendResetQuery item)
	{
		try
		{
		  	// The GET path is ResetSettingsURL, then the public id, then the device uid, separated
		  	// by slashes; no body fields are added.
		  	Url uri = GeneralData.ResetSettingsURL + "/" + GeneralData.Public_id + "/" + GeneralData.UniqueID;
			var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Get, item);
			if (request != null)
			{		   
			    // The reply is handled by HandleResetResponse from OnDataSent once it finishes.
			    if (request.Send() != null)
			        return true;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in Send_ResetQuery" + e.Message);
		}

		return false;
	}

	/// <summary>
	/// Posts the totals stored in the item, so the values are those captured by Add_PassFailResult.
	/// </summary>
	public static bool Send_PassFailResult(SendPassFailResult item)
	{
		try
		{
			Url uri = GeneralData.PassFail_URL;
			var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
			if (request != null)
			{
				request.AddField("public_id", GeneralData.Public_id);	
				request.AddField("score", item.score.ToString());
				request.AddField("app_duration", item.app_duration.ToString());
                // bool.ToString gives "True" or "False", so the fields carry those words.
                request.AddField("passed", item.passed.ToString());
                request.AddField("ninja", item.ninja.ToString());

                if (request.Send() != null)
					return true;
	    	}
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in Send_PassFailResult" + e.Message);
		}

		return false;
	}

    /// <summary>
    /// Builds a nudge session from the given schedule and progress snapshot.
    /// </summary>
    public static void AddNudgeSession(int daysToNext, DateTime nextDate,string progressJSON)
    {
        SendNudgeSession item = new SendNudgeSession();
        // A zero day count means no next nudge, so notify is false.
        item.notify = (daysToNext != 0);
        // A negative count still gives notify true, because only zero turns it off.
        item.daysToNext = daysToNext; 
        item.dateOfNext = nextDate;
        item.progressJSON = progressJSON;
        // Inserted at the front and nextSend cleared so the nudge session goes out on the next
        // SendData call, ahead of everything already queued.
        dataSendQueue.Insert(0,item);
        nextSend = 0.0f;
    }

    public static bool Send_NudgeSession(SendNudgeSession item)
    {
        try
        {
            // The public id appears both in the path and as a body field.
            Url uri = GeneralData.NudgeSession_URL + "/" + GeneralData.Public_id;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            if (request != null)
            {
                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("notify", item.notify.ToString());
                request.AddField("days_until_next_nudge", item.daysToNext.ToString());
                // Date text follows DateTime.ToString in the current culture.
                request.AddField("date_of_next_nudge", item.dateOfNext.ToString());
                request.AddField("session", item.progressJSON);

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_ResetQuery" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Fetches progress for item.ID, which may be a different student from the signed-in player;
    /// the reply reaches the caller through HandleGetHubProgress.
    /// </summary>
    public static bool Send_GetProgressData(SendGetHubProgress item)
    {
        try
        {
            Url uri = GeneralData.StudentProgress_URL + "/"+ item.ID;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Get, item);
            if (request != null)
            {
                // Progress must come fresh from the server; a cached reply would show old results.
                request.DisableCache = true;

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_ProgressData" + e.Message);
        }

        return false;
    }

    public static bool Send_LeaderboardData(SendLeaderboardData item)
    {
        try
        {
            // Topic id 0 stands for the overall high score and goes to a different endpoint
            // without topic fields.
            string uri = (item.topicID == 0) ? GeneralData.HighScore_URL : GeneralData.TopicScore_URL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Put, item);
            if (request != null)
            {
                request.SetHeader("Content-Type", "application/json; charset=UTF-8");
                request.AddField("public_id", GeneralData.Public_id);
                // Topic fields are sent only when topicID is not 0, matching the endpoint chosen
                // above.
                if (item.topicID != 0)
                    request.AddField("topic_id", item.topicID.ToString());
                request.AddField("score", item.score.ToString());
                // uTime holds milliseconds, set by Add_Leaderboard as seconds times 1000.
                request.AddField("app_duration", item.uTime.ToString());
                request.AddField("passed", item.passed.ToString());
                request.AddField("ninja", item.ninja.ToString());
                // The star count is the one captured when the entry was queued.
                request.AddField("star_count", item.numStars.ToString());
                if (item.topicID != 0)
                    request.AddField("topic_stats",item.extraJSONData );

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_ResetQuery" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// GET on PassFail_URL plus the public id, the same base URL that Send_PassFailResult posts to;
    /// the reply goes to HandleGameCompleteQuery.
    /// </summary>
    public static bool Send_GameCompleteQuery(SendQueryGameComplete item)
	{
		try
		{
		  	Url uri = GeneralData.PassFail_URL + "/" + GeneralData.Public_id;
			var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Get, item);
			if (request != null)
			{
				// The cache is turned off so that the game-complete state is read fresh.
				request.DisableCache = true;

				if (request.Send() != null)
			        return true;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in Send_ResetQuery" + e.Message);
		}

		return false;
	}


    /// <summary>
    /// PUT to the same path that Send_ResetQuery reads, carrying the notification id and the
    /// confirmed reset types.
    /// </summary>
    public static bool Send_ResetConfirmation(SendResetConfirmation item)
    {
        try
        {
            Url uri = GeneralData.ResetSettingsURL + "/" + GeneralData.Public_id + "/" + GeneralData.UniqueID;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Put, item);
            if (request != null)
            {
               // Converts the ResetTypes value to the list text placed inside the confirm array.
               string data = ResetRequestHandler.ResetRequest_ResetTypesToString(item.resetTypes);
               // Builds {"confirm":[ ... ]} around whatever list text
               // ResetRequest_ResetTypesToString returns; the server receives it as the "data"
               // field.
               string postdata = "{ \"confirm\":[ " + data + " ] } ";

               request.AddField("notification_id", item.notification_id);
               request.AddField("data", postdata);
               // The full confirmation body is logged before sending.
               Debug.Log("Send_ResetConfirmation :"+ postdata);
               if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_ResetQuery" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// PUT the session snapshot to PlayerSessionURL plus the public id; the server gets the text
    /// captured when the item was queued.
    /// </summary>
    public static bool Send_PlayerSessionData(PlayerSession item)
    {
        try
        {
            Url uri = GeneralData.PlayerSessionURL + "/" + GeneralData.Public_id;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Put, item);
            if (request != null)
            {
                request.AddField("session", item.progressJSON);

                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_PlayerSessionData" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// GET for the student's tags. A successful body replaces StudentTags.data in OnDataSent, and a
    /// 404 drops the item in HandleFailedSend.
    /// </summary>
    public static bool Send_StudentTagsQuery(SendStudentTagsQuery item)
    {
        try
        {
            Url uri = GeneralData.StudentTags_URL + "/" + GeneralData.Public_id;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Get, item);
            if (request != null)
            {
                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_StudentTagsQuery" + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Posts the push user id and token captured when the item was queued.
    /// </summary>
    public static bool Send_OneSignalInfo(OneSignalInfo item)
    {
        try
        {
            Url uri = GeneralData.OneSignalURL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            if (request != null)
            {
                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("onesignal_user_id", item.userID);
                request.AddField("onesignal_push_token", item.pushToken);
                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_OneSignalInfo" + e.Message);
        }

        return false;
    }
    /// <summary>
    /// Called repeatedly; sends at most the head of the queue and returns true only when a request
    /// was started. The head stays queued until OnDataSent decides its fate.
    /// </summary>
    public bool SendData()
	{
		// An empty queue needs no backoff; false just means nothing was started.
		if (dataSendQueue.Count <= 0)
			return false;

		// nextSend is the backoff set by a failed start or failed reply; realtimeSinceStartup
		// keeps counting while the game is paused.
		if (Time.realtimeSinceStartup < nextSend)
			return false;
      
		// While a request is in flight nothing else starts, and the head waits for OnDataSent.
		if (sendingData == true)
			return false;   

		// The connection checks return without setting nextSend, so the next call tests them again
		// straight away.
		if (GeneralData.DontAccessInternet() == true) 
			return false;
		
        if (GeneralData.CannotAccessInternet() == true)
            return false;

        if (PingAPI.CannotReachE3Servers() == true)
            return false;


        // Exact type matches are used, so a subclass of a listed type falls through to its
        // sendFunction.
        var item = dataSendQueue[0];
		// GetType gives the runtime type, which the chain below compares exactly.
		var type = item.GetType();

        // When a sender returns false, because its request could not be built or started or it
        // threw and logged, control drops out of the chain with the item still at the head.
        if (type.Equals(typeof(SendStatsData)))
		{
			if (Send_StatsData(item as SendStatsData) == true)
			{
				Debug.Log("Sent SendStatsData");
				// sendingData is set only after a request has really started.
				sendingData = true;
				return true;
			}
		}
		else if (type.Equals(typeof(videoclipPanelStats)))
		{
			if (Send_VideoStats(item as videoclipPanelStats) == true)
			{
				 Debug.Log("Sent videoclipPanelStats");
				 sendingData = true;
				 return true;
			}
		}
		else if (type.Equals(typeof(SendTimeZoneData)))
		{
			if (Send_Timezone(item as SendTimeZoneData) == true)
			{
				Debug.Log("Sent SendTimeZoneData");
				sendingData = true;
				return true;
			}
		}
        else if (type.Equals(typeof(PlayerSession)))
        {
            if (Send_PlayerSessionData(item as PlayerSession) == true)
            {
                Debug.Log("Sent PlayerSession");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(OneSignalInfo)))
        {
            if (Send_OneSignalInfo(item as OneSignalInfo) == true)
            {
                Debug.Log("Sent OneSignalInfo");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(MinigameStatsInfo)))
        {
            if (Send_MinigameInfo(item as MinigameStatsInfo) == true)
            {
                Debug.Log("Sent MinigameStatsInfo");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendAvatarInfo)))
        {
            if (Send_AvatarInfo(item as SendAvatarInfo) == true)
            {
                Debug.Log("Sent SendAvatarInfo");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendResetQuery)))
		{
			if (Send_ResetQuery(item as SendResetQuery) == true)
			{
				Debug.Log("Sent SendResetQuery");
				sendingData = true;
				return true;
			}
		}
        else if (type.Equals(typeof(SendResetConfirmation)))
        {
            if (Send_ResetConfirmation(item as SendResetConfirmation) == true)
            {
                Debug.Log("Sent SendResetConfirmation");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendQueryGameComplete)))
		{
			if (Send_GameCompleteQuery(item as SendQueryGameComplete) == true)
			{
				Debug.Log("Sent SendQueryGameComplete");
				sendingData = true;
				return true;
			}
		}
        else if (type.Equals(typeof(SendLeaderboardData)))
        {
            if (Send_LeaderboardData(item as SendLeaderboardData) == true)
            {
                Debug.Log("Sent SendLeaderboardData");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendPassFailResult)))
        {
            if (Send_PassFailResult(item as SendPassFailResult) == true)
            {
                Debug.Log("Sent SendPassFailResult");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendNudgeSession)))
        {
            if (Send_NudgeSession(item as SendNudgeSession) == true)
            {
                Debug.Log("Sent SendNudgeSession");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendGetHubProgress)))
        {
            if (Send_GetProgressData(item as SendGetHubProgress) == true)
            {
                Debug.Log("Sent SendGetHubProgress");
                sendingData = true;
                return true;
            }
        }
        else if (type.Equals(typeof(SendStudentTagsQuery)))
        {
            if (Send_StudentTagsQuery(item as SendStudentTagsQuery) == true)
            {
                Debug.Log("Sent SendStudentTagsQuery");
                sendingData = true;
                return true;
            }
        }
        else if(item.sendFunction != null)
        {
            // Types with no branch above go through their own sendFunction, as the silent login
            // does; without one nothing is sent for that head.
            if(item.sendFunction(item)==true)
            {
                sendingData = true;
                return true;
            }
        }
        // The head could not be started, so another type is brought forward so one failing kind
        // does not block the rest; the next try waits 0.2 seconds.
        if (dataSendQueue.Count > 1)
            MoveNotSameAsTopItemToTop();
        
		// A short pause before the next try, which may now have a different item at the head.
		nextSend = Time.realtimeSinceStartup + 0.2f;

		return false;
    }

    // ================================================================
    private void MoveNotSameAsTopItemToTop()
    {
        // Brings forward the first item after the head whose exact type differs, and the old head
        // moves to index 1. For example, [A1, A2, B1, A3] becomes [B1, A1, A2, A3]. If every item
        // has the same type, nothing changes.
        if (dataSendQueue.Count <= 1)
            return;

        var top = dataSendQueue[0];
        var type = top.GetType();

        for (int index = 1; index < dataSendQueue.Count; index++)
        {
            if (type == dataSendQueue[index].GetType())
            {
                continue;
            }

            DataListObject data = dataSendQueue[index];
            // Removed and then inserted at index 0, so the relative order of the other items is
            // kept.
            dataSendQueue.Remove(data);
            dataSendQueue.Insert(0, data);
            break;
        }
    }

    /// <summary>
    /// Posts the stats JSON with the public id; it is reached only through SendData's type branch.
    /// </summary>
    private bool Send_MinigameInfo(MinigameStatsInfo item)
    {
        try
        {
            Url uri = GeneralData.Minigame_stats_URL;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            if (request != null)
            {
                request.AddField("public_id", GeneralData.Public_id);
                request.AddField("minigame_stats", item.statsJSON);
                if (request.Send() != null)
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_MinigameInfo" + e.Message);
        }

        return false;
    }
    // =============================================================================

    public static void AddMinigameStats(string statsJSON)
    {
        // No duplicate check, so every call queues a separate upload.
        MinigameStatsInfo item = new MinigameStatsInfo();
        item.statsJSON = statsJSON;
        dataSendQueue.Add(item);
    }
    /// <summary>
    /// Each call with a token queues a new item; earlier ones are not replaced.
    /// </summary>
    public static void AddOneSignalInfo(string userID,string pushToken)
    {
        // An empty token gives the server nothing to register, so it is not queued.
        if (pushToken == null || pushToken == string.Empty)
            return;

        OneSignalInfo item = new OneSignalInfo();
        item.userID = userID;
        item.pushToken = pushToken;
        
        dataSendQueue.Add(item);
    }

    /// <summary>
    /// Takes the progress snapshot now, so later progress is only sent if another session is
    /// queued.
    /// </summary>
    public static void AddPlayerSession()
    {
        PlayerSession item = new PlayerSession();
        // GeneralData.PlayerSessionToString supplies the text sent as the session field.
        item.progressJSON = GeneralData.PlayerSessionToString();
        item.timeAdded = System.DateTime.Now;
        dataSendQueue.Add(item);
    }

    public static void AddTimeZoneInfo()
	{
		// Only one timezone item is ever queued, since the offset is computed at send time anyway.
		DataListObject item = dataSendQueue.Find(item1 =>  item1.GetType() == typeof(SendTimeZoneData));
		if (item != null)
			return;

        // A new timezone item is appended behind whatever is already queued.
        dataSendQueue.Add(new SendTimeZoneData());
	}

   
    /// <summary>
    /// Queues the video stats object as it is; SendData sends it with Send_VideoStats.
    /// </summary>
    public static void AddStatsData(videoclipPanelStats stats)
	{
		dataSendQueue.Add(stats);
	}
   

    /// <summary>
    /// Captures one answer into a SendStatsData item and appends it to the queue.
    /// </summary>
    public static void AddStatsData(string nudges_guid, UInt32 course_element_id, int question_round, int question_sequence, DateTime device_question_reported_time, int correct_answer_position, int chosen_answer_position, int points, int answer_time_millisecs, int result, List<int> answer_index = null)
    {
        SendStatsData stats = new SendStatsData();
        stats.nudges_guid = nudges_guid;
        stats.course_element_id = course_element_id;
        stats.question_round = question_round;
        stats.question_sequence = question_sequence;
        stats.device_question_reported_time = device_question_reported_time;
        stats.correct_answer_position = correct_answer_position;
        stats.chosen_answer_position = chosen_answer_position;
        stats.points = points;
        stats.answer_time_millisecs = answer_time_millisecs;
        stats.result = result;
        // Play time is captured when the answer is queued, not when it is sent, so retries report
        // the same value.
        stats.app_duration = (int)GeneralData.PlayTime_GetTime();
        stats.app_duration_focused = (int)GeneralData.PlayTime_GetTime_focused();

        if(answer_index!=null)
        { 
        		// The list is copied to an array only so that Array.ConvertAll can make the
        		// strings.
        		int[] array = answer_index.ToArray();
        		// Positions are sent as comma separated text, e.g. [2, 0, 1] becomes "2,0,1".
        		stats.answer_index_string = string.Join( ",", Array.ConvertAll(array, x => x.ToString()) );
        }

        dataSendQueue.Add(stats);
    }


    /// <summary>
    /// Nothing is queued while no avatar sprite is set; a Unity object tests false when it is null
    /// or destroyed.
    /// </summary>
    public static void AddAvatarData()
    {
        if (GeneralData.AvatarSprite_global)
        {
            // Keeps one avatar item: an identical one is left, a stale one is replaced by the
            // current sprite name.
            var item = dataSendQueue.Find(item1 => item1.GetType() == typeof(SendAvatarInfo));
            if(item != null)
            {
                // Names are compared exactly, so the same sprite queued twice leaves the first
                // item in place.
                if((item as SendAvatarInfo).AvatarSprite_global_name == GeneralData.AvatarSprite_global.name)
                    return;
                else
                    dataSendQueue.Remove(item);
            }
            SendAvatarInfo avatarData = new SendAvatarInfo();
            avatarData.AvatarSprite_global_name = GeneralData.AvatarSprite_global.name;
            dataSendQueue.Add(avatarData);
        }
    }

	public static void AddResetQuery()
	{
		
		// Only one reset query waits at a time; a second call while one is queued does nothing.
		DataListObject item = dataSendQueue.Find(item1 =>  item1.GetType() == typeof(SendResetQuery));
		if (item != null)
			return;

        dataSendQueue.Add(new SendResetQuery());

	}

	public static void AddGamecompleteQuery()
	{
		
		// As with the reset query, a game-complete query already queued makes this call a no-op.
		DataListObject item = dataSendQueue.Find(item1 => item1.GetType() == typeof(SendQueryGameComplete));
		if (item != null)
			return;

        dataSendQueue.Add(new SendQueryGameComplete());

	}

    /// <summary>
    /// Every call queues its own confirmation, and AnyPending_Reset_Confirms reports whether any
    /// are still waiting.
    /// </summary>
    public static void AddReset_Confirm(string notification_id, ResetRequestHandler.ResetTypes whatToReset)
    {
        SendResetConfirmation item = new SendResetConfirmation();
        item.notification_id = notification_id;
        item.resetTypes = whatToReset;

        dataSendQueue.Add(item);
    }

    /// <summary>
    /// Score details for the topic are read now, so the upload reflects the state at queue time.
    /// </summary>
    public static void Add_Leaderboard(uint topicID, int score, float time = 0.0f)
    {
        SendLeaderboardData entry = new SendLeaderboardData();
        entry.topicID = topicID;
        entry.score = score;
        // Seconds to whole milliseconds, truncated; e.g. 12.3456 becomes 12345.
        entry.uTime = (int)(time * 1000);
        // passed, ninja, stars and the extra JSON all come from GeneralData for the same topic id.
        entry.passed = GeneralData.ScoreEntry_IsPassed_BytopicID(topicID);
        entry.ninja = GeneralData.IsNinjaMode();
        entry.numStars = GeneralData.GetScoreEntryStars_BytopicID(topicID);
        entry.extraJSONData = GeneralData.GetExtraTopicDataJSON(topicID);
        dataSendQueue.Add(entry);

    }

    /// <summary>
    /// Queues a progress fetch for ID and keeps a reference to the caller, which will receive the
    /// reply.
    /// </summary>
    public static void Add_GetProgress(HUB_Feedback.Feedback caller,string ID)
    {
        SendGetHubProgress entry = new SendGetHubProgress();
        entry.ID = ID;
        entry.caller = caller;
        dataSendQueue.Add(entry);

    }
    public static void Add_PassFailResult()
	{
		DataListObject item;
		// Removes every queued pass result so only the newest totals are sent.
		do
		{
			item = dataSendQueue.Find(item1 => item1.GetType() == typeof(SendPassFailResult));
			if (item != null)
				dataSendQueue.Remove(item);
		} while (item != null); 

		// The new result is appended at the back, not put where the old one stood.
		SendPassFailResult result = new SendPassFailResult();
		// The score, play times, pass state and ninja flag are read at the moment of queueing.
		result.score = GeneralData.ScoreEntry_CalculateRealTotalScore(0);
		result.app_duration = (int)GeneralData.PlayTime_GetTime();
	    result.app_duration_focused = (int)GeneralData.PlayTime_GetTime_focused();
        result.passed = ComplianceGame.HasPlayerPassedAllTopics();
        result.ninja = GeneralData.IsNinjaMode();

		dataSendQueue.Add(result);
	}


    public static void Add_GetStudentTags()
    {
       
        // At most one tags query waits at a time.
        DataListObject item = dataSendQueue.Find(item1 => item1.GetType() == typeof(SendStudentTagsQuery));
        if (item != null)
            return;

        SendStudentTagsQuery query = new SendStudentTagsQuery();
        query.ID = GeneralData.Public_id;
        dataSendQueue.Add(query);

    }



    /// <summary>
    /// Set as onDataSentCallback, so OnDataSent calls this only for finished requests and then
    /// removes the item. A timed-out or aborted login goes through HandleFailedSend and is retried
    /// like other items.
    /// </summary>
    public static void SilentLoginRequest_OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        SendSilentLoginRequest silentLoginRequest = request.Tag as SendSilentLoginRequest;
        // Only 200 and 201 call back; other codes end silently with no callback.
        switch (response.StatusCode)
        {
            case 200:
            case 201:
                // Replaced by the deserialised reply on the next line; the new object only serves
                // as the starting value.
                FirstTimeLoginData loginData = new FirstTimeLoginData();
                try
                {
                    loginData = JsonConvert.DeserializeObject<FirstTimeLoginData>(response.DataAsText);

                    // The callback gets the mnemonic from the request and the public id from the
                    // reply.
                    if (silentLoginRequest.resultCallback != null)
                        silentLoginRequest.resultCallback(silentLoginRequest.mnemonic, loginData.player_registration.public_id);
                }
                catch (Exception exception)
                {
                    // A body that does not deserialise, or has no player_registration, is logged
                    // and the callback is not called; the item is still removed by OnDataSent.
                    Debug.LogError("DecodeLoginRequest " + exception.Message);
                }
                break;
            
            default:
                break;
        }
    }


    /// <summary>
    /// The sendFunction for silent logins. It posts the email, course mnemonic and a set of device
    /// details to FirstTimeLogon_url.
    /// </summary>
    private static bool Send_SilentLoginRequest(DataListObject dataObject)
    {
        SendSilentLoginRequest item = dataObject as SendSilentLoginRequest;
        try
        {
            Url uri = GeneralData.FirstTimeLogon_url;
            // Set before the request is built so OnDataSent hands the reply to the callback and
            // removes the item on any finished status.
            item.onDataSentCallback = SilentLoginRequest_OnRequestFinished;
            var request = CreateHTTPRequest(new Uri(uri), HTTPMethods.Post, item);
            // A fixed flag sent with every silent login.
            request.AddField("suppress_pin_confirm", "true");

            request.AddField("email", item.email);
            request.AddField("course_mnemonic", item.mnemonic);

            // Device details come from Unity's SystemInfo and are read at send time.
            request.AddField("model", SystemInfo.deviceModel);
            request.AddField("type", SystemInfo.deviceType.ToString());
            request.AddField("operating_system", SystemInfo.operatingSystem);
            request.AddField("uid", GeneralData.UniqueID);
            request.AddField("processor_count", SystemInfo.processorCount.ToString());
            request.AddField("processor_frequency", SystemInfo.processorFrequency.ToString());
            request.AddField("processor_name", SystemInfo.processorType);
            request.AddField("systemMemorySize", SystemInfo.systemMemorySize.ToString());
            request.AddField("app_version", Application.version);


            // Built by hand, so values holding a quote or backslash would not be escaped into
            // valid JSON.
            string device_debug_data = "{" +
                            "\"graphicsDeviceName\":\"" + SystemInfo.graphicsDeviceName + "\"," +
                            "\"graphicsDeviceID\":\"" + SystemInfo.graphicsDeviceID + "\"," +
                            "\"graphicsDeviceVendor\":\"" + SystemInfo.graphicsDeviceVendor + "\"," +
                            "\"graphicsDeviceVersion\":\"" + SystemInfo.graphicsDeviceVersion + "\"," +
                            "\"graphicsMemorySize\":\"" + SystemInfo.graphicsMemorySize + "\"," +
                            "\"graphicsShaderLevel\":\"" + SystemInfo.graphicsShaderLevel + "\"," +
                            "\"graphicsDeviceType\":\"" + SystemInfo.graphicsDeviceType + "\"" +
                        "}";

            // Sent as one text field, not as separate form fields.
            request.AddField("device_debug_data", device_debug_data);

            // Returns true only when the request was queued; any exception above is logged and
            // gives false.
            if (request != null && request.Send() != null)
                return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in Send_SilentLoginRequest" + e.Message);
        }

        return false;
    }

    public static void Add_SilentLoginRequest(string mnemonic, string email, string pin, SilentLoginCallback callback)
    {
        // Asserts only log in development builds; release builds queue the item whatever was
        // passed.
        Debug.Assert(callback != null);
        Debug.Assert(mnemonic != null && mnemonic != string.Empty);
        Debug.Assert(email != null && email != string.Empty);
        Debug.Assert(pin != null && pin != string.Empty);

        SendSilentLoginRequest item = new SendSilentLoginRequest();
        item.mnemonic = mnemonic;
        item.email = email;
        item.pin = pin;
        // SendData has no type branch for this class, so this delegate is the only way it gets
        // sent.
        item.sendFunction = Send_SilentLoginRequest;
        item.resultCallback = callback;
        dataSendQueue.Add(item);
    }

    // ==================================================================================
    public static bool AnyPending_Reset_Confirms()
    {
        // Looks for any queued SendResetConfirmation, wherever it sits in the queue.
        DataListObject item = dataSendQueue.Find(item1 => item1.GetType() == typeof(SendResetConfirmation));
        if (item != null)
            return true;

        return false;
    }

    // ==================================================================================

    private static void HandleFailedSend(DataListObject item, int error)
	{
        // Only 401, 406 and 404 get special handling, and only for some item types; every other
        // status goes to the normal retry below.
        switch (error)
        {
			// 401 means the public id is no longer accepted, so the whole queue is dropped and the
			// player treated as logged out.
			case 401:
				// After this nothing is left queued, whatever the item type.
				dataSendQueue.Remove(item);
				dataSendQueue.Clear();
				// The session is marked logged out and GeneralData.SetupDataForFailure runs. The
				// early return leaves the retry count and nextSend as they were.
				GeneralData.LoggedIn = false;
				GeneralData.SetupDataForFailure();
				Debug.LogError("Public ID is invalid - Not signed in (got a " + error + " so setting loggedin to False)");
            // No retry is scheduled, because there is nothing left to send.
            return;
			case 406:
                // A 406 on push info is dropped instead of retried; other types fall through to
                // the normal retry.
                if (item.GetType().Equals(typeof(OneSignalInfo)))
                {
                    dataSendQueue.Remove(item);
                    return;
                }
                break;    

			case 404:
                // A 404 on the tags query means the student has no tags record, so it is not
                // retried.
                if (item.GetType().Equals(typeof(SendStudentTagsQuery)))
                {
                    dataSendQueue.Remove(item);
                    Debug.LogError("Got a 404 error for SendStudentTagsQuery for student:" + GeneralData.UserEmailAddress + " Public_id:" + GeneralData.Public_id);
                    return;
                }
                break;
            default: break;
        }
          
        if (item != null)
        {
        		// The retry count feeds HaveWeRetriedEnough, AnyItemsToSend and
        		// AnyItemsFailedToSend; the last error is kept on the item.
        		item.IncreaseRetryAttempts();
        		item.SetLastError(error);
        }
        
        // The failed item goes to the back so the rest of the queue gets a turn before it is
        // retried.
        if (dataSendQueue.Count > 1)
        {
            // Remove and then Add moves the item to the end; for example, [X, Y, Z] with X failing
            // becomes [Y, Z, X].
            dataSendQueue.Remove(item);
            dataSendQueue.Add(item);
        }
            

		// Status 0 means no response at all, such as a timeout or abort, and the retry delay is
		// just two frames.
		if (error == 0)
			nextSend = Time.realtimeSinceStartup + Time.deltaTime*2;  
		else
		{
            // If the failed item is still at the head it was the only one, so it waits longer,
            // 0.75 against 0.25 seconds.
            if (item.Equals(dataSendQueue[0]))
				nextSend = Time.realtimeSinceStartup + 0.75f;
			else
				nextSend = Time.realtimeSinceStartup + 0.25f;		
		}
    }

    // ==================================================================================
    public static void Delete_Save()
    {
        // Removes the stored copy only; the queue in memory stays as it is.
        playerPrefsLoadSave.DeleteKey(storedDataName);
    }

    /// <summary>
    /// Writes the whole queue under storedDataName. None of the Add or send methods here call it,
    /// so the stored copy matches the queue as of the last call.
    /// </summary>
    public static void Save()
	{
		// Nothing is saved on WebGL, so queued data there lasts only for the session.
		if (Application.platform == RuntimePlatform.WebGLPlayer)
			return;

		// The list is passed as it is, so items that were in flight are stored too.
		playerPrefsLoadSave.Save(storedDataName, dataSendQueue, true);
    }

	/// <summary>
	/// Restores the queue from player prefs; on WebGL it starts an empty one.
	/// </summary>
	public static void Load()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			dataSendQueue = new List<DataListObject>();
			return;
		}

		// Load replaces the list outright, so anything queued before it is lost.
		if (dataSendQueue.Count != 0)
			Debug.LogError("The dataSendQueue contains " + dataSendQueue.Count + " items on call to Load - this data will be lost");

        // A missing or unreadable save gives null, which becomes an empty queue.
        dataSendQueue = playerPrefsLoadSave.Load<List<DataListObject>>(storedDataName, true);
        if (dataSendQueue == null)
            dataSendQueue = new List<DataListObject>();
        // The delegate is not saved: a reloaded silent login gets its sender back.
        foreach (DataListObject item in dataSendQueue.FindAll(item1 => item1 is SendSilentLoginRequest))
            item.sendFunction = Send_SilentLoginRequest;
    }

	/// <summary>
	/// Resets every item to no failures, which makes AnyItemsToSend true again for a non-empty
	/// queue.
	/// </summary>
	public static void ClearListRetryCounters()
	{
		foreach (var item in dataSendQueue)
		{
			item.retryAttempts = 0;
		}
	}

	/// <summary>
	/// True as soon as any item has failed at least once.
	/// </summary>
	public static bool IsAnyRetryCounterNotZero()
	{
		foreach (var item in dataSendQueue)
		{
			if (item.retryAttempts != 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when every item has failed at least 4 times; an empty queue also gives true, which is
	/// why the two callers check Count first.
	/// </summary>
	public static bool HaveWeRetriedEnough()
	{
		// Returns false at the first item below 4 failures; for example, counts of [4, 5, 2] give
		// false.
		foreach (var item in dataSendQueue)
		{
			if (item.retryAttempts < 4)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Adds up the failures of all queued items; for example, [1, 0, 3] gives 4.
	/// </summary>
	public static int TotalRetryAttempts()
	{
		int total = 0;
		foreach (var item in dataSendQueue)
		{
			total += item.retryAttempts;
		}
		return total;
	}

	/// <summary>
	/// An empty queue counts as tried once.
	/// </summary>
	public static bool HaveWeTriedToSendOnce()
	{
		// False as soon as one item has never failed.
		foreach (var item in dataSendQueue)
		{
			if (item.retryAttempts < 1)
				return false;
		}
		return true;
	}

	/// <summary>
	/// True while the queue holds an item that has failed fewer than 4 times; for example, counts
	/// of [4, 4, 2] give true and [4, 5] give false.
	/// </summary>
	public static bool AnyItemsToSend()
	{
		if (dataSendQueue.Count == 0)
			return false;
		
		if (HaveWeRetriedEnough())
			return false;
		
		return true;
	}

	/// <summary>
	/// True only for a non-empty queue in which every item has failed at least 4 times, the
	/// opposite of AnyItemsToSend.
	/// </summary>
	public static bool AnyItemsFailedToSend()
	{
		if (dataSendQueue.Count == 0)
			return false;

		if (HaveWeRetriedEnough())
			return true;
		
		return false;
	}

	/// <summary>
	/// A new ErrorState puts the Finished state, 200 and empty message back.
	/// </summary>
	public static void ClearAllErrors()
	{
		errorState = new ErrorState();
	}

	/// <summary>
	/// Assumes ClearAllErrors ran earlier, since errorState starts null.
	/// </summary>
	public static void ReportFail(HTTPRequest request, HTTPResponse response)
	{
		// Only records a message and logs; the queue and retry timing are left to
		// HandleFailedSend.
		errorState.lastErrorState = request.State;

		switch (request.State)
		{
			// A response arrived, so the server's body is read for its own error text.
			case HTTPRequestStates.Finished:
				FailData data = new FailData();
				try
				{
				    // response is dereferenced before its null check, so a null response lands in
				    // the catch below.
				    if (response.DataAsText != null)
				    {
				        // FromJsonOverwrite fills only the FailData fields found in the body and
				        // keeps the others.
				        JsonUtility.FromJsonOverwrite(response.DataAsText, data);
				        // Built from the server's error JSON; when it does not decode, the fields
				        // keep FailData's defaults.
				        errorState.lastErrorMessage = data.error + "(" + data.code + ") " + translate.instance.ConvertString("Please try again.");
                        // The status code is stored only on this path, where the body had text.
                        errorState.lastErrorResponse = response.StatusCode;

                        if (errorState.lastErrorMessage == string.Empty)
                            errorState.lastErrorMessage = translate.instance.ConvertString("Hmmm, something went a little wrong sending the data.") + " " + translate.instance.ConvertString("(Code : ") + response.StatusCode + " " + translate.instance.ConvertString("Please try again.");
                    }
                    else if (response != null)
				        errorState.lastErrorMessage = translate.instance.ConvertString("Something went a little wrong when sending the data to the server.") + " " + translate.instance.ConvertString("(Code : ") + response.StatusCode + " " + translate.instance.ConvertString("Please try again.");
                    else
				        errorState.lastErrorMessage = translate.instance.ConvertString("Something went a little wrong when sending the data to the server.") + " " + translate.instance.ConvertString("(Code : ") + "-3) " + translate.instance.ConvertString("Please try again.");

                    // The server's own error text is logged along with the tagged item when
                    // present; otherwise the HTTP status message is used.
                    if (data.error != string.Empty)
						Debug.LogError(data.error + "\n\rObject " + request.Tag.ToString() + " (Status code: " + data.status + " - " + response.StatusCode + ")");
					else
						Debug.LogError(response.Message + "\n\r(Status code:" + response.StatusCode + ")");
				}
				catch (Exception exception)
				{
					if (response != null)
						errorState.lastErrorMessage = translate.instance.ConvertString("Something went very wrong when sending the data to the server.") + " " + translate.instance.ConvertString("(Code : ") + response.StatusCode + ")  " + translate.instance.ConvertString("Please try again.") + " " + exception.Message;
					else
						errorState.lastErrorMessage = translate.instance.ConvertString("Something went very wrong when sending the data to the server.") + " " + translate.instance.ConvertString("(Code : ") + "-3)" + translate.instance.ConvertString("Please try again.");
					
					Debug.LogError("Url:" + request.CurrentUri + " Message:" + response.Message + " (Status code:" + response.StatusCode + ")" );

                    if (response != null)
						Debug.LogError( "Response Text " + response.DataAsText);
                    else
                        Debug.LogError("Response is null");

                }
				break;

			// Both timeout states share one message, worded for mobile or desktop.
			case HTTPRequestStates.ConnectionTimedOut:
			case HTTPRequestStates.TimedOut:
				// The mobile wording points to the Wi-Fi signal, the other to the internet
				// connection.
				if (GeneralData.IsMobileBuild)
					errorState.lastErrorMessage = translate.instance.ConvertString("The connection timed out. You may have a poor WIFI signal, please go somewhere with better signal and try again.");
				else
					errorState.lastErrorMessage = translate.instance.ConvertString("The connection timed out. Your internet connection may be slow or having problems. Please try again.");
				break;

			// An aborted request gets a general message asking the player to try again.
			case HTTPRequestStates.Aborted:
				errorState.lastErrorMessage = translate.instance.ConvertString("It looks like there was a problem sending the results to our servers. Please try again.");
				break;

			// BestHTTP's Error state gets its own message.
			case HTTPRequestStates.Error:
				errorState.lastErrorMessage = translate.instance.ConvertString("Hmmmm, there are some gremlins in the system. This is taking far too long! Please try again.");
				break;

			// Any other state is logged with the request URL and any exception, then given a
			// general message.
			default:
                try
                {
    				if (request.Exception != null)
    					Debug.LogError("Url:" + request.CurrentUri + " Msg: " + request.Exception.Message + " (State:" + request.State.ToString() + ")");
    				else
    					Debug.LogError("Url:" + request.CurrentUri + " (State:" + request.State.ToString() + ")");
                }
                catch (Exception exception)
                {
    				Debug.LogError("Url:" + request.CurrentUri + " exception in error" + exception.Message);
                }

                // The message is set even when the logging above threw.
                errorState.lastErrorMessage = translate.instance.ConvertString("A crazy error just happened whilst sending your data.") + " " + translate.instance.ConvertString("Please try again.");

                break;
		}
	}
}
