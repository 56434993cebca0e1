/// <summary>
/// Push notification state kept by OneSignal for this device.
/// </summary>
public static class oneSignalWrapper
{
    /// <summary>
    /// No permission prompt is shown by the system on this platform, so it has never been asked;
    /// the panel's own 30-day NextNotificationPrompt decides when to ask again.
    /// </summary>
    public static bool HaveAskedForPermision()
    {
        return false;
    }
}
