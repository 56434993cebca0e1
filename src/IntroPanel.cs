using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// This is a placeholder panel, for  use where we need
//  a panel to open when previous animtions have finished, 
//  but we've not yet implemented it, or don't need it to do anything fancy like read or write data
// It just needs to be activated, set hideanimations in the header bar to a non-zero integer and
// then the animations are played to close, then the next panel activates and plays theopen animations.
//
// I stole this from the header bar and it may have less functionality than the Header Bar animations

public class IntroPanel : MonoBehaviour
{
    public GameObject nextObject=null;

    public GameObject SalesVersionNextPanel;

    public bool showScore=true;

    bool closing=false;

    GameObject returnPanel = null; // for when we activate this panel from somewhere else - e.g. from the report a bug panel

    protected EMOpenCloseMotion[] ocmList = new EMOpenCloseMotion[] { };

    public virtual void Awake()
    {
        // The motions are found once here, inactive children too, so OnEnable and closing use the
        // same list.
        ocmList = GetComponentsInChildren<EMOpenCloseMotion>(true);
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            // The panel drives opening itself and keeps the objects active after they close.
            ocm.OpenAtStart = false;
            ocm.disableAfterClose = false;
        }
    }

    protected void OnEnable()
    {
        closing=false;
        GeneralData.Instance.header.score.SetActive(showScore);
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            // Motions marked triggeredAnimation are left to other code and never opened, closed or
            // waited on here.
            if (ocm.triggeredAnimation)
                continue;
            ocm.Open(true);
        }
    }



    protected void OnDisable()
    {
        returnPanel = null;
    }


    GameObject GetNextPanel()
    {
        if (returnPanel != null)
        {
            return returnPanel;
        }
        else
        {
            // Sales and demo sessions go to SalesVersionNextPanel when one is set; a set return
            // panel comes first in all cases.
            if ((GeneralData.SalesVersion)||(StudentTags.IsDemo()))
            {
                if (SalesVersionNextPanel != null)
                {
                    return SalesVersionNextPanel;
                }
            }

            return nextObject;
        }
    }


    void ActivateNextPanel()
    {
        // The next panel becomes active before the close animations start, so both are visible
        // while this one closes.
        GetNextPanel().SetActive(true);
    }

    void GotoNextPanel()
    {
        if (GetNextPanel() && !GetNextPanel().activeSelf)
        {
            Debug.Log("Return panel inactive so activating! - panel we are activating is " + GetNextPanel().name);
            GetNextPanel().SetActive(true);
        }
        gameObject.SetActive(false);
    }
    public virtual void PanelButtonPressed()
    {
        if (nextObject != null)
        {
            // Closing needs nextObject set, even when a return or sales panel would be the one
            // shown.
            HandleCloseAnimations();
        }
    }

    public void NeutralSound()
    {
        ButtonAudio.instance.Neutral();
    }
    System.Collections.IEnumerator CheckForClosedState()
    {
        foreach (EMOpenCloseMotion item in ocmList)
        {
            if (item.triggeredAnimation)
                continue;

            // Motions whose objects are inactive are not waited for, since they would never reach
            // Closed.
            while (item.gameObject.activeInHierarchy && item.motionState != EMBaseMotion.MotionState.Closed)
            {
                yield return null;
            }
        }
        GotoNextPanel();
    }

    public bool AreAllOpen()
    {
        foreach (EMOpenCloseMotion item in ocmList)
        {
            if (item.triggeredAnimation)
                continue;

            if (item.gameObject.activeInHierarchy && item.motionState != EMBaseMotion.MotionState.Open)
                return false;
        }
        return true;
    }

    public bool IsClosing()
    {
        return closing;
    }

    void HandleCloseAnimations()
    {
        closing = true;
        ActivateNextPanel();

        // With no motions the panel switches at once.
        if (ocmList.Length == 0)
        {
            GotoNextPanel();
            return;
        }

        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            if (ocm.triggeredAnimation)
                continue;
            ocm.Close(true);
        }
        StartCoroutine(CheckForClosedState());
    }

    public void SetReturnPanel(GameObject panelToReturnTo)
    {
        returnPanel = panelToReturnTo;
    }

}
