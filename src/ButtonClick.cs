using UnityEngine;

/// <summary>
/// Marks an answer button; dummy marks the one that is only a navigation entry point.
/// </summary>
public class ButtonClick : MonoBehaviour
{
    public bool dummy;
}
