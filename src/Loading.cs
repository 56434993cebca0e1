/*
 * Shows a timed loading panel. On enable it clears the sign-in flag and closes or hides the
 * header. Update deactivates the panel once more than two seconds have passed since Awake.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
	
	public GameObject nextPanel;
	public GameObject AlreadyLoggedInPanel;
	
	float awakeTime;
	int nStage = 10;
	
	void Awake()
	{
		awakeTime = Time.time;
	}

	// Use this for initialization
	void Start () {
		Debug.Log ("Time to Start = " + (Time.time  - awakeTime));
	}
	
	void OnEnable()
	{
		GeneralData.justSigningIn = false;
		if (CanvasManager.Instance && GeneralData.Instance.header)
		{
			EMOpenCloseMotion emocm = GeneralData.Instance.header.GetComponent<EMOpenCloseMotion>();
			if (emocm)
				emocm.Close(false);
			else
				GeneralData.Instance.header.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Time.time is scaled game time, so a zero time scale holds the panel open.
		if ((Time.time  - awakeTime) > 2.0f)
		{
			ExitThisPanel();
		}

		nStage++;
	}
	
	void LoadTopicLeaderboards()
	{
		GeneralData.GetScoreDataNow();
	}

	void ExitThisPanel()
	{
		gameObject.SetActive(false);
	}
}
