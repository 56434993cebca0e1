/*
 * Builds a scrolling list of topic progress entries from the score data each time the object is
 * enabled, and keeps the scroll content's height in step with those entries. OnEnable first shows
 * the pass or fail texts, then InitializeList destroys the old entries, creates one copy of the
 * item prefab per valid topic and collects each entry's first text. Update recomputes the content
 * height through SetContentHeight when the child count, the screen size or the -1 reset flag calls
 * for it. Each frame it may also hand over to the sign-in panel, and it sets the collected texts
 * to one shared font size.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This will manage a list of items
/// </summary>
public class ProgressItemList : MonoBehaviour
{
    /// <summary>
    /// Template for entries. Awake deactivates it so the template itself never shows, and each
    /// clone is activated in InitializeNewItem.
    /// </summary>
    public GameObject itemPrefab;   // prefab of the item
    public GameObject continueButton;
    public SelectableHandler selectableHandler; // manages the selection of entries

    public GridLayoutGroup gridLayout;
    public ScrollRect scrollRect;   // used for calculating the height
    RectTransform scrollContent;
    /// <summary>
    /// Last screen size seen, compared in Update to detect a resize.
    /// </summary>
    Vector2 ScreenSize;
    public int widthReduction;

    public bool scrollWholeList = true;
    public bool checkSignIn = false;
    public RectTransform scrollWindow;

    public TextMeshProUGUI SucessText;
    public TextMeshProUGUI FailedText;
    public TextMeshProUGUI ButtonSucessText;
    public TextMeshProUGUI ButtonFailedText;

    /// <summary>
    /// Child count at the last height calculation. -1 forces a recalculation on the next Update,
    /// and InitializeList sets it back to -1.
    /// </summary>
    int recordedChildCount = -1;
    public bool allowFontMinimize = true;

    /// <summary>
    /// First TextMeshProUGUI of each created entry: the set whose sizes FontMinimimize makes equal.
    /// </summary>
    List<TextMeshProUGUI> topicTextList = new List<TextMeshProUGUI>();

    /// <summary>
    /// Data initialisation
    /// </summary>
    void Awake()
    {
        // Removes entries left under the grid or scroll view before the first build.
        ClearOldElement();
        scrollContent = scrollRect.content;
        itemPrefab.SetActive(false);        // sets the item prefab inactive on startup

        // Recorded here so the first Update does not see a change.
        ScreenSize = new Vector2(Screen.width, Screen.height);
    }

    void OnEnable()
    {
        
        SetUpForPassFail();

        InitializeList();
    }

    // used for setting the height of the content window that contains the entries
    void Update()
    {
        // Set when the screen size has changed since the last frame, which forces a height
        // recalculation.
        bool bResetListSize = false;
        Vector2 newScreenSize = new Vector2(Screen.width, Screen.height);
        if(newScreenSize != ScreenSize)
        {
            bResetListSize = true;
            ScreenSize = newScreenSize;
        }

        // When checkSignIn is on and the player is not logged in, the sign-in panel is shown and
        // this object deactivates itself, which stops these Updates.
        if(GeneralData.LoggedIn == false)
        {
            if(checkSignIn)
            {
                if(GeneralData.Instance.signInPanel != null)
                {
                    GeneralData.Instance.signInPanel.gameObject.SetActive(true);
                    gameObject.SetActive(false);
                }
            }
        }


        // With a grid, any difference from the recorded count triggers a recalculation, and -1
        // never matches a real count. Without a grid, only the -1 flag or a resize does.
        if (gridLayout && gridLayout.transform.childCount != recordedChildCount)
        {
            SetContentHeight();
        }else if(recordedChildCount < 0 || (bResetListSize == true))
        {
            SetContentHeight();
        }

        FontMinimimize();
    }

    void FontMinimimize()
    {
        if (allowFontMinimize == true)
        {        //  work out the lowest font of all of the scores to set the minimum text size
            // Example: three texts auto-size to 24, 18 and 20. lowestSize ends at 18, and all
            // three are fixed at 18 with auto sizing off.
            float lowestSize = float.PositiveInfinity;

            for (int i = 0; i < topicTextList.Count; i++)
            {
                // Turning auto sizing on and forcing a mesh update makes each text compute a size
                // that fits before the sizes are compared.
                topicTextList[i].enableAutoSizing = true;
                topicTextList[i].fontSize = lowestSize;
                topicTextList[i].ForceMeshUpdate();
            }

            for (int i = 0; i < topicTextList.Count; i++)
            {
                if (topicTextList[i].fontSize < lowestSize)
                    lowestSize = topicTextList[i].fontSize;
            }

            for (int i = 0; i < topicTextList.Count; i++)
            {
                // Auto sizing is turned off so the shared size holds until the next frame repeats
                // the process.
                topicTextList[i].enableAutoSizing = false;
                topicTextList[i].fontSize = lowestSize;
            }
        }
    }

    /// <summary>
    /// The success and failed texts must be assigned. The two button texts are optional and checked
    /// for null.
    /// </summary>
    private void SetUpForPassFail()
    {
        if(ComplianceGame.HasPlayerPassedAllTopics() == true)
        {
            SucessText.enabled = true;
            FailedText.enabled = false;
            if(ButtonFailedText != null)
                ButtonFailedText.enabled = false;
            if(ButtonSucessText != null)
                ButtonSucessText.enabled = true;

        }else
        {
            SucessText.enabled = false;
            FailedText.enabled = true;

            if(ButtonSucessText != null)
                ButtonSucessText.enabled = false;
            if(ButtonFailedText != null)
                ButtonFailedText.enabled = true;
        }
    }

    /// <summary>
    /// Entry objects created by the last InitializeList.
    /// </summary>
    private List<GameObject> list = new List<GameObject>();

    private void ClearOldElement()
    {
        if(gridLayout)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same while
            // this loop indexes the children.
            for (int i = 0; i < gridLayout.transform.childCount; i++)
            {
                GameObject.Destroy(gridLayout.transform.GetChild(i).gameObject);
            }
        }else
        {
            // Without a grid, every DummyListItem under the scroll rect is removed, inactive ones
            // included, except one on the scroll rect's own object.
            DummyListItem[] objects = scrollRect.gameObject.GetComponentsInChildren<DummyListItem>(true);

            foreach (DummyListItem obj in objects)
            {
                if (obj.gameObject == scrollRect.gameObject)
                    continue;

                GameObject.Destroy(obj.gameObject);
            }
        }
    }

    /// <summary>
    /// Uses GeneralData.Instance data to populate list
    /// </summary>
    private void InitializeList()
    {
        Panel_ReplayLevel parentPanel = GetComponentInParent<Panel_ReplayLevel>();


        if (scrollRect)
        {
            // The content height is collapsed to zero before rebuilding. SetContentHeight sets it
            // again on the next Update.
            Vector2 size = scrollRect.content.sizeDelta;
            size.y = 0; 
            scrollRect.content.sizeDelta = size;
        }
            

        ClearOldElement();
        list.Clear();
        topicTextList.Clear();

        // Invalid topics are skipped but still use up their i+1, so names and positions can jump:
        // "Item 1" may be followed by "Item 3".
        for (int i = 0; i < GeneralData.GetScoreDataEntryLength(); ++i)
        {
            uint topicID = GeneralData.ScoreEntry_GetScoreEntryTopicID(i);

            if(ComplianceGame.IsTopicValid(topicID) == false)
            {
                continue;
            }


            GameObject obj = InitializeNewItem(("Item " + (i+1)), i+1, topicID, 
                                               GeneralData.GetScoreEntryTopic(i), 
                                               GeneralData.GetScoreEntryStars(i), 
                                               GeneralData.ScoreEntry_GetTotalScore(i),
                                               GeneralData.ScoreEntry_GetTime(i),
                                               GeneralData.ScoreEntry_IsPassed(i),
                                               GeneralData.ScoreEntry_HasStarted(i),  
                                               parentPanel); 
            


            list.Add(obj);
            // Only the first text in each entry takes part in font equalising.
            TextMeshProUGUI tmp = obj.GetComponentInChildren<TextMeshProUGUI>();
            if (tmp != null)
                topicTextList.Add(tmp);
        }

        // This will work out which item it should jump to
        uint rememberedTopicID = ComplianceGame.GetRemeberedTopicID();

        if(rememberedTopicID >= list.Count)
            rememberedTopicID = 0;

        OnTab();
        // Makes the next Update recalculate the height for the new entries.
        recordedChildCount = -1;
    }

    /// <summary>
    /// This will set the height of the scroll view so that it will allow scrolling 
    /// </summary>
    public void SetContentHeight()
    {

        if (gridLayout)
        {
            float height;

            if (scrollWholeList == true)
            {
                // Example: 4 children with cell height 100 and spacing 10 give 4*100 + 3*10 = 430.
                // With scrollWholeList false the height is 215. With zero children the result is
                // minus one spacing.
                height = (gridLayout.transform.childCount * gridLayout.cellSize.y) +
                                                   ((gridLayout.transform.childCount - 1) * gridLayout.spacing.y);
            }else
            {
                height = ((gridLayout.transform.childCount * gridLayout.cellSize.y) +
                                                  ((gridLayout.transform.childCount - 1) * gridLayout.spacing.y))/2;
            }

            Debug.Log("Scroll height is " + height);
            // Only the height is set. The width part of sizeDelta is zero.
            scrollContent.sizeDelta = new Vector2(0, height);
            recordedChildCount = gridLayout.transform.childCount;

        }else
        {
            float fSize = 0;

            DummyListItem[] objects = scrollRect.gameObject.GetComponentsInChildren<DummyListItem>(true);

            foreach (DummyListItem obj in objects)
            {
                if (obj.gameObject == scrollRect.gameObject)
                    continue;

                // Adds up the rect height of every DummyListItem, inactive ones included.
                fSize += obj.gameObject.transform.rectTransform().rect.height;
            }

            VerticalLayoutGroup layout = scrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
            if(layout)
            {
                // With a vertical layout, one spacing is added per item and then 1 is subtracted.
                fSize += layout.spacing * objects.Length;
                fSize -= 1;
            }

            // The viewport's sizeDelta.y is subtracted. Example: items totalling 600 with 400 here
            // leave 200. A result of zero or less leaves the content size unchanged.
            fSize -= scrollRect.viewport.GetComponent<RectTransform>().sizeDelta.y;

            if(fSize > 0)
                scrollContent.sizeDelta = new Vector2(0, fSize);

            // Records the item count so Update can tell when it changes.
            recordedChildCount = objects.Length;
        }
    }

    private GameObject InitializeNewItem(string gameObjectName, int position, uint topicID, string topicName, int numStars, int nScore, float fTime, bool bPassed = false, bool bStarted = true, Panel_ReplayLevel parentPanel = null)
    {
        GameObject obj = Instantiate(itemPrefab);
        obj.name = gameObjectName;

        // Passing false keeps the prefab's local layout values under the content. The scale is
        // then reset to one.
        obj.transform.SetParent(scrollRect.content.transform, false);
        obj.transform.localScale = Vector3.one;

        // The search includes inactive objects because the clone starts inactive, copied from the
        // deactivated prefab.
        ProgressItem prog = obj.GetComponentInChildren<ProgressItem>(true);

        // set its values
        prog.SetEntryProgress(topicID, topicName, numStars, nScore, fTime, bPassed, bStarted);

        //tell the windew it has a parent panel
        prog.SetParentPanel(parentPanel);

        obj.SetActive(true);

        TextMeshProUGUI [] txt = obj.GetComponentsInChildren<TextMeshProUGUI>(true);
        foreach(TextMeshProUGUI t in txt)
        {
            // Auto sizing starts off on every text. FontMinimimize turns it on only briefly for
            // the collected texts.
            t.enableAutoSizing = false;
        }

        return obj;
    }

    public void ScrollToObject(GameObject go)
    {
    }

    public void OnTab()
    {
    }

    public void OnItemTab()
    {

    }
}
