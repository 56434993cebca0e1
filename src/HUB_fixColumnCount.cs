/*
 * Keeps a GridLayoutGroup's column count matched to how many cells fit across its parent's width,
 * recomputing whenever the size changes.
 */
using UnityEngine;
using UnityEngine.UI;
public class HUB_fixColumnCount : MonoBehaviour
{
    public GameObject parentObject;

    void Awake()
    {
        parentObject = gameObject.transform.parent.gameObject;
        RecalculateColumnConstraintCount();
    }

    void RecalculateColumnConstraintCount()
    {
        float parentWidth;
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        parentWidth = parentObject.GetComponent<RectTransform>().rect.width;
        float cellWidth = grid.cellSize.x + grid.spacing.x;
        // Floors, so a parent 1000 wide with 300-wide cells and 20 spacing gives 3 columns.
        int columnCount = Mathf.FloorToInt(parentWidth / cellWidth);
        grid.constraintCount = columnCount;
    }

    void OnRectTransformDimensionsChange()
    {
        RecalculateColumnConstraintCount();
    }
}
