// Stands in for Unity UI Extensions' ReadOnly attribute: marks a field the inspector shows but does not let one edit.
namespace UnityEngine.UI.Extensions
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class ReadOnlyAttribute : System.Attribute { }
}
