// Stands in for Lean Touch's LeanSnapshot: where a finger was at one moment.
using UnityEngine;

namespace Lean
{
	public class LeanSnapshot
	{
		public Vector2 ScreenPosition;

		// Screen pixels are world units (see LeanTouch.MoveObject); distance is the depth into the screen.
		public Vector3 GetWorldPosition(float distance)
		{
			return new Vector3(ScreenPosition.x, ScreenPosition.y, distance);
		}
	}
}
