// Stands in for the OneSignal push SDK: there is no push service here, so it reports no ids and no permission.
using System;

public static class OneSignal
{
	public static void IdsAvailable(Action<string, string> idsAvailable)
	{
		UnityEngine.Host.Post(() => idsAvailable(null, null));
	}

	public static void PromptForPushNotificationsWithUserResponse(Action<bool> userResponse)
	{
		UnityEngine.Host.Post(() => userResponse(false));
	}
}
