using UnityEngine;

/// <summary>
/// The panel shown when a firewall blocks the server.
/// </summary>
public class Firewall : MonoBehaviour
{
}
