// Stands in for Lean Touch's LeanFinger: one finger on the screen and its recorded positions.
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	public class LeanFinger
	{
		public int Index;
		public Vector2 ScreenPosition;
		public Vector2 DeltaScreenPosition;
		public List<LeanSnapshot> Snapshots = new List<LeanSnapshot>();

		// Screen pixels are world units (see LeanTouch.MoveObject), so the ray runs straight into the screen.
		public Ray GetRay()
		{
			return new Ray(new Vector3(ScreenPosition.x, ScreenPosition.y, 0f), new Vector3(0f, 0f, 1f));
		}
	}
}
