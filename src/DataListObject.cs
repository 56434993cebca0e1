/*
 * Holds the state of one queued send: the function to call, the callback for its finished request,
 * the last error code and a retry counter.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design.Serialization;


[Serializable]
public class DataListObject
{
   public SendFunction sendFunction;
   
   public OnRequestFinishedDelegate onDataSentCallback;
   
   public int lastError { get; set; }

   public int retryAttempts { get; set; } = 0;

   public void IncreaseRetryAttempts()
   {
      retryAttempts++;
   }
   
   public void SetLastError(int error)
   {
      lastError = error;
   }
}
