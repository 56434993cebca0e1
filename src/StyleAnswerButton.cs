/*
 * Empty component with no fields or methods; attaching it only tags a GameObject.
 */
using UnityEngine;

public class StyleAnswerButton : MonoBehaviour
{
}
