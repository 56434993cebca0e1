/// <summary>
/// Finds a course build in the hub's product catalogue (HUB_panelDataLookup.data).
/// </summary>
public static class BuildInfoHelper
{
    /// <summary>
    /// Returns the first catalogue entry of this type and product code, or null when there is
    /// none. The product name is the entry's course text.
    /// </summary>
    public static BuildInfo FindFromType(APPTYPE type, string productCode)
    {
        foreach (HUB_PanelDataItem item in HUB_panelDataLookup.data)
        {
            if (item.type == type && item.productCodeCode == productCode)
            {
                return new BuildInfo { productName = item.courseText, productCodeCode = item.productCodeCode };
            }
        }
        return null;
    }
}
