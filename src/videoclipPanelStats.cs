using System;

/// <summary>
/// Video viewing statistics, queued for ServerDataSender.
/// </summary>
[Serializable]
public class videoclipPanelStats : DataListObject
{
}
