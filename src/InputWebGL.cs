/*
 * Adds keyboard handling and selection events to a UI element. While it is selected, Return or
 * keypad Enter fires onEnter, and Tab fires onTab or moves the selection. LateUpdate records the
 * selected object, so Update acts on the selection from the previous frame. Select, deselect and
 * pointer-click callbacks forward to UnityEvents, and helper methods select other objects, press
 * buttons or tint an avatar mask.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;


public class InputWebGL : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    public bool useTab = true;
    public UnityEvent onEnable;
    public UnityEvent[] onTab;
    public UnityEvent onEnter;
    public UnityEvent onSelect;
    public UnityEvent onDeselect;
    public UnityEvent onPointerClick;

    /// <summary>
    /// Selected object as of the last LateUpdate; Update compares it with this object and clears it
    /// after the Tab check when useTab is on.
    /// </summary>
    GameObject currentSelectedGameObject = null;

    BaseEventData eventData;

    public UIScrollToSelectionXY uiAutoScroll;

    private PointerEventData pointerEventData;

    void OnEnable()
    {
        if (onEnable != null)
        {
            onEnable.Invoke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Key handling needs this object to have been selected last frame and onEnable to be
        // non-null.
        if (currentSelectedGameObject == gameObject && onEnable != null)
        {
            // For some reason the keypad enter doesn't work 
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onEnter.Invoke();
            }

            if (useTab)
            {
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    // Shift+Tab uses onTab[1] only when at least two handlers exist; with one
                    // handler, both Tab and Shift+Tab run onTab[0].
                    if ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && onTab.Length > 1)
                    {
                        onTab[1].Invoke();
                    }
                    else if (onTab.Length > 0)
                    {
                        onTab[0].Invoke();
                    }
                    else
                    {
                        // With no handlers, Tab follows the navigation of the current Selectable:
                        // up with Shift, down without.
                        Selectable nextSelectable;
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            nextSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>()
                                .FindSelectableOnUp();
                        }
                        else
                        {
                            nextSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>()
                                .FindSelectableOnDown();
                        }

                        // At the edge of navigation nothing is found, and the selection stays
                        // where it is.
                        if (nextSelectable != null)
                        {
                            EventSystem.current.SetSelectedGameObject(nextSelectable.gameObject,
                                new BaseEventData(EventSystem.current));
                        }
                    }
                }

                currentSelectedGameObject = null;
            }
        }
    }

    void LateUpdate()
    {
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
    }

    public void SetCurrent(GameObject go)
    {
        InputField inputField = go.GetComponent<InputField>();
        EventSystem.current.SetSelectedGameObject(go, new BaseEventData(EventSystem.current));
        // An InputField also gets a synthetic click, which activates it for typing as a real click
        // would.
        if (inputField != null)
        {
            inputField.OnPointerClick(new PointerEventData(EventSystem.current)); //this sets it and eventually calls the 
                                                                            // gameObject.GetComponent<InputWebGL>().onSelect.Invoke();
        }
    }

    public void Button(Button button)
    {
        // With a button passed, that button is clicked; with null, this object's own Button is
        // selected instead of clicked.
        if (button)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }
        else
        {
            gameObject.GetComponent<Button>().OnSelect(
                new PointerEventData(EventSystem.current) as BaseEventData); //this sets it and eventually calls the
                                                                             // gameObject.GetComponent<InputWebGL>().onSelect.Invoke();
        }
    }

    //call ourselves on select so we know if we've been selected
    public void OnSelect(BaseEventData eventData)
    {
        // Only navigation events, which arrive as AxisEventData, scroll the view; pointer
        // selections don't.
        if ((eventData.GetType() == typeof(AxisEventData)) && uiAutoScroll)
        {
            uiAutoScroll?.SetSelectedObject(gameObject);
        }
        if (onSelect != null)
        {
            onSelect.Invoke();
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (onDeselect != null)
        {
            onDeselect.Invoke();
        }
    }

    public void SetMaskSelected()
    {
        GetComponentInParent<ChooseAvatar>().OnSelect(eventData);
        // Tints the nearest parent Mask's Image grey; SetMaskDeselected restores white.
        GetComponentInParent<Mask>().gameObject.GetComponent<Image>().color = Color.grey;
    }

    public void SetMaskDeselected()
    {
        GetComponentInParent<Mask>().gameObject.GetComponent<Image>().color = Color.white;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick != null)
        {
            // The click is stored so OnEqualityPointerClick can later select the object that
            // received the press.
            pointerEventData = eventData;
            if (pointerEventData != null)
            {
                onPointerClick.Invoke();
            }
        }
    }

    public void OnEqualityPointerClick()
    {
        // Does nothing until at least one click has been recorded.
        if (pointerEventData != null)
        {
            EventSystem.current.SetSelectedGameObject(pointerEventData.pointerPress);
        }
    }
}
