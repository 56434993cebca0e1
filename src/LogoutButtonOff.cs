/*
 * When enabled, shows or hides the header's logout button; TurnOff true hides it.
 */
using UnityEngine;

public class LogoutButtonOff : MonoBehaviour {

	public bool TurnOff = true;

	void OnEnable()
	{
		if (GeneralData.Instance.header)
			GeneralData.Instance.header.TurnOnLogoutButton(!TurnOff);
	}
}
