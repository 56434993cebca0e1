using UnityEngine;
public static class MethodExtensionForMonoBehaviourTransform
{
	/// <summary>
	/// Returns the existing component of type T, or adds one to the same GameObject.
	/// </summary>
	public static T GetOrAddComponent<T>(this Component child) where T : Component
	{
		T result = child.GetComponent<T>();
		if (result == null)
		{
			result = child.gameObject.AddComponent<T>();
		}
		
		return result;
	}
	
	/// <summary>
	/// The RectTransform of a UI object, or null when it has none.
	/// </summary>
	public static RectTransform rectTransform(this Component component)
	{
		return component.transform as RectTransform;
	}
}
