/*
 * Holds one leaderboard as a list of score entries kept best first, filled either from a server
 * request or from generated dummy data. GetQuizLeaderboard sends a GET request whose callback
 * parses the JSON reply, drops incomplete entries and sorts the rest. Offline, simulated or
 * sales-login modes instead schedule GenerateDummyData on GeneralData's coroutine runner. The
 * player's own result is built by AddMyScore, remembered per table in the static myLastScore list,
 * and inserted at its ranked position, replacing the player's older entry only when it is better.
 * The Find methods then read neighbours around a score, name or public id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;

[Serializable]
public class LeaderboardScores
{
	/// <summary>
	/// Shared by every instance and indexed by table number; AddMyScore(uint, ...) writes slot
	/// [table] directly, so the list must already exist and hold that slot.
	/// </summary>
	public static List<ScoreEntry> myLastScore;
	
	public LeaderboardScores(int topicID)
	{
		const int globalSize = 3;

		// Boards with topicID 0 to 2 rebuild the list as three null slots, which discards last
		// scores stored by earlier instances; higher topic ids leave it untouched.
		if (topicID < globalSize)
		{
			myLastScore = new List<ScoreEntry>();
			for (int i = 0; i < globalSize;++i)
				myLastScore.Add(null);
		}
	}
	[Serializable]
	public class ScoreEntry
	{
		public string public_id;
		public int score;
		public string name;
		public string avatarName;
		public float timeInSeconds;
		public TimeSpan time;
		public bool ninja;
		public int stars;
		public ScoreEntry()
		{
			name = string.Empty;
		}
	}

	public void DEBUG_Dump()
	{
		// The percentage divides each entry's score by the maximum for that entry's own mode,
		// ninja or normal.
		string info = "Entries : " + scores.Count
			+ " Max score Normal: " + QuizQuestionsData.GetMaxScoreForAllRounds(false) + "\n";
		foreach (ScoreEntry e in scores)
			info += e.name + " Score:" + e.score + " Avatar:" + e.avatarName  + " Percent:"  + (float)e.score/(float)QuizQuestionsData.GetMaxScoreForAllRounds(e.ninja) + "\n";
			
		Debug.Log(info);
	}
	
	public int ScoreIndex (ScoreEntry score)
	{
		return scores.IndexOf(score);
	}
	
	public int FindMyScoreIndex(string public_id)
	{
		for (int i = 0; i < scores.Count; ++i )
		{
			if (public_id == scores[i].public_id)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Matches by display name, and the first match wins. above is the better-ranked neighbour at
	/// i-1 and below the worse one at i+1, each null at the list ends; returns null with both outs
	/// null when no name matches.
	/// </summary>
	public ScoreEntry FindScoresAboveAndBelow(string name, out ScoreEntry below, out ScoreEntry above)
	{
		above = null;
		below = null;
		for (int i = 0; i < scores.Count; ++i )
		{
			if (name == scores[i].name)
			{
				if (i > 0)
					above = scores[i-1];
				if ( (i+1) < scores.Count)
					below = scores[i+1];
				return scores[i];
			}
		}
		return null;
	}

	public bool FindScoreNearestAbove(string publicID, out ScoreEntry above)
	{
		
		above = null;
		int index = FindMyScoreIndex(publicID);
		if (index < 0)
			return false;
		
		if (index > 0)
		{
			above = scores[index-1];
			return true;
		}
		
		if ((index+1) < scores.Count)
		{
			above = scores[index+1];
			return true;
		}
		return false;
	}

	/// <summary>
	/// Relies on descending order. It walks from the top while entries are at least score and keeps
	/// the last one that is not the player's, so it finds the lowest entry at or above score.
	/// Example: [90, 70, 50] with 60 gives 70 and stops at 50.
	/// </summary>
	public void FindScoreNearestAbove(int score, out ScoreEntry above)
	{
        above = null;
		for (int i = 0; i < scores.Count; ++i)
		{
			if (scores [i].score >= score)
			{
				if (scores [i].public_id != GeneralData.Public_id)
					above = scores [i];
			}
			else
				break;
		}
    }
	
	/// <summary>
	/// Mirror walk from the bottom while entries are strictly below score, keeping the last
	/// non-player entry, which is the highest entry below it. With [90, 70, 50] and 60 the result
	/// is 50.
	/// </summary>
	public void FindScoreNearestBelow(int score, out ScoreEntry below)
	{
		below = null;
		for (int i = scores.Count - 1; i >= 0; --i)
		{
			if (scores[i].score < score)
			{
				if (scores[i].public_id != GeneralData.Public_id)
					below = scores[i];
			}
			else
				break;
		}
    }

	public void FindMyScore(string publicID, out ScoreEntry myScore)
	{
		myScore = null;
		int index = FindMyScoreIndex(publicID);
		if ( index >= 0)
			myScore = scores[index];
	}

	public void FindBestScore( out ScoreEntry best)
	{
		// Index 0 is the best entry because the list is kept in descending order.
		if (scores.Count > 0)
			best =scores [0];
		else
			best = null;
	}

	/// <summary>
	/// Finds the first entry whose score is not above score and reports the entries on either side
	/// of it, not the entry itself. With [90, 70, 50] and 70, index 1 matches, giving above 90 and
	/// below 50; both stay null when every entry beats score.
	/// </summary>
	public void FindScoresAboveAndBelow(int score, out ScoreEntry below, out ScoreEntry above)
	{
		above = null;
		below = null;
		for (int i = 0; i < scores.Count; ++i )
		{
			if (score >= scores[i].score)
			{
				if (i > 0)
					above = scores[i-1];
				if ( (i+1) < scores.Count)
					below = scores[i+1];
					
				return;
			}
		}
    }
    
	/// <summary>
	/// Inserts before the first entry the new one beats, meaning a higher score, or an equal score
	/// with a time no longer. Example: [50 t20, 40 t10, 40 t30] and 40 t20 skips index 1 and lands
	/// at index 2. When nothing matches it appends, returning the old count.
	/// </summary>
	private int AddScoreToTheList(ScoreEntry entry)
	{
		int index = 0;
		for (; index < scores.Count;++index)
		{
			if (entry.score >= scores[index].score)
			{
				if (entry.score > scores[index].score ||
					entry.timeInSeconds <= scores[index].timeInSeconds)
				{
					scores.Insert(index, entry);
					return index;
				}
			}
			
		}
		
		scores.Add(entry);
		return index;
	}
	
	public bool AddMyScore (uint table, int score, int stars, float time, bool force= false)
	{
		// The entry is stored in myLastScore before ranking, so the result is remembered even when
		// it does not replace a better entry.
		ScoreEntry myScore =new ScoreEntry { name = GeneralData.UserName};
		if (GeneralData.AvatarSprite_global != null)
			myScore.avatarName = GeneralData.AvatarSprite_global.name;
		myScore.score = score;
		myScore.stars = stars;
		myScore.timeInSeconds = time;
		myScore.ninja = GeneralData.IsNinjaMode();
		myScore.public_id =  GeneralData.Public_id;
		
		myLastScore[(int)table] = myScore;
		
		return AddMyScore(myScore, force);
	}
	
	public bool AddMyLastScore(uint table, bool force = false)
	{
		if (table < myLastScore.Count)
		{
			// An empty slot gets a zero entry forced in, which also fills the slot, so the next
			// check passes and re-ranks that same entry.
			if (myLastScore[(int)table] == null)
				AddMyScore(table, 0,0, 0, true);
				
			if ( myLastScore[(int)table] != null)
				return AddMyScore(myLastScore[(int)table], force);
		}
		
		return false;
	}

	
	private bool AddMyScore ( ScoreEntry entry, bool force = false)
	{
		//remove the excess scores from the end of the list.
		if (scores.Count > maxNumberOfScores)
			scores.RemoveRange(maxNumberOfScores, scores.Count - maxNumberOfScores);
		
		//reset the length for debugging.
		if (LeaderboardScores.debugScoresLengthHack >= 0)
			scores.RemoveRange(debugScoresLengthHack, scores.Count - debugScoresLengthHack);
		
		//find your own score position.
		int pos = FindMyScoreIndex(entry.public_id);
		if (pos == -1)
		{	//i don't appear on the leaderboard. must be one of the outliers.
			AddScoreToTheList(entry);
			return true;
		}

		// Without this early path a new player would have no entry to compare against.
		if ( force ||
			 entry.score > scores[pos].score ||
			// if your scores are the same you get bumped to the next differing score.
			(entry.score == scores[pos].score && entry.timeInSeconds <= scores[pos].timeInSeconds))
		{
			// The old entry is removed first so the player is not listed twice. The method returns
			// false, leaving the list unchanged, when the new result is lower, or equal but
			// slower.
			scores.Remove(scores[pos]);
			AddScoreToTheList(entry);
			return true;
		}
		return false;
	}
	
	public void GenerateDummyData(uint topicID)
	{
		//MAKE up some dummy data to fill in the gap while we're waiting for the server to respond.
		scores.Clear();
		// Fills the list to maxNumberOfScores entries, appended unsorted, hence the Sort that
		// follows.
		for (int i = 0; i < maxNumberOfScores; ++i)
			AddRandomItem(topicID);
		
		scores.Sort(Sort);
		//restore my latest score in case it was lost
		AddMyLastScore(topicID);
	}
	
	/// <summary>
	/// Comparer for List.Sort, giving descending order by score, then the shorter time first.
	/// </summary>
	public int Sort( ScoreEntry a, ScoreEntry b)
	{
		if (a.score > b.score) 
			return -1;

		if (a.score < b.score) 
			return 1;
		
		//equal scores, sort by time taken.
		//however in the new system that tends to be zero
		//so we sort by stars.
		if (NudgeData.IsNudgeMode())
		{
			// Example in nudge mode: two scores of 80 with 5 and 3 stars return -1, so the 5-star
			// entry comes first.
			if ( a.stars != b.stars ) 
				return a.stars > b.stars ? -1 : 1;
		}
		else if ( a.timeInSeconds != b.timeInSeconds ) 
			return a.timeInSeconds < b.timeInSeconds ? -1 : 1;
				
		return 0;
	}
	
	public static string[] givenName = {"Oliver","Noah","Harry","Jack","Charlie","James",
										"Ben","Max","Dan",
										"Chloe","Amelia","Emily","Amy","Zoe"};
	public static string[] surnames = {"Smith","Jones","Williams","Taylor","Brown","Davies",
										"Evans","Wilson","Thomas","Johnson","Roberts","Thompson",
										"Wright","Walker","White","Edwards","Hughes","Green",
										"Hall","Lewis"};
	
	static string GetRandomName()
	{
		// The int overload of Random.Range excludes its upper bound, so both indices stay inside
		// the arrays.
		string first = givenName[ UnityEngine.Random.Range(0, givenName.Length) ];
		string last =  surnames[ UnityEngine.Random.Range(0, surnames.Length) ];
		
		return first + ' ' + last;
	}
	
	void AddRandomItem(uint topicID)

	{
		int perfect_topic_score = 0;
		int perfect_round_score = 0;
		ScoreEntry score = new ScoreEntry();
	

		if (NudgeData.IsNudgeMode())
		{
			// Nudge mode sums 0 to 364 simulated daily scores, each a random multiple of 10 plus
			// scorePerAnswer. Stars are the total divided by a value from 50 to 199.
			int nDaysToAdd = UnityEngine.Random.Range(0,365); //skew generation of the scores
			for (int i = 0; i < nDaysToAdd; i++)
				score.score += 10 * UnityEngine.Random.Range(0,NudgeData.maxScoreIndex) + NudgeData.scorePerAnswer;
			score.stars = score.score/UnityEngine.Random.Range(50,200);
			
			if (topicID == 1u)
			{
				// Topic 1 turns the total into a per-day average; the check avoids dividing by
				// zero when no days were added.
				if (nDaysToAdd > 0)
					score.score /= nDaysToAdd;
			}
		}
		else
		{
			// The perfect score is the full correct-answer value over two rounds, and the time
			// limit allows 30 seconds per question. Topic 0 spans every topic, so both are scaled
			// by the topic count.
			perfect_round_score = ScoreSystem.scoreValues.round[0].correct*QuizQuestionsData.GetQuestionsPerRound(0)
				+ ScoreSystem.scoreValues.round[1].correct*QuizQuestionsData.GetQuestionsPerRound(1);
			
			int speedworldtimelimit = QuizQuestionsData.GetQuestionsPerRound(0)*30 
				+ QuizQuestionsData.GetQuestionsPerRound(1)* 30;
			
			if (topicID == 0u)
			{
				perfect_round_score *= QuizQuestionsData.GetTopicCount();
				speedworldtimelimit *= QuizQuestionsData.GetTopicCount();
			}
			if (GeneralData.DontAccessInternet())
			{
				// Example: perfect 200 and limit 600 give a score of 20 to 199 and a time of 540
				// to 599.
				score.score = UnityEngine.Random.Range(perfect_round_score/10, perfect_round_score);
				score.timeInSeconds = UnityEngine.Random.Range(speedworldtimelimit*9/10, speedworldtimelimit);
			}
			else
			{
				score.score = UnityEngine.Random.Range(-perfect_round_score, perfect_round_score);
				score.timeInSeconds = UnityEngine.Random.Range(1, speedworldtimelimit);
			}
		}
		if (AvatarNameMapping.Instance != null)
			score.avatarName = AvatarNameMapping.Instance.ReturnRandomSpriteName();
		score.name= GetRandomName();
		score.ninja=false;
		
		scores.Add(score);
	}
	static string characters = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";
	/// <summary>
	/// Builds 20 characters, each picked at random from characters.
	/// </summary>
	static string GetRandomString()
	{
		string res= string.Empty;
		for(int i=0; i < 20; i++)
		{
			int random = UnityEngine.Random.Range(0,characters.Length);
			res += characters[random];
		}
		return res;
	}
	
	/// <summary>
	/// Waits, then regenerates the board and notifies listeners as if the server had answered.
	/// </summary>
	IEnumerator DEBUG_SimulateHighScoreChanges(uint topicID, float fTime)
	{
		yield return new WaitForSeconds(fTime);
		GenerateDummyData(topicID);
		GeneralData.ScoreUpdated(topicID);
	}


	void DEBUG_SimulateHighScoreChanges(uint topicID)
	{
		// A random delay of 0.1 to 10 seconds.
		float fTime = UnityEngine.Random.Range (0.1f,10f);
		// In the sales version dummy data is generated only when the list is empty, and then
		// without delay.
		if (GeneralData.SalesVersion)
		{
			if (scores.Count != 0)
				return;
			else
				fTime = 0.0f; //if Sales version hack generate dummy scores reasonably quickly if there are none
		}
		// The coroutine runs on GeneralData.Instance because this class is not a MonoBehaviour.
		GeneralData.Instance.StartCoroutine(DEBUG_SimulateHighScoreChanges(topicID, fTime));
	}
	void ErrorMessage(string error)
	{
		Debug.LogError(error);
	}

	string URL_AddField(string url, string field, int parameter)
	{
		return URL_AddField(url, field, parameter.ToString());
	}

	/// <summary>
	/// Example: "a" with x=1 gives "a?x=1", and adding y=2 then gives "a?x=1&amp;y=2"; values are
	/// not escaped.
	/// </summary>
	string URL_AddField(string url, string field, string parameter)
	{
		string delimiter;
		if (url.Contains("?"))
			delimiter = "&";
		else
			delimiter = "?";
		return url + delimiter + field + "=" + parameter;
	}

	public void GetDataFromServer(uint topicID, int numberOfScores=100)
	{
		GetQuizLeaderboard(topicID,
			new OnRequestFinishedDelegate(this.OnLeaderboardDataRecieved), 
			string.Empty,0, (uint)maxNumberOfScores);
	}

	public void GetQuizLeaderboard(	uint topicID,
		OnRequestFinishedDelegate callback,
		string publicID = "",
		uint offset = 0,
		uint numberOfScores=100)
	{

		// Simulated paths return here, so no request can overwrite the generated data.
		if (GeneralData.DontAccessInternet()
			|| GeneralData.debugInfo.offlineSimulateHS
			|| GeneralData.SalesVersion_Login)
		{
			DEBUG_SimulateHighScoreChanges(topicID);
			return; //so AI generated data does not get overwritten
		}
		
		if (PingAPI.CannotReachE3Servers())
		{
			GeneralData.GetServerData_Error = true;
			return;
		}
		// When not logged in it returns without setting the error flag.
		if (!GeneralData.LoggedIn)
			return;

		// Topic 0 uses the overall high-score URL; every other topic uses the per-topic URL and
		// adds topic_id.
		RENSANOR.Url url = topicID != 0u ? GeneralData.TopicScore_URL : GeneralData.HighScore_URL;
	
		GeneralData.GetServerData_Error = false;

		string public_id = string.Empty;
		if (publicID != string.Empty)
			public_id = publicID;
		else 
			public_id = GeneralData.Public_id;

		// When no public id is available, no request is sent and the callback never runs.
		if (public_id != null)
		{
			url.AddField("public_id", public_id);
			if (topicID != 0u)
				url.AddField("topic_id", topicID.ToString());
			url.AddField("offset", offset.ToString());
			url.AddField("results", numberOfScores.ToString());

			HTTPRequest request = new HTTPRequest(new Uri((string)url), HTTPMethods.Get, callback);
			request.DisableCache = true; // already saving in PlayerPrefs, no need to cache it
			// The tag carries topicID so the 404 handler can name the topic.
			request.Tag = topicID;
			request.Send();
		}
	}

	void OnLeaderboardDataRecieved(HTTPRequest request, HTTPResponse response)
	{
		float startTime = Time.realtimeSinceStartup;
		if (response == null)
		{
			GeneralData.GetServerData_Error = true;
			Debug.Log("Response is null, request.State=" 
				+ request.State.ToString());
		}
		else
		{
			GeneralData.GetServerData_ErrorCode    = response.StatusCode;
			GeneralData.GetServerData_ErrorMessage = response.Message;
		}
		switch (request.State)
		{
			// The request finished without any problem.
			case HTTPRequestStates.Finished:
				// Failure is assumed until a 200 or 304 status is confirmed.
				GeneralData.GetServerData_Error = true;
				if (response.StatusCode == 200 ||
					response.StatusCode == 304)
				{
					GeneralData.GetServerData_Error = false;
					
					ServerScoreData serverData = new ServerScoreData();
					// FromJsonOverwrite fills only the fields present in the JSON; missing keys
					// keep their constructor defaults.
					JsonUtility.FromJsonOverwrite(response.DataAsText, serverData);
					
					if (serverData == null)
						ErrorMessage(translate.instance.ConvertString("Server Data Send Error"));
					else
					{
						scores.Clear();
						if (serverData.scores != null)
						{
							foreach (ServerScoreDetails qd in serverData.scores)
							{
								ScoreEntry entry = new ScoreEntry{public_id=qd.i, avatarName=qd.a, ninja=qd.n, name=qd.p, score=qd.s };
								// Small values count as seconds and larger ones as milliseconds: t
								// = 45 and t = 45000 both give 45 seconds.
								if ((float)qd.t < 1000f)
									entry.timeInSeconds = (float)qd.t;
								else
									entry.timeInSeconds = (float)qd.t / 1000.0f;
								// Entries with no name or no avatar are logged and skipped.
								if (entry.name == null || entry.name == string.Empty)
								{
									Debug.LogError ("ScoreEntry.name Invalid :" + entry.public_id + " not adding to list.");
									continue;
								}
								else if (entry.avatarName == null || entry.avatarName == string.Empty)
								{
									Debug.LogError ("ScoreEntry.avatarName Invalid :" + entry.name + " not adding to list.");
									continue;
								}
									
								scores.Add(entry);
								scores.Sort(Sort);
							}
							// Listeners are notified with the topic id from the reply, not from
							// the request tag.
							GeneralData.ScoreUpdated((uint)serverData.topic_id);
						}
						else
							Debug.LogWarning("Scores are Empty, topic_id:" + serverData.topic_id);
					}
				}
				else if( response.StatusCode == 400)
				{
					ErrorMessage( translate.instance.ConvertString( "Internal Error - Topic ID not set"));
				}
				else if (response.StatusCode == 403 ||
						response.StatusCode == 401 ||
				        response.StatusCode == 450)
				{
					ErrorMessage( translate.instance.ConvertString("Unfortunately you appear to be logged out") + " " + 
						  translate.instance.ConvertString("Code:") + " " +
				          response.StatusCode + "). "+
						  translate.instance.ConvertString("You will be asked to log in again."));

					// Clearing the login state is what makes the player log in again.
					GeneralData.LoggedIn = false;
				}
				else if (response.StatusCode == 404 )
				{
					ErrorMessage( translate.instance.ConvertString("Internal Error - No such topic ID - topic ") + (uint)(request.Tag));
				}	
				else
				{
					ErrorMessage(response.Message);
					Debug.LogError(translate.instance.ConvertString("Request Finished with wrong response code :" ) + response.StatusCode + " " 
						+ (request.Exception != null ? request.Exception.Message + "\n" + request.Exception.StackTrace : "Null Exception"));
					Debug.LogError("URI:" + request.Uri);
				}
				break;
			
			//Try again
			case HTTPRequestStates.Error: 
			case HTTPRequestStates.Aborted: 
			case HTTPRequestStates.ConnectionTimedOut:
			case HTTPRequestStates.TimedOut:
				// Transport failures set the error flag and log the exception, leaving the current
				// scores unchanged.
				GeneralData.GetServerData_Error = true;
				Debug.LogError("OnLeaderboardDataRecieved 2 Request Finished with Error! " + request.State.ToString() + " "+ (request.Exception != null ?request.Exception.Message + "\n" + request.Exception.StackTrace : "No Exception"));
			break;
		}//switch
	}
	
	[Serializable]
	public class ServerScoreData
	{
		public int topic_id;
		public ServerScoreDetails[] scores;
		public ServerScoreData()
		{	}
	}
	[Serializable]
	public class ServerScoreDetails
	{
		/// <summary>
		/// The short keys map to ScoreEntry in the callback: i public id, p name, a avatar, s
		/// score, n ninja, t time. i keeps "invalid" when the JSON omits it.
		/// </summary>
		public string i="invalid";
		public string p;
		public string a;
		public int s;
		public bool n;
		public uint t;
		public ServerScoreDetails()
		{	}
	}
	
	/// <summary>
	/// -1 disables it. Any other value makes AddMyScore cut the list to that length before ranking.
	/// </summary>
	public static int debugScoresLengthHack = -1;
	
	/// <summary>
	/// Kept in descending order by Sort and AddScoreToTheList, so index 0 is the best entry.
	/// </summary>
	public List<ScoreEntry> scores = new List<ScoreEntry>();
	public const int maxNumberOfScores = 100;
}
