// Stands in for Unity UI Extensions' VRInputModule: the VR cursor's pointer, passed on to the event system.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	public static class VRInputModule
	{
		public static Vector3 cursorPosition;

		public static void PointerEnter(GameObject target)
		{
			EventSystem.current.SetSelectedGameObject(target);
		}

		public static void PointerExit(GameObject target)
		{
			if (EventSystem.current.currentSelectedGameObject == target)
				EventSystem.current.SetSelectedGameObject(null);
		}

		public static void PointerSubmit(GameObject target)
		{
			ExecuteEvents.Execute(target, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		}
	}
}
