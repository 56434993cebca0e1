using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SendProgress : MonoBehaviour
{
	EMOpenCloseMotion emocm;
	float startTime = -1f;

	// Awake runs before the first OnEnable, so the first show already has the motion
	void Awake()
	{
		emocm = GetComponent<EMOpenCloseMotion>();
	}

	// Update is called once per frame
	void Update()
	{
		// A positive startTime means a send is pending. Resetting it to -1 afterwards makes it
		// fire only once per enable.
		if (startTime > 0 && Time.time > startTime)
		{
			if (GeneralData.DontAccessInternet())
			{
				CloseThisBar();

			}
			else
			{
				ServerDataSender.AddPlayerSession();
				CloseThisBar();
			}
			startTime = -1f;
		}

	}

	void OnEnable()
	{
		// Each enable schedules one send 2 seconds later.
		startTime = Time.time + 2f;
		if (emocm != null)
		{
			emocm.Open(true);
		}

		
	}

	void CloseThisBar()
	{
		if (emocm != null)
			emocm.Close(true);
	}
}
