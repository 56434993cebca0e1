/*
 * While the soak-test debug flag is on, repeatedly submits this object's Button at random
 * intervals. OnEnable restarts the coroutine and OnDisable stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class SoakTestButtonPresser : MonoBehaviour
{
    public float delay;
    Button theButton;
    Coroutine coroutine;
    private void OnEnable()
    {
        if (theButton == null)
        {
            theButton = GetComponent<Button>();
        }

        if (GeneralData.debugInfo.gameSoakTest)
        {
            if (coroutine != null)
                StopCoroutine(coroutine);

            coroutine = StartCoroutine(PressButtonAtRandom());
        }
    }

    void OnDisable()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    public IEnumerator PressButtonAtRandom()
    {

        yield return new WaitForSeconds(delay);
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
            // After the initial delay it checks every 0.1 to 0.5 s and pauses 2 s after each check
            // of a usable button. The flag is rechecked before each press, so turning it off stops
            // presses while the loop keeps running.
            if( theButton.enabled && theButton.interactable && theButton.gameObject.activeInHierarchy )
            {
                if (GeneralData.debugInfo.gameSoakTest)
                {
                    ExecuteEvents.Execute(theButton.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
                }
                yield return new WaitForSeconds(2.0f);
            }
            yield return null;
        }
    }
}
