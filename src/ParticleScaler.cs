using UnityEngine;

/// <summary>
/// The particle effect of a star.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
}
