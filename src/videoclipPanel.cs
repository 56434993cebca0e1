using UnityEngine;

/// <summary>
/// The panel that plays a topic's video.
/// </summary>
public class videoclipPanel : MonoBehaviour
{
}
