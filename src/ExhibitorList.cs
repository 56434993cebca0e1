/*
 * Builds one ExhibitorItem row per exhibitor in the week's data under the scroll content and keeps
 * the content height in step with the rows and the screen size. InitializeList runs once until
 * Reset clears its flag. It destroys the old rows, adds fresh clones of the template and sets
 * recordedChildCount to -1 so the next Update calls SetContentHeight. Update also checks sign-in
 * every frame and watches for screen resizes. While nearest is set, LateUpdate eases the content
 * toward that object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RENSANOR;
using Coffee.UIExtensions;

/// <summary>
/// Builds the scrolling exhibitor list once per Reset and sizes its content from the rows.
/// </summary>
public class ExhibitorList : MonoBehaviour
{
    public static ExhibitorList Instance;

    public ExhibitorItem dayPrefab;
   
    public ScrollRect scrollRect;
    RectTransform scrollContent;
    Vector2 screenSize;

    List<GameObject> list = new List<GameObject>();
    public List<ExhibitorItem> scheduleItems = new List<ExhibitorItem>();

    ScheduleItem nearest;

    int recordedChildCount = -1;

    public bool checkSignIn;
    
    void Awake()
    {
        Instance = this;
        scrollContent = scrollRect.content;
        // The template row stays hidden; each clone is made visible in InitializeNewItem.
        dayPrefab.gameObject.SetActive(false);

        screenSize = new Vector2(Screen.width, Screen.height);
    }

    void OnEnable()
    {

    }

    void LateUpdate()
    {
        if(nearest)
        {
            ScrollToObject(nearest.gameObject);
        }
    }

    void Update()
    {
        bool changed = false; 
        Vector2 newScreenSize = new Vector2(Screen.width, Screen.height);
        if(newScreenSize != screenSize){
            changed = true;
            screenSize = newScreenSize;
        }

        // When the user is not logged in, this runs every frame. It shows the sign-in panel and
        // deactivates this object, which stops Update until the object is enabled again.
        if (!GeneralData.LoggedIn && checkSignIn && GeneralData.Instance.signInPanel != null) {
            GeneralData.Instance.signInPanel.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        // Height is recomputed on first run after a rebuild and whenever the screen size changes.
        if (recordedChildCount < 0 || changed)
        {
            SetContentHeight();
        }
    }
    public void Reset()
    {
        initialised = false;
    }
    bool initialised = false;
    public void InitializeList()
    {
        // Further calls do nothing until Reset, so the rows are not rebuilt on every call.
        if (initialised) return;
        initialised = true;
      

        Panel_ReplayLevel l = this.GetComponentInParent<Panel_ReplayLevel>();
     

        if (scrollRect)
        { 
            // Starts the rebuild from zero height; SetContentHeight sets the real value later.
            scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 0);
        }

        foreach (GameObject g in list) Destroy(g.gameObject);
        list.Clear();
        scheduleItems.Clear();

      

        if (GameDataJSON_Data.data.dataWeek != null)
        {
            if ((GameDataJSON_Data.data.dataWeek.exhibitors != null))
            {
                for (int loop = 0; loop < GameDataJSON_Data.data.dataWeek.exhibitors.Length; loop++)
                {
                    GameObject go = InitializeNewItem(GameDataJSON_Data.data.dataWeek.exhibitors[loop], loop);
                    list.Add(go);

                    foreach (UIShiny shiny in go.GetComponentsInChildren<UIShiny>(true))
                    {
                        // Staggers the shine effect evenly along the list, e.g. 4 rows with
                        // loopDelay 2 give offsets 0, 0.5, 1 and 1.5.
                        shiny.offset = loop * shiny.loopDelay / GameDataJSON_Data.data.dataWeek.exhibitors.Length;
                    }
                }
                // Forces SetContentHeight on the next Update, once the new rows exist.
                recordedChildCount = -1;
            }
            DebugReport();
        }
    }


    public void SetContentHeight()
    {
        float height = 0;
        // Only active rows are found, so the hidden template is not counted if it sits under the
        // scroll rect.
        ExhibitorItem[] items = scrollRect.gameObject.GetComponentsInChildren<ExhibitorItem>();
        foreach (ExhibitorItem ex in items)
        {
            height += ex.gameObject.transform.rectTransform().rect.height;
        }
        VerticalLayoutGroup layout = scrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
        if (layout)
        {
            // Adds one spacing per gap between rows. For example, 3 rows 100 high with spacing 10
            // give 320. With no rows this subtracts one spacing.
            height += layout.spacing * (items.Length - 1);
        }

        // Content height is total rows plus spacing minus the viewport height, and is left
        // unchanged when that is not positive.
        height -= scrollRect.viewport.GetComponent<RectTransform>().sizeDelta.y;

        if (height > 0)
        {
            // A width of 0 here leaves the content's width to its anchors.
            scrollContent.sizeDelta = new Vector2(0, height);
        }

        recordedChildCount = items.Length;
    }

    GameObject InitializeNewItem(Exhibitor exhibitor, int index)
    {
        ExhibitorItem exhibitItem = Instantiate<ExhibitorItem>(dayPrefab);
        exhibitItem.SetEntryProgress(exhibitor, index);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        exhibitItem.transform.SetParent(scrollRect.content.transform, false);
        exhibitItem.gameObject.SetActive(true);
        
    
        return exhibitItem.gameObject;
    }

    public void ScrollToObject(GameObject go)
    {
        Vector3 targetPosition = scrollContent.localPosition;
        // The target y is the negated sum of the row's local y and its parent's local y.
        targetPosition.y = -go.transform.parent.localPosition.y;
        targetPosition.y -= go.transform.localPosition.y;
        // Moves a fifth of the way per second of frame time toward the target and stops tracking
        // once within 50 units.
        scrollContent.localPosition = Vector2.Lerp(scrollContent.localPosition, targetPosition, Time.deltaTime * 5);

        if (Vector2.Distance(scrollContent.localPosition, targetPosition) < 50) nearest = null;

        // Keeps the scroll rect's normalized position within 0..1 after the content was moved
        // directly.
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0, 1);
    }

    public void DebugReport()
    {
    }
}
