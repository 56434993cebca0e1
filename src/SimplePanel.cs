using UnityEngine;

/// <summary>
/// A panel that does its own work while enabled and then closes, handing on to a given panel or
/// to nextObject.
/// </summary>
public class SimplePanel : MonoBehaviour
{
    public GameObject nextObject = null;

    EMOpenCloseMotion[] ocmList = new EMOpenCloseMotion[] { };

    protected void Awake()
    {
        // The motions stay active when closed, so they open again the next time the panel shows.
        ocmList = GetComponentsInChildren<EMOpenCloseMotion>(true);
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            ocm.disableAfterClose = false;
        }
    }

    /// <summary>
    /// Closes the motions and this panel; next, or nextObject when next is null, is shown.
    /// </summary>
    protected void HandleCloseAnimations(GameObject next = null)
    {
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            ocm.Close(true);
        }
        if (next == null)
        {
            next = nextObject;
        }
        if (next)
        {
            next.SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
