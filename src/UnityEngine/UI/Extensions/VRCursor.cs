/*
 * Moves this object with the mouse, scaled per axis, and publishes its position to VRInputModule.
 * Trigger enter and exit become pointer enter and exit calls, and a left click becomes a submit on
 * the last entered collider.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour
	{
		public float xSens;
		public float ySens;

		private Collider currentCollider;

		private void Update()
		{
			Vector3 pos;
			pos.x = Input.mousePosition.x * this.xSens;
			// After scaling, y is shifted down one unit; z keeps the current depth.
			pos.y = Input.mousePosition.y * this.ySens - 1;
			pos.z = transform.position.z;

			this.transform.position = pos;

			VRInputModule.cursorPosition = transform.position;

			if (Input.GetMouseButtonDown(0) && currentCollider)
			{
				VRInputModule.PointerSubmit(currentCollider.gameObject);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			VRInputModule.PointerEnter(other.gameObject);
			currentCollider = other;
		}

		private void OnTriggerExit(Collider other)
		{
			VRInputModule.PointerExit(other.gameObject);
			// Any exit clears the tracked collider, so clicks do nothing until the next enter.
			currentCollider = null;
		}
	}

}
