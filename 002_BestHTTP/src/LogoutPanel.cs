using UnityEngine;
using System;

public class LogoutPanel : MonoBehaviour {
	
	private EMOpenCloseMotion emocm;
	
	void Start()
	{
		// emocm is set in Start, which runs after the first OnEnable, so the first opening skips
		// the animation.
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
		// Any exception during logout is swallowed, so the steps after the failing one are skipped
		// without any notice.
		try
		{
			GeneralData.Instance.ResetLogin();
			GeneralData.WriteAndSavePlayerPrefs("LogoutPanel OnClickYes");
			OnClickNo();
			CanvasManager.Instance.Reset();
		}
		catch (Exception) {
		}
	}
}
