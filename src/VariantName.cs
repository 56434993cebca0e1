using UnityEngine;

/// <summary>
/// Marks a text that GeneralData.SetVariantNames fills with the course variant name.
/// </summary>
public class VariantName : MonoBehaviour
{
}
