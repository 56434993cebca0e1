using UnityEngine;

/// <summary>
/// This Singleton monitors whether the user is logged in,
/// and if not shows the SignInPanel.
/// </summary>
public class LoggedInCheck : Singleton<LoggedInCheck>
{
    public GameObject signInPanel;
    /// <summary>
    /// Starts true, so checking runs from the first frame until suspended.
    /// </summary>
    private bool performCheck = true;
    // Start is called before the first frame update
    void Start()
    {
        if (!signInPanel)
        {
            Debug.LogError("Oops - signInPanel is null");
        }

    }
    /// <summary>
    /// Suspend checking that the user is logged in, for example,
    /// when this is being called from within a parent scene.
    /// </summary>
    public static void SuspendLoggedInCheck()
    {
        Instance.performCheck = false;
    }
    /// <summary>
    /// Restart checking that the user is logged in.
    /// </summary>
    public static void PerformLoggedInCheck()
    {
        Instance.performCheck = true;
    }
    // Update is called once per frame
    void Update()
    {
        // The activeSelf test means this runs only while the panel is hidden, so the panel opens
        // and CanvasManager resets once rather than every frame.
        if (performCheck && !GeneralData.LoggedIn && signInPanel && !signInPanel.activeSelf)
        {
            signInPanel.SetActive(true);
            // Make sure CanvasManager is in the Asset Panel
            CanvasManager.Instance.Reset();
        }
    }
}
