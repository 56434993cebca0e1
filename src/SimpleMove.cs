using UnityEngine;
using Lean;

// This script allows you to move the current GameObject when a finger drags across the screen
public class SimpleMove : MonoBehaviour
{
	/// <summary>
	/// Moves on any drag anywhere on screen, every frame, with no hit test.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// Move this GameObject by the delta drag
		LeanTouch.MoveObject(transform, LeanTouch.DragDelta);
	}
}
