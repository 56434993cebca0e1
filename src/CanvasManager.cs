using UnityEngine;

/// <summary>
/// The canvas whose children are the app's panels; firstPanel is the sign-in panel.
/// </summary>
public class CanvasManager : MonoBehaviour
{
    public static CanvasManager Instance;

    public GameObject firstPanel;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Back to the start after a logout or a server reset: every other panel is closed, then
    /// firstPanel is shown.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject panel = transform.GetChild(i).gameObject;
            if (panel != firstPanel)
            {
                panel.SetActive(false);
            }
        }
        firstPanel.SetActive(true);
    }
}
