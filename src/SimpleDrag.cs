using UnityEngine;
using Lean;

// This script allows you to drag the current GameObject while a finger is touching the screen
public class SimpleDrag : MonoBehaviour
{
	public LayerMask LayerMask = Physics.DefaultRaycastLayers;

	private LeanFinger draggingFinger;

	/// <summary>
	/// Subscribed only while enabled, so a disabled object receives no finger events.
	/// </summary>
	protected virtual void OnEnable()
	{
		// Hook events
		LeanTouch.OnFingerDown += OnFingerDown;
		LeanTouch.OnFingerUp   += OnFingerUp;
	}

	protected virtual void OnDisable()
	{
		// Unhook events
		LeanTouch.OnFingerDown -= OnFingerDown;
		LeanTouch.OnFingerUp   -= OnFingerUp;
	}

	protected virtual void LateUpdate()
	{
		// Update dragging finger
		if (draggingFinger != null)
		{
			// Move this GameObject by the screen delta
			LeanTouch.MoveObject(transform, draggingFinger.DeltaScreenPosition);
		}
	}

	/// <summary>
	/// A drag starts only if the ray's first hit within LayerMask is this object's own collider; a
	/// child's collider does not count. A second finger pressed on the object replaces the first.
	/// </summary>
	public void OnFingerDown(LeanFinger finger)
	{
		// Raycast information
		var ray = finger.GetRay();
		var hit = default(RaycastHit);

		// Was this finger pressed down on this GameObject?
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask) == true && hit.collider.gameObject == gameObject)
		{
			draggingFinger = finger;
		}
	}

	public void OnFingerUp(LeanFinger finger)
	{
		// Stop dragging if this finger is up
		if (finger == draggingFinger)
		{
			draggingFinger = null;
		}
	}
}
