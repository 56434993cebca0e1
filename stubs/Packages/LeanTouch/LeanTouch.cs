// Stands in for Lean Touch's LeanTouch: no touch input exists here, so there are no fingers and every gesture is at rest.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	public static class LeanTouch
	{
		public static event Action<LeanFinger> OnFingerDown;
		public static event Action<LeanFinger> OnFingerUp;

		public static List<LeanFinger> Fingers = new List<LeanFinger>();

		public static Vector2 DragDelta { get { return Vector2.zero; } }
		public static float PinchScale { get { return 1f; } }
		public static float TwistDegrees { get { return 0f; } }

		public static Vector2 GetCenterOfFingers() { return Vector2.zero; }

		// Screen pixels are taken as world units, as on a screen-space canvas.
		public static void MoveObject(Transform transform, Vector2 screenDelta)
		{
			var position = transform.position;
			position.x += screenDelta.x;
			position.y += screenDelta.y;
			transform.position = position;
		}

		// Turns the object about the view (z) axis.
		public static void RotateObject(Transform transform, float degrees)
		{
			var q = transform.localRotation;
			float s = MathF.Sin(degrees * MathF.PI / 360f), c = MathF.Cos(degrees * MathF.PI / 360f);
			var r = q;
			r.x = c * q.x + s * q.y;
			r.y = c * q.y - s * q.x;
			r.z = c * q.z + s * q.w;
			r.w = c * q.w - s * q.z;
			transform.localRotation = r;
		}

		public static void ScaleObject(Transform transform, float scale)
		{
			var size = transform.localScale;
			size.x *= scale;
			size.y *= scale;
			size.z *= scale;
			transform.localScale = size;
		}

		// As RotateObject, and the position swings about the screen point.
		public static void RotateObjectRelative(Transform transform, float degrees, Vector2 referencePoint)
		{
			var position = transform.position;
			float dx = position.x - referencePoint.x, dy = position.y - referencePoint.y;
			float s = MathF.Sin(degrees * MathF.PI / 180f), c = MathF.Cos(degrees * MathF.PI / 180f);
			position.x = referencePoint.x + dx * c - dy * s;
			position.y = referencePoint.y + dx * s + dy * c;
			transform.position = position;
			RotateObject(transform, degrees);
		}

		// As ScaleObject, and the position moves away from (or toward) the screen point.
		public static void ScaleObjectRelative(Transform transform, float scale, Vector2 referencePoint)
		{
			var position = transform.position;
			position.x = referencePoint.x + (position.x - referencePoint.x) * scale;
			position.y = referencePoint.y + (position.y - referencePoint.y) * scale;
			transform.position = position;
			ScaleObject(transform, scale);
		}
	}
}
