/*
 * On Awake, when GeneralData.Instance exists, adds its statusbarHeight to this object's
 * LayoutElement minHeight, or logs an error if there is no LayoutElement.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpacerTop : MonoBehaviour
{
    void Awake ()
    {
        if (GeneralData.Instance)
        {
            if (GetComponent<LayoutElement>() != null)
            {
                GetComponent<LayoutElement>().minHeight += GeneralData.Instance.statusbarHeight;
            }
            else
            {
                Debug.LogError("SpacerTop missing Layoutelement " + name );
            }
        }
    }
}
