using System;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Pings GeneralData.PingAPIURL now and then and remembers whether the server answered. Until the
/// first answer the server counts as reachable; a failed request elsewhere (NetworkError) makes
/// the next ping go out at once.
/// </summary>
public class PingAPI : MonoBehaviour
{
    public float pingInterval = 30f;

    private static bool cannotReach = false;
    private static float nextPing = 0f;
    private bool pinging = false;

    public static bool CannotReachE3Servers()
    {
        return cannotReach;
    }

    public static void NetworkError()
    {
        nextPing = 0f;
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
