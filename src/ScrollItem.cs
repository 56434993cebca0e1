/*
 * A list entry that labels itself with its object name and can remove itself, then asks its scroll
 * view to recompute the content height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItem : MonoBehaviour
{
	[Header("Resferences")]
	public Text indexText;
	public DynamicScrollView dynamicScrollView;

	//================================
	// UnityEngine Functions
	//================================
	void OnEnable()
	{
		indexText.text = transform.name;
	}

	public void OnRemoveMe()
	{
		// DestroyImmediate takes the object out of the hierarchy before SetContentHeight runs.
		GameObject.DestroyImmediate(gameObject);
		dynamicScrollView.SetContentHeight();
	}
}
