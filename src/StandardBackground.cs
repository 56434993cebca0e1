/*
 * Unity component that exposes a single float, v, which defaults to 1.
 */
using UnityEngine;

public class StandardBackground : MonoBehaviour
{
    public float v = 1.0f;
}
