/*
 * Unity component that holds one border GameObject reference, set in the Inspector.
 */
using UnityEngine;

public class LandscapePortrait : MonoBehaviour {
    public GameObject border;
}
