/// <summary>
/// One course build the hub can launch: its product code (the folder) and product name.
/// </summary>
public class BuildInfo
{
    public string productName;
    public string productCodeCode;
}
