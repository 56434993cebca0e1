using System;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Pings GeneralData.PingAPIURL now and then and remembers whether the server answered. Until the
/// first answer the server counts as reachable. The first ping waits one interval and a failed
/// request elsewhere (NetworkError) brings the next one forward to errorPingDelay, so a request that
/// fails at start reports its own error before the app turns to its saved data.
/// </summary>
public class PingAPI : MonoBehaviour
{
    public float pingInterval = 30f;
    private const float errorPingDelay = 5f;

    private static bool cannotReach = false;
    private static float nextPing = 0f;
    private bool pinging = false;

    public static bool CannotReachE3Servers()
    {
        return cannotReach;
    }

    public static void NetworkError()
    {
        nextPing = Math.Min(nextPing, Time.realtimeSinceStartup + errorPingDelay);
    }

    private void Start()
    {
        nextPing = Time.realtimeSinceStartup + pingInterval;
    }

    private void Update()
    {
        if (pinging || Time.realtimeSinceStartup < nextPing || GeneralData.DontAccessInternet())
            return;

        nextPing = Time.realtimeSinceStartup + pingInterval;
        HTTPRequest request = new HTTPRequest(new Uri(GeneralData.PingAPIURL), HTTPMethods.Get, OnPingFinished);
        request.DisableCache = true;
        pinging = true;
        request.Send();
    }

    private void OnPingFinished(HTTPRequest request, HTTPResponse response)
    {
        pinging = false;
        // Any answer, whatever its status code, means the server was reached.
        cannotReach = request.State != HTTPRequestStates.Finished;
        if (cannotReach)
            Debug.LogWarning("PingAPI - cannot reach " + GeneralData.PingAPIURL + " (State:" + request.State.ToString() + ")");
    }
}
