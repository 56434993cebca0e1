using UnityEngine;

/// <summary>
/// The particle effect of a UI star.
/// </summary>
public class UIParticleScaler : MonoBehaviour
{
}
