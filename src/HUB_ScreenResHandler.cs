/*
 * Unity component whose Awake hook runs on load but has an empty body.
 */
using UnityEngine;

public class HUB_ScreenResHandler : MonoBehaviour {
	void Awake() {
    }
}
