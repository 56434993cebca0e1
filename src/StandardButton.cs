/*
 * Button styling component with a colour flag and a helper that scales a colour's brightness.
 */
using UnityEngine;

public class StandardButton : MonoBehaviour
{
    public bool textUsesBackgroundColour = true;

    /// <summary>
    /// Works in HSV and scales only V, clamped to 0–1: V 0.8 × 1.5 gives 1.2, which clamps to 1.
    /// </summary>
    public static Color ColorModV(Color color,float vMod)
    {
        Color.RGBToHSV(color, out float H, out float S, out float V);
        V *= vMod;
        V = Mathf.Clamp(V, 0, 1);
        return Color.HSVToRGB(H, S, V);
    }
}
