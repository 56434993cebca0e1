/*
 * Top-level editor controller. It switches between the two round panels by setting the static
 * round index that Round1Test reads. It keeps a version label comparing local and server data, and
 * runs server fetch, server send, local save and JSON export through the shared reviewpopup.
 * Sending, saving and overwriting ask for confirmation first, and network actions show a
 * buttonless popup that the request callback later replaces with an OK message. Static helpers
 * rebuild the quiz from parsed CSV rows, grouping questions by topic, round and question number.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System.IO;


public class infobox : MonoBehaviour
{
    public GameObject round1, round2;
    public Text versionInfo;
    /// <summary>
    /// Shared static round index: 0 for round 1, 1 for round 2. OnClickRound1/2 set it before
    /// activating a panel, so anything that redraws on activation already sees the new value.
    /// </summary>
    public static int round = 0;
    public reviewpopup popupDialog;
    /// <summary>
    /// Starts at 0, so the first Update already runs a version check.
    /// </summary>
    float nextcheckTime;

    private void Awake()
    {
        Resolution resolution = Screen.currentResolution;
        Screen.fullScreen = false;

        int screenHeight = resolution.height;
        int screenWidth = resolution.width;
        screenWidth = (int)(screenWidth * 0.8f);
        screenHeight = (int)((float)screenWidth * 3.0f/4.0f);

        screenWidth = (screenWidth / 16) * 16;
        screenHeight = (screenHeight / 16) * 16;

        // A negative data id triggers an automatic fetch at startup. The reply goes through the
        // same handler as the Get button.
        if (GameDataJSON_Data.data.id < 0)
        {
            //Automatic pull down
            GeneralData.GetServerQuestionsData(OnGetLatestQuestions_Finished, string.Empty);
        }
    }

    /// <summary>
    /// Handles a pin verification reply. Only a Finished request with status 201, for which
    /// DecodePinCodeResponse returns false, goes on to a server version check. Every other state or
    /// status is left without action.
    /// </summary>
    void OnPinVerifyRequestFinished(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response){
		Debug.Log("OnPinVerifyRequestFinished Finished " + response.DataAsText);

		switch (request.State)
		{
		// The request finished without any problem.
		case BestHTTP.HTTPRequestStates.Finished:
			Debug.Log("Request Finished Successfully!\n" + response.DataAsText);
			if (response.StatusCode == 201 && GeneralData.DecodePinCodeResponse(response.DataAsText) == false)
			{
                //Check for versioning
                GeneralData.CheckForVersionOfServerQuestions(null);
			}
			else
			{

			}
			break;
		case BestHTTP.HTTPRequestStates.Error:
			break;
		case BestHTTP.HTTPRequestStates.Aborted:
			break;
		case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
			break;
		case BestHTTP.HTTPRequestStates.TimedOut:
			break;
		}
	}

    private void OnEnable()
    {
        SetupVersionInfo();
    }

    private void Update()
    {
        // Time.time is in seconds, so the checks run about one minute apart. The label is
        // refreshed first, using the server version known so far.
        if (Time.time > nextcheckTime)
        {
            SetupVersionInfo();
            
            GeneralData.CheckForVersionOfServerQuestions(null);

            nextcheckTime = Time.time + 60; //Every min check
        }
    }

    public void OnClickRound1()
    {
        round = 0;
        round2.SetActive(false);
        round1.SetActive(true);
    }

    public void OnClickRound2()
    {
        round = 1;
        round1.SetActive(false);
        round2.SetActive(true);
    }


    //Helper functions
    public void SetupVersionInfo()
    {
        // This uses Unity's object truth test, so an unassigned or destroyed Text skips the
        // update.
        if (versionInfo == false) return;
        if (GameDataJSON_Data.data == null) return;

        versionInfo.text =  "Local is V:" + GameDataJSON_Data.data.version + "(" + GameDataJSON_Data.data.date + ") " +
                            "Server is " + GeneralData.GetServerDataVersionString();
    }


    //Get
    // click goes to OnGetLatestQuestions_Finished
    public void GetServerData()
    {
        // The buttonless popup stays up until OnGetLatestQuestions_Finished replaces it with an OK
        // message.
        popupDialog.SetNoButton("Getting Data From Server");
        GeneralData.GetServerQuestionsData(OnGetLatestQuestions_Finished, string.Empty);
    }
    /// <summary>
    /// Both the automatic pull in Awake and the Get button use this handler. 204 means nothing
    /// newer, while 200 and 304 both carry a body to decode. Any other status or request state
    /// shows the failure with OK.
    /// </summary>
    public void OnGetLatestQuestions_Finished(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response){
        // response can be null when the request did not finish, which is why the null-conditional
        // is used here.
        Debug.Log("DecodeServerJsonToQuestions " + response?.StatusCode);

		switch (request.State)
		{
		// The request finished without any problem.
		case BestHTTP.HTTPRequestStates.Finished:
			Debug.Log("Request Finished Successfully!\n" + response.StatusCode );

            if (response.StatusCode == 204)
            {
                popupDialog.SetOK("Data is up to date");
                        
                SetupVersionInfo();
                
            }
            else if (response.StatusCode == 200 || response.StatusCode == 304)
            {
                if (response.DataAsText != null)
                {
                    UnityEngine.Debug.LogError("DecodeServerJsonToQuestions from infobox:OnGetLatestQuestions_Finished");
                    // Only a successful decode refreshes the version label, so the label shows the
                    // newly loaded local version.
                    if (GeneralData.DecodeServerJsonToQuestions(response.DataAsText))
                    {
                        SetupVersionInfo();
                        popupDialog.SetOK("Questions retrieved from Server correctly");
                    }
                    else
                    {
                        popupDialog.SetOK("Decoding error - data may be trashed :(");
                    }
                }
                else
                {
                    popupDialog.SetOK("Failed to get data from the server");
                }
            }
            else
            {
                popupDialog.SetOK("Failed to get data from the server (error code " + response.StatusCode + ")");
            }
            
			break;
		default:
			popupDialog.SetOK("Failed to get data from the server (" + request.State + ")");
			break;
		}
    }


    //Save
    public void SaveClickedOK()
    {
        // Runs only after the user presses OK on the confirmation opened by OnClickSaveLocal.
        GameDataJSON_Data.Save();
        popupDialog.SetOK("Data Saved Locally");
    }

    public void OnClickSaveLocal()
    {
        popupDialog.SetOkCancel("Saved Data Locally On this PC", SaveClickedOK);
    }

    //Send
    public void SendClickedOK()
    {
        // Same pattern as fetching: a buttonless popup stays up until
        // OnSendLatestQuestions_Finished shows the outcome.
        popupDialog.SetNoButton("Sending data to Server");

        GeneralData.SendServerQuestionsData(OnSendLatestQuestions_Finished);
    }
    /// <summary>
    /// Maps send results to messages. Every other request state is logged and shown with OK.
    /// </summary>
    public void OnSendLatestQuestions_Finished(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response){
		switch (request.State)
		{
		// The request finished without any problem.
		case BestHTTP.HTTPRequestStates.Finished:
			Debug.Log("Request Finished Successfully!\n" + response.StatusCode );

            // On a send, 204 is reported as up to date and a 200 body is checked with
            // DecodeSendServerJsonResponse. 403, 406 and 422 get fixed messages, and any other
            // status shows its code and the response message.
            if (response.StatusCode == 204)
            {
                popupDialog.SetOK("Data is up to date");
                        
                SetupVersionInfo();
                
            }
            else if (response.StatusCode == 200)
            {
                if (response.DataAsText != null)
                {
                    if (GeneralData.DecodeSendServerJsonResponse(response.DataAsText) == true)
                    {
                        popupDialog.SetOK("Completed OK");
                    }
                    else
                    {
                        popupDialog.SetOK("Decoding error - data may be trashed :(");
                    }
                }
                else
                {
                    popupDialog.SetOK("Failed to get data from the server");
                }
            }
            else if (response.StatusCode == 403) //Forbidden
            {
                popupDialog.SetOK("Hmmm - looks like you are not allowed to edit questions.  Please contact your compliance officer or help@quizsupport.example");
            }
            else if (response.StatusCode == 406) //Not Acceptable
            {
                popupDialog.SetOK("Eek! Internal code error - .  Please contact help@quizsupport.example");
            }
            else if (response.StatusCode == 422) //Unprocessed
            {
                popupDialog.SetOK("Oops! The server is having a bad day today :( Please try again shortly.  If this continues, please contact help@quizsupport.example");
            }
            else
            {
                popupDialog.SetOK("Oh No!  I got an error code " + response.StatusCode + " but I don't know why - maybe this explains something - " + response.Message);
            }

            
			break;
		default:
            Debug.LogError("OnSendLatestQuestions_Finished " + request.State.ToString());
            popupDialog.SetOK("Failed to send data to the server (" + request.State + ")");
			break;
		}
    }

    public void OnClickSendToServer()
    {
        popupDialog.SetOkCancel("Send Question data back to the server?", SendClickedOK);
    }

    //Export
    public void OnClickExportJSON()
    {
        // Serializes the whole quiz and writes it to Output/<CourseMnemonic>/questions.json.txt,
        // relative to the process working directory. CreateDirectory does nothing if the folder
        // already exists, and WriteAllText replaces any existing file.
        string json = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);
        string directory = "Output/" + GeneralData.CourseMnemonic;
        string path = directory + "/questions.json.txt";
        Directory.CreateDirectory(directory);
        File.WriteAllText(path, json);

        popupDialog.SetOK("JSON Data Exported to " + path);
    }
    

    //Open CSV
    public void OpenCSVOk2()
    {

    }
    public void OpenTXTOk2()
    {

    }
    /// <summary>
    /// Matches a topic by heading, ignoring case through ToLower on both sides. If none matches, a
    /// new topic is appended. It gets the next ID from the caller's counter (passed by ref, so the
    /// caller's value advances), pass percentages 0 and 60, two fresh Round objects and the heading
    /// text as given.
    /// </summary>
    private static QD_Topic FindTopic(string topic, ref uint uniqueTopicID)
    {
        string topicLow = topic.ToLower();
        foreach (QD_Topic topicDat in GameDataJSON_Data.data.quiz.topic)
        {
            string searchLow = topicDat.heading.ToLower();
            if (topicLow.CompareTo(searchLow) == 0)
                return topicDat;
        }

        //if not found, create a new topic
        QD_Topic newTopic = new QD_Topic();
        newTopic.topicID = uniqueTopicID++;
        newTopic.round1PassPercent = 0;
        newTopic.round2PassPercent = 60;

        newTopic.heading = topic;
        newTopic.round = new Round[2];
        newTopic.round[0] = new Round();
        newTopic.round[1] = new Round();

        GameDataJSON_Data.data.quiz.topic.Add(newTopic);

        return GameDataJSON_Data.data.quiz.topic[GameDataJSON_Data.data.quiz.topic.Count - 1];
    }

    /// <summary>
    /// Returns the group in this round with the given questionID, creating and appending an empty
    /// one if none exists. This is how CSV rows sharing a NUMBER end up in the same group.
    /// </summary>
    private static QuestionGroup GetQuestionGroup(Round round, uint nQuestionID)
    {
        //try to find the question group
        foreach(QuestionGroup qg in round.questionGroup)
        {
            if (qg.questionID == nQuestionID)
                return qg;
        }

        QuestionGroup newGroup = new QuestionGroup();
        newGroup.questionID = nQuestionID;
        round.questionGroup.Add(newGroup);

        return round.questionGroup[round.questionGroup.Count - 1];
    }


    /// <summary>
    /// Replaces the current quiz with a new one built from the parsed CSV, one question per row,
    /// filed under its topic, round and NUMBER group. Auto-assigned values start at 1000000 for
    /// NUMBER and 2000000 for UNIQUE ID.
    /// </summary>
    private static void ProcessCSVFile(List<Dictionary<string, object>> csvFile)
    {
        uint autoUniqueQuestionNumber = 1000000;
        uint autoUniqueQuestionID = 2000000;
        uint autoUniqueTopicID = 11; //Starts at 11 - as only going to be one of these per topic - starts at 11 as 0-10 mainly used for Round IDs :(

        GameDataJSON_Data.data.quiz = new QD_Topics();

        for (int i = 0; i < csvFile.Count; i++)
        {
            var topic = (string)csvFile[i]["TOPIC"];
            // The topic is looked up or created before the NUMBER check below, so a row skipped
            // for lacking NUMBER can still add its topic.
            var topicData = FindTopic(topic, ref autoUniqueTopicID);
            int nRound = 1; //Defaults to round 2

            //If next contains a key of "INCORRECT 2" then this is obviously a round 1 question
            string incorrect2 = GetEntryAsString(csvFile, i, "INCORRECT 2");
            incorrect2 = incorrect2.Trim();
            // A blank INCORRECT 2 picks round index 0 (round 1). A missing column comes back from
            // GetEntryAsString as "Error :(", which is not blank, so such a row stays in round
            // index 1.
            if (incorrect2 == string.Empty)
                nRound = 0;

            if (!csvFile[i].ContainsKey("NUMBER"))
                continue; //If we don't have a number we ignore

            uint nUniqueID;

            if (csvFile[i].ContainsKey("NUMBER"))
            {
                string number = csvFile[i]["NUMBER"].ToString();
                int returnValue;
                // A NUMBER that does not parse as an int takes the next auto number instead. The
                // first such row gets 1000000, the next 1000001.
                if (int.TryParse(number, out returnValue))
                {
                    //We have an int and can use it
                    nUniqueID = (uint)returnValue;
                }
                else
                {
                    //Probably not going to happen, but just in case, the questions NUMBER was probably wrong this time - use auto instead
                    nUniqueID = autoUniqueQuestionNumber++;
                }
            }
            else
            {
                nUniqueID = autoUniqueQuestionNumber++;
            }

            QuestionGroup questionGroup = GetQuestionGroup(topicData.round[nRound], nUniqueID);

            QD_Question question = new QD_Question();
            
            if (csvFile[i].ContainsKey("UNIQUE ID"))
            {
                string number = csvFile[i]["UNIQUE ID"].ToString();
                int returnValue;
                if (int.TryParse(number, out returnValue))
                {
                    //We have an int and can use it
                    question.uniqueID = (uint)returnValue;
                }
                else
                {
                    //Probably not going to happen, but just in case, the questions NUMBER was probably wrong this time - use auto instead
                    question.uniqueID = autoUniqueQuestionID++;
                }
            }
            else
            {
                question.uniqueID = autoUniqueQuestionID++;
            }

            // QUESTION and PASS EXPLANATION are read through the dictionary indexer, so a row
            // missing either column throws KeyNotFoundException, and a non-string value fails the
            // cast.
            question.question = (string)csvFile[i]["QUESTION"];
            question.correct = new Answer_Explain();
            question.correct.answer = GetEntryAsString(csvFile, i, "CORRECT ANSWER");
            question.correct.explain = (string)csvFile[i]["PASS EXPLANATION"];

            //Round 1 doesn't have the Incorrect1 answers, just the explanation
            if (nRound == 0)
            {
                // Round-1 questions get exactly one wrong answer, from INCORRECT 1 and EXPLANATION
                // 1. Round-2 questions get three, from INCORRECT 1 to 3 and EXPLANATION 1 to 3.
                Answer_Explain incorrect = new Answer_Explain();
                incorrect.answer = GetEntryAsString(csvFile, i, "INCORRECT 1");
                incorrect.explain = GetEntryAsString(csvFile, i, "EXPLANATION 1");
                
                question.wrong.Add(incorrect);
            }
            else
            {
                for (int x = 1; x <= 3; x++)
                {
                    Answer_Explain incorrect = new Answer_Explain();
                    incorrect.answer = GetEntryAsString(csvFile, i, "INCORRECT " + x.ToString());
                    incorrect.explain = (string)csvFile[i]["EXPLANATION " + x.ToString()];
                    
                    question.wrong.Add(incorrect);
                }
            }

            questionGroup.question.Add(question);
        }
    }

    /// <summary>
    /// Returns the cell as text. If the row is out of range or the column is absent, it logs an
    /// error and returns "Error :(", which callers store as ordinary data.
    /// </summary>
    static string GetEntryAsString(List<Dictionary<string, object>> csvFile, int row, string entry)
    {
        if (row >= csvFile.Count)
        {
            Debug.LogError("Error - csvFile.Count " + csvFile.Count + " row:" + row);
        }
        else if (!csvFile[row].ContainsKey(entry))
        {
            Debug.LogError("Error - csvFile[row].Count " + csvFile[row].Count + " row:" + row + " entry:" + entry);
        }
        else
        {
            return csvFile[row][entry].ToString();
        }
        return "Error :(";
    }

    public void OpenTXTOk1()
    {
        popupDialog.SetOkCancel("Last chance - you loose everything. Ok to procees?", OpenTXTOk2);
    }
    
    /// <summary>
    /// Two-step confirmation: this prompt's OK opens OpenTXTOk1's warning, and only that warning's
    /// OK reaches OpenTXTOk2. Each step replaces the popup's single stored callback.
    /// </summary>
    public void OnClickOpenUTF8()
    {
        popupDialog.SetOkCancel("Read From UTF8 Text tab delimited file and overwrite current data?", OpenTXTOk1);
    }

    public void OpenCSVOk1()
    {
        popupDialog.SetOkCancel("Last chance - you loose everything. Ok to procees?", OpenCSVOk2);
    }
    
    /// <summary>
    /// The CSV path uses the same two-step confirmation, ending in OpenCSVOk2.
    /// </summary>
    public void OnClickOpenCSV()
    {
        popupDialog.SetOkCancel("Read From CSV and overwrite current data?", OpenCSVOk1);
    }
    
}
