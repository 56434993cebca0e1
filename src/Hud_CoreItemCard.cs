/*
 * Unity component whose Start and Update hooks both have empty bodies, doing nothing.
 */
using UnityEngine;

public class Hud_CoreItemCard : MonoBehaviour {

    void Start()
    {
    }

    void Update()
    {
        
    }
}
