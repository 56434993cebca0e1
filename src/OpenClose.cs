using UnityEngine;

/// <summary>
/// A panel shown with Open and hidden with Close, driving its EMOpenCloseMotion child when it has
/// one.
/// </summary>
public class OpenClose : MonoBehaviour
{
    public void Open(bool restart = false)
    {
        gameObject.SetActive(true);
        EMOpenCloseMotion motion = GetComponentInChildren<EMOpenCloseMotion>(true);
        if (motion)
        {
            motion.Open(restart);
        }
    }

    public void Close(bool restart = false)
    {
        EMOpenCloseMotion motion = GetComponentInChildren<EMOpenCloseMotion>(true);
        if (motion)
        {
            motion.Close(restart);
        }
        gameObject.SetActive(false);
    }
}
