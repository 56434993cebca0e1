/*
 * Each time this component is enabled, it activates or deactivates the assigned object according
 * to turnOn. With no object assigned, it does nothing.
 */
using UnityEngine;

public class turnOnOffObject : MonoBehaviour
{
    public GameObject objectToTurnOnOff;
    public bool turnOn;
    private void OnEnable()
    {
        if (objectToTurnOnOff != null)
        {
            if (turnOn)
            {
                objectToTurnOnOff.SetActive(true);
            }
            else
            {
                objectToTurnOnOff.SetActive(false);
            }
        }
    }
}
