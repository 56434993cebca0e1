using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scroll view of ScrollItems whose content grows and shrinks with them.
/// </summary>
public class DynamicScrollView : MonoBehaviour
{
    public ScrollRect scrollRect;

    /// <summary>
    /// The content height becomes the rows' total height plus the spacing between them.
    /// </summary>
    public void SetContentHeight()
    {
        float height = 0;
        ScrollItem[] items = scrollRect.content.GetComponentsInChildren<ScrollItem>();
        foreach (ScrollItem item in items)
        {
            height += item.GetComponent<RectTransform>().rect.height;
        }
        VerticalLayoutGroup layout = scrollRect.content.GetComponent<VerticalLayoutGroup>();
        if (layout && items.Length > 1)
        {
            height += layout.spacing * (items.Length - 1);
        }
        Vector2 size = scrollRect.content.sizeDelta;
        size.y = height;
        scrollRect.content.sizeDelta = size;
    }
}
