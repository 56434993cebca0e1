// Stands in for Unity UI Extensions' UIScrollToSelectionXY: scrolls the ScrollRect on its object to the selected item.
namespace UnityEngine.UI.Extensions
{
	public class UIScrollToSelectionXY : MonoBehaviour
	{
		// The item is found by its place among the content's children: the first is at the top, the last at the bottom.
		public void SetSelectedObject(GameObject selection)
		{
			var scrollRect = GetComponent<ScrollRect>();
			if (scrollRect == null || scrollRect.content == null || selection == null)
				return;
			var item = selection.transform;
			while (item != null && item.parent != scrollRect.content)
				item = item.parent;
			int count = scrollRect.content.childCount;
			for (int i = 0; i < count; i++)
			{
				if (scrollRect.content.GetChild(i) == item)
					scrollRect.verticalNormalizedPosition = count > 1 ? 1f - (float)i / (count - 1) : 1f;
			}
		}
	}
}
