using UnityEngine;
using Lean;

// This script allows you to pinch the main camera in/out by the scale multiplier
public class SimpleOrthographicZoom : MonoBehaviour
{
	// Minimum size the camera can be
	public float MinSize = 10.0f;

	// Maximum size the camera can be
	public float MaxSize = 60.0f;

	/// <summary>
	/// Size is divided by PinchScale: size 30 with scale 1.5 gives 20, and scale 0.5 gives 60
	/// before clamping. The positive check prevents division by zero.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// Make sure the main camera is valid, and the delta is valid
		if (Camera.main != null && LeanTouch.PinchScale > 0.0f)
		{
			// Update the size value based on the scale
			Camera.main.orthographicSize /= LeanTouch.PinchScale;

			// Clamp
			Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, MinSize, MaxSize);
		}
	}
}
