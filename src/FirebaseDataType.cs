using System;


using UnityEngine;
 
using Newtonsoft.Json;

/// <summary>
/// Static methods taking one or two strings, so callers need no instance.
/// </summary>
public class GAWrapper
{
    /// <summary>
    /// Start wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
	public static void Start(string parameter1)
	{
    }
    /// <summary>
    /// Start wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    /// <param name="parameter2"></param>
    public static void Start(string parameter1, string parameter2)
	{
   }
    /// <summary>
    /// End wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    public static void End(string parameter1)
	{
    }
    /// <summary>
    /// End wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    /// <param name="parameter2"></param>
    public static void End(string parameter1, string parameter2)
	{
    }
    /// <summary>
    /// Fail wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    public static void Fail(string parameter1)
	{
    }
    /// <summary>
    /// Fail wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    /// <param name="parameter2"></param>
    public static void Fail(string parameter1, string parameter2)
	{
    }
    /// <summary>
    /// Marker wrapper.
    /// </summary>
    /// <param name="parameter1"></param>
    public static void Marker(string parameter1)
	{
    }
    /// <summary>
    /// Marker wrapper
    /// </summary>
    /// <param name="parameter1"></param>
    /// <param name="parameter2"></param>
    public static void Marker(string parameter1, string parameter2)
	{
    }
}

[Serializable]
public class ServerRegistrationData
{
    /// <summary>
    /// Field names are the serialized keys, so renaming one changes the data written and read.
    /// </summary>
    public string rapid_response_code;
    public string licence_code;
    public DateTime completionDate;
    public DateTime licenseExpiryDate;
}
