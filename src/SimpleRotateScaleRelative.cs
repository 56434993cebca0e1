using UnityEngine;
using Lean;

// This script allows you to rotate and scale the current GameObject relative to the specified screen point
// WARNING: This script is designed to test fixed points and has not been tested with real fingers on mobile a mobile deivce
public class SimpleRotateScaleRelative : MonoBehaviour
{
	/// <summary>
	/// The pivot is recomputed every frame, so it follows the fingers as they move.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// The fixed pivot point will be the center of fingers
		var point = LeanTouch.GetCenterOfFingers();

		// Rotate this GameObject relative to the center of the fingers
		LeanTouch.RotateObjectRelative(transform, LeanTouch.TwistDegrees, point);

		// Scale this GameObject relative to the center of the fingers
		LeanTouch.ScaleObjectRelative(transform, LeanTouch.PinchScale, point);
	}
}
