/*
 * On Start and on each later OnEnable, forces the EMOpenCloseMotion into its hidden, closed state,
 * then counts Update frames and calls Open(false) on the fifth one.
 */
using UnityEngine;

public class simpleOpenClosePanel : MonoBehaviour
{
    [Header("Add this to an EM Open Close panel to have the panel auto open at the start / On Enable withotu glitches")]
    bool startCalled;
    EMOpenCloseMotion emocm;
    int countdown = -1;

    void Awake ()
    {
    }

    void Start()
    {
        emocm = GetComponent<EMOpenCloseMotion>();
        startCalled = true;
        OpenPanel();
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so the first open waits for Start, which fetches the
        // component.
        if (startCalled)
        {
            OpenPanel();
        }
    }

    void OpenPanel()
    {
        if (emocm != null && emocm.enabled)
        {
            emocm.HideUIElement();
            emocm.SetStateToClose();
            countdown = 4;
        }
    }

    void Update ()
    {
        if (countdown >= 0)
        {
            if (countdown == 0)
            {
                emocm.Open(false);
            }
            countdown--;
        }
    }
}
