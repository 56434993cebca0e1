/*
 * Declares selection and pointer-click members with inspector settings and events, but every
 * method body is empty except GetSelectable, which returns null. OnApplicationFocus and Find
 * forward to OnEnable, which does nothing, and onInitial and onPointerClick are never invoked
 * here.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableHandler : MonoBehaviour, IPointerClickHandler
{
	[Header("References")]
	public Selectable defaulSelectable;
	public bool includeScroll;
	public bool ignoreTab = false;
	public UnityEvent onInitial;
	public UnityEvent onPointerClick;

	//================================
	// PUBLIC FUNCTIONS
	//================================

	private void OnApplicationFocus(bool hasFocus)
	{
		// Regaining focus reruns OnEnable, so anything OnEnable does also runs after focus
		// returns.
		if (hasFocus)
			OnEnable();
	}

	void Awake()
	{
	}
	/// <summary>
	/// The from argument is not read.
	/// </summary>
	public void Find(string from = "")
	{
		OnEnable();
	}
	void OnDisable()
	{
	}

	public void OnEnable()
	{
	}

	public void OnGUI()
	{
	}
	void Tab()
	{
	}

	public void FixedUpdate()
	{
	}
	public GameObject GetSelectable()
	{
		return null;
	}
	public void SetSelectable(GameObject selectable)
	{
	}
	public void SetSelectable(Selectable selectable)
	{
	}

	void Select(GameObject go, bool click = false)
	{
	}

	//================================
	// UnityEngine Overriders
	//================================
	public void OnPointerClick(PointerEventData eventData)
	{
	}	
}
