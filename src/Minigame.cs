/*
 * Base for minigame panels. On enable it runs the base panel setup, then activates every forceOn
 * object and deactivates every forceOff object.
 */
using UnityEngine;

public class Minigame : PlaceholderPanel {
	public GameObject[] forceOn;
	public GameObject[] forceOff;

    public void Awake()
    {
        base.Awake();
    }
    public void OnEnable()
    {
        base.OnEnable();
        foreach (GameObject go in forceOn)
            go.SetActive(true);
        foreach (GameObject go in forceOff)
            go.SetActive(false);
    }
    public virtual void LoadAssets()
    {
    }
	 

}
