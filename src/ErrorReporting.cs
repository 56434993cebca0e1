/*
 * Collects warnings, errors, asserts and exceptions from Unity's threaded log callback into a
 * queue. Update posts up to two of them per frame, as a JSON form field, to
 * GeneralData.ErrorLogURL using BestHTTP. A sent entry moves from toSendList to sentList.
 * OnDataSent removes it on success and queues it again on an error status or no response. Both
 * lists are ConcurrentList because HandleLog can be called off the main thread.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using UnityEngine;
using RENSANOR;

public class ErrorReporting : MonoBehaviour
{
    public int sentOk = 0;
    public int recievedOk = 0;
    public int recievedError = 0;

    static int messageNumber = 0;
    private class LogEntry
    {
        public string mnemonic;
        public string version;
        public string platform;
        public string time;
        public string user;
        public LogType type;
        public string message;
        public string stack;
        public int messageNumber;
    }

    [UnityEngine.UI.Extensions.ReadOnly]
    public string version;
    [UnityEngine.UI.Extensions.ReadOnly]
    public string platform;
    ConcurrentList<LogEntry> toSendList = new ConcurrentList<LogEntry>();
    ConcurrentList<LogEntry> sentList = new ConcurrentList<LogEntry>();

    public int burstSendCount = 100;
    public int burstAddCount = 1000;

    private void Update()
    {
        if (toSendList.Count <= 0) return;

        // When a send fails, the entry moves to the back of the queue and the loop stops for this
        // frame, so the next frame starts with a different entry.
        for (int loop = 0; loop < 2; loop++)
        {
            if (toSendList.Count <= 0) return;
            LogEntry logEntry = toSendList[0];
            if (SendLogEntry(logEntry))
            {
                toSendList.Remove(logEntry);
                sentList.Add(logEntry);
            }
            else
            {
                Debug.Log("oops");
                toSendList.Remove(logEntry);
                toSendList.Add(logEntry);
                break;
            }
        }
    }

    private bool SendLogEntry(LogEntry logEntry)
    {
        try
        {
            // The logging URL comes from GeneralData and is converted to a string via
            // RENSANOR.Url.
            RENSANOR.Url u = (RENSANOR.Url)GeneralData.ErrorLogURL; 

            HTTPRequest request = new HTTPRequest(new System.Uri((string)u), HTTPMethods.Post, OnDataSent);
           if(request != null) { 
            // The entry rides on the request as Tag so that OnDataSent can find it in sentList.
            request.Tag = logEntry;
            request.AddField("json", JsonUtility.ToJson(logEntry));
          

            if (request.Send() != null)
            {
                sentOk++;
                    return true;
            }
           }
        }
        catch (Exception e)
        {
            // HandleLog is unhooked while the exception is logged, so this report is not queued
            // and sent again in a loop.
            Application.logMessageReceivedThreaded -= HandleLog;
            Debug.Log("Exception in sending ");
            Debug.LogException(e);
            Application.logMessageReceivedThreaded += HandleLog;
        }
        return false;
    }

    public void OnDataSent(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.IsSuccess == true)
            {
                LogEntry logEntry = request.Tag as LogEntry;
                if(sentList.Contains(logEntry)) sentList.Remove(logEntry);
                recievedOk++;
            }
            else
            {
                Application.logMessageReceivedThreaded -= HandleLog;
                Debug.LogError("OnDataSent Error " + response.StatusCode);
                Application.logMessageReceivedThreaded += HandleLog;
                recievedError++;
                LogEntry logEntry = request.Tag as LogEntry;
                // An entry is queued again only if it is still tracked in sentList.
                if (sentList.Contains(logEntry)){
                    toSendList.Add(logEntry);
                }
            }
        }
        // No reply at all (a timeout or no connection): the entry leaves the sent list and is
        // queued again.
        else if (sentList.Remove(request.Tag as LogEntry))
        {
            toSendList.Add(request.Tag as LogEntry);
        }
    }


    void OnEnable()
    {
        version = Application.version;
        platform =  Application.platform.ToString();
        Application.logMessageReceivedThreaded += HandleLog;
    }
    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }


    /// <summary>
    /// Once the queue holds more than 1000 entries, the oldest is dropped and the incoming message
    /// is not added, so that message is lost. Plain Log messages are never queued.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (toSendList.Count > 1000)
        {            
            toSendList.Remove(toSendList[0]);
            burstAddCount -= 50;
        }
        else
        {
            switch (type)
            {
                case LogType.Log:

                    break;
                   case LogType.Error:
                   case LogType.Assert:
                   case LogType.Warning:
                   case LogType.Exception:
                    {
                        LogEntry logEntry = new LogEntry();

                        logEntry.mnemonic = GeneralData.CourseMnemonic;
                        logEntry.version = version;
                        logEntry.platform = platform;
                        logEntry.type = type;
                        logEntry.message = logString;
                        logEntry.stack = stackTrace;
                        // The time is converted to UTC and formatted with the current culture's
                        // default date format.
                        logEntry.time = System.DateTime.Now.ToUniversalTime().ToString();
                        logEntry.user = GeneralData.UserEmailAddress;
                        // Interlocked.Increment returns the new value, so subtracting 1 gives
                        // zero-based numbers that stay unique across threads: the first message
                        // gets 0 and the second gets 1.
                        logEntry.messageNumber = System.Threading.Interlocked.Increment(ref messageNumber) - 1;

                        toSendList.Add(logEntry);
                    }
                    break;
                default:

                    break;
            }  
        }
    }

}
