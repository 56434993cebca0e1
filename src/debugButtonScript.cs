/*
 * Hides the object in sales builds or when ShowDebugButton is false.
 */
using UnityEngine;

public class debugButtonScript : MonoBehaviour
{
    void Awake()
    {
        if (GeneralData.SalesVersion || !GeneralData.ShowDebugButton)
            gameObject.SetActive(false);
        else
            enabled = false;
    }

}
