/*
 * Declares an empty component with no fields or behaviour.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

public class TextPlay : MonoBehaviour
{
}
