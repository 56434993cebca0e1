using UnityEngine;
using System;

public class LogoutPanel : MonoBehaviour {
	
	private EMOpenCloseMotion emocm;
	
	void Awake()
	{
		// emocm is set in Awake, which runs before the first OnEnable, so the first opening also
		// plays the animation.
		emocm = GetComponent<EMOpenCloseMotion>();
	}

	void OnEnable () {
		if (emocm)
			emocm.Open(true);
		
		ServerDataSender.AddPlayerSession();
	}
	
	public void OnClickNo()
	{
		if (emocm)
			emocm.Close(true);
		else
			gameObject.SetActive(false);
	}
	
	public void OnClickYes()
	{
		// An exception during logout skips the steps after the failing one; it is logged.
		try
		{
			GeneralData.Instance.ResetLogin();
			GeneralData.WriteAndSavePlayerPrefs("LogoutPanel OnClickYes");
			OnClickNo();
			CanvasManager.Instance.Reset();
		}
		catch (Exception ex) {
			Debug.LogException(ex);
		}
	}
}
