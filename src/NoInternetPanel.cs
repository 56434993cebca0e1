using UnityEngine;

public class NoInternetPanel : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Hides itself as soon as the servers can be reached again.
		if (!PingAPI.CannotReachE3Servers())
			gameObject.SetActive(false);
	}
}
