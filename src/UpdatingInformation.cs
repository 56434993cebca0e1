/*
 * Closes this panel on its own after a delay. Once enabled it waits at least three seconds, then
 * for ServerDataSender to stop sending or to have retried enough. It then closes through the
 * open/close motion when fully open, or deactivates the object if that component is missing.
 */
using UnityEngine;
using TMPro;

public class UpdatingInformation : MonoBehaviour
{
    private EMOpenCloseMotion openCloseEffect;
    float timeDelay;

    void Awake()
    {
        openCloseEffect = GetComponent<EMOpenCloseMotion>();
    }

    void Start()
    {
    }

    private void OnEnable()
    {
        // Re-armed on every enable, so each showing gets its own three-second minimum.
        timeDelay = Time.time + 3;
    }

    void ClosePanel()
    {
        if (openCloseEffect)
        {
            if (openCloseEffect.motionState == EMOpenCloseMotion.MOTION_STATE.OPENED)
            {
                openCloseEffect.disableAfterClose = true;
                openCloseEffect.Close(true);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (timeDelay > Time.time)
            return;

        if (ServerDataSender.isSendingData && !ServerDataSender.HaveWeRetriedEnough())
            return;

        // Waits out any opening or closing animation, so Close starts only from OPENED.
        if (openCloseEffect && openCloseEffect.motionState != EMOpenCloseMotion.MOTION_STATE.OPENED)
            return;

        ClosePanel();
    }
}
