using UnityEngine;
using Lean;

// This script allows you to rotate and scale the current GameObject
// WARNING: This script will not consider multiple fingers, and doesn't update pivot points, use another script for that feature
public class SimpleRotateScale : MonoBehaviour
{
	/// <summary>
	/// Applied every frame around the object's own pivot, whatever the fingers are touching.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// Rotate this GameObject by the twist delta
		LeanTouch.RotateObject(transform, LeanTouch.TwistDegrees);

		// Scale this GameObject by the pinch scale
		LeanTouch.ScaleObject(transform, LeanTouch.PinchScale);
	}
}
