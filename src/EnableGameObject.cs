using UnityEngine;

/// <summary>
/// Activates the target once, in Start. It never deactivates it, and a null target is skipped.
/// </summary>
public class EnableGameObject : MonoBehaviour
{
    [Header("Object to enable in the start function")]
    public GameObject ObjectToEnable;


    // Start is called before the first frame update
    void Start()
    {
        if (ObjectToEnable != null)
        {
            ObjectToEnable.SetActive(true);
        }
    }
}
