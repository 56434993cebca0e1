/*
 * At startup, if GeneralData exists, shrinks the attached camera's viewport height by the status
 * bar's share of the screen height and keeps the viewport's bottom edge.
 */
using UnityEngine;

public class StatusBarCamera : MonoBehaviour
{
    private void Awake()
    {
        if (GeneralData.Instance)
        {
            var cam = GetComponent<Camera>();
            if (cam != null)
            {
                var rect = cam.rect;
                rect.height = 1- (GeneralData.Instance.statusbarHeight/Screen.height);
                cam.rect = rect;
            }
            else
                Debug.LogError("StatusBarCamera missing Camera " + name);
        }
    }
}
