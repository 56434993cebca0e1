using UnityEngine;

/// <summary>
/// The replay panel that holds the lists of topics, sessions and exhibitors.
/// </summary>
public class Panel_ReplayLevel : MonoBehaviour
{
}
