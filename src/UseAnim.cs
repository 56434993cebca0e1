/*
 * Replays open motions when an object is enabled. One component drives the motion on its own
 * object and the other drives every motion in its children.
 */
using UnityEngine;

public class UIAnimReset : MonoBehaviour
{
    private EMOpenCloseMotion emocm;

    void Awake ()
    {
        
    }

    // Use this for initialization
    void Start ()
    {
        // Start runs after the first OnEnable, so emocm is still null on that first enable and the
        // opening call is made here instead.
        emocm = this.GetComponent<EMOpenCloseMotion>();
        if (emocm != null)
        {
            emocm.Open(false);
        }
	}
	
    void OnEnable()
    {
        if (emocm != null)
        {
            emocm.Open(true);
        }
    }
	
}

public class UIAnimResetForce : MonoBehaviour
{
    private EMOpenCloseMotion[] emocms;

    void Awake()
    {
        // Collected in Awake, which runs before OnEnable, so the first enable already opens them.
        emocms = this.GetComponentsInChildren<EMOpenCloseMotion>();
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        if (emocms != null)
        {
            foreach (EMOpenCloseMotion emocm in emocms)
                emocm.Open(true);
        }
    }

}
