/*
 * Blocks input to the rest of the UI while this object is enabled. On enable, it collects the
 * enabled selectables under GeneralData.Instance, leaving out its own, and disables them. On
 * disable, it re-enables and forgets them, and stops and restarts each control's colour pulsing to
 * match.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class InputGobbler : MonoBehaviour
{
    public List<Selectable> selectables = new List<Selectable>();

    void OnEnable()
    {
        // The list is built only when empty, so selectables assigned in the inspector are used as
        // given.
        if (selectables.Count == 0 && GeneralData.Instance)
        {
            Selectable[] complete = GeneralData.Instance.GetComponentsInChildren<Selectable>();
            //Haven't worked out a better/quicker way to do this yet if statement breaks it.
            //but should be ok to have it just called once? 
            foreach (Selectable s in complete)
            {
                if (s.enabled)
                {
                    InputGobbler gobbler = s.GetComponentInParent<InputGobbler>();
                    // Controls whose nearest InputGobbler, searching upward from themselves, is
                    // this one stay usable.
                    if (!gobbler || gobbler.gameObject != gameObject)
                        selectables.Add(s);
                }
            }
        }

        Enable(false);
    }

    void OnDisable()
    {
        Enable(true);
        selectables.Clear();
    }

    void Enable(bool enable)
    {
        foreach (Selectable s in selectables)
        {
            if (s != null)
            {
                s.enabled = enable;
                ColourPingPongImage ce = s.GetComponent<ColourPingPongImage>();
                if (ce)
                    ce.StopLerp(!enable);
            }
        }
    }
}
