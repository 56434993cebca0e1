/*
 * Builds the scrolling schedule from the week data. InitializeList, which runs once until Reset,
 * makes one day object per day of data and one ScheduleItem per course, numbering sessions in
 * creation order so each item keeps its own slot in the saved status array. It then picks a
 * nearest item, and LateUpdate eases the scroll content towards it until it is within 50 units.
 * Update returns to sign-in when logged out with checkSignIn set, and recomputes the content
 * height when flagged or when the screen size changes. It also adds a Hall of Fame entry to the
 * last day built once that day's last entry has started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using System;
public class ScheduleList : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently woken ScheduleList.
    /// </summary>
    public static ScheduleList Instance;
    public ScheduleDay dayPrefab;
    public ScrollRect scrollRect;
    RectTransform scrollContent;

    Vector2 screenSize;

    public List<ScheduleItem> scheduleItems = new List<ScheduleItem>();
    /// <summary>
    /// Target for LateUpdate's scrolling; it is cleared once reached and at the start of the search
    /// in InitializeList.
    /// </summary>
    ScheduleItem nearest;
    public GameObject results;

    void Awake()
    {
        Instance = this;
        scrollContent = scrollRect.content;
        dayPrefab.gameObject.SetActive(false);
        screenSize = new Vector2(Screen.width, Screen.height);
    }

    private void LateUpdate()
    {
        if (nearest)
            ScrollToObject(nearest.gameObject);
    }
    public bool checkSignIn;
    /// <summary>
    /// -1 asks Update to recompute the content height; SetContentHeight then stores the number of
    /// days it measured.
    /// </summary>
    int recordedChildCount = -1;
    void Update()
    {
        bool screenChanged = false;

        Vector2 screenSizeCurrent = new Vector2(Screen.width, Screen.height);
        if (screenSizeCurrent != screenSize)
        {
            screenChanged = true;
            screenSize = screenSizeCurrent;
        }


        // Going back to sign-in happens only when a sign-in panel exists; this list then hides
        // itself.
        if (!GeneralData.LoggedIn && checkSignIn)
        {
            // Return to sign in
            if (GeneralData.Instance.signInPanel != null)
            {
                GeneralData.Instance.signInPanel.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
        }

        // Adjust sized to allow for scrolling.
        if (recordedChildCount < 0 || screenChanged)
            SetContentHeight();

        ScheduleItem item = null;
        // newDay holds the last day created, so only that day's final entry is checked.
        if (newDay != null)
            if (newDay.scheduleItems != null && newDay.scheduleItems.Count > 0)
                item = newDay.scheduleItems[newDay.scheduleItems.Count - 1];

        if (item)
        {
            // The check is against the start, so the Hall of Fame entry is added as soon as the
            // last session begins; after that it is the last entry itself, which stops further
            // additions.
            if (item.name != "Hall of Fame" && item.CompareTime(item.dateTimeStart) > 0)
            {
                HallOfFame();
            }
        }
    }
    bool initialised = false;
    /// <summary>
    /// Only clears the flag; the old days are destroyed on the next InitializeList call.
    /// </summary>
    public void Reset()
    {
        initialised = false;
    }

    List<GameObject> list = new List<GameObject>();
    /// <summary>
    /// Running count across all days; each ScheduleItem.Set receives it as the item's saved status
    /// slot.
    /// </summary>
    int session;


    public void InitializeList()
    {
        if (!initialised )
        {
            initialised = true;
            // reset the session counter
            // this should be the only time that it gets reset
            session = 0;

            Panel_ReplayLevel panel = GetComponentInParent<Panel_ReplayLevel>();
            if (scrollRect)
            {
                // The content height is zeroed before rebuilding, and the -1 at the end makes
                // Update measure it again.
                Vector2 size = scrollRect.content.sizeDelta;
                size.y = 0;
                scrollRect.content.sizeDelta = size;
            }

            foreach (var item in list)
                Destroy(item.gameObject);
            list.Clear();
            scheduleItems.Clear();

            for (int i = 0; i < GameDataJSON_Data.data.dataWeek.days.Length; i++)
            {
                // Create a day

                GameObject day = InitializeNewItem(GameDataJSON_Data.data.dataWeek.days[i]);
                list.Add(day);
            }

            DebugReport();

            nearest = null;
            // First pass, in creation order: either a completed item that has not ended, or any
            // item that is between 15 minutes before its start and 15 minutes after its end; a
            // 10:00-11:00 session today qualifies from 09:45 to 11:15.
            foreach (var item in scheduleItems)
            {
                if (item.dataWeekItem.status == ScheduleItem.statusCompleted
                    && item.CompareTime(item.dateTimeEnd) < 0)
                {
                    nearest = item;
                    break;
                }
                else if (item.CompareTime(item.dateTimeEnd.Add(TimeSpan.FromMinutes(15))) < 0
                    && item.CompareTime(item.dateTimeStart.Subtract(TimeSpan.FromMinutes(15))) > 0)
                {
                    nearest = item;
                    break;
                }
            }
            // Fallback: the first item that has not started yet, including items on later days.
            if (nearest == null)
                foreach (var item in scheduleItems)
                {
                    if (item == null)
                        continue;
                    if (item.CompareTime(item.dateTimeEnd) < 0
                        && item.CompareTime(item.dateTimeStart) < 0)
                    {
                        nearest = item;
                        break;
                    }
                }

            // Triger the adjust of sizes.
            recordedChildCount = -1;
        }
    }

    public void SetContentHeight()
    {
        float height = 0;

        // Only active ScheduleDay objects are found, so hidden days add no height.
        var days = scrollRect.gameObject.GetComponentsInChildren<ScheduleDay>();
        foreach (var d in days)
            height += d.gameObject.transform.rectTransform().rect.height;

        var vlg = scrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
        if (vlg)
        {
            // With three days 400 high, spacing 20 and a viewport sizeDelta.y of 0, the height is
            // 1200 + 40 = 1240; the size is written only when the result is positive.
            height += vlg.spacing * (days.Length - 1);
        }
        height -= scrollRect.viewport.GetComponent<RectTransform>().sizeDelta.y;
        if (height > 0)
            scrollContent.sizeDelta = new Vector2(0, height);

        recordedChildCount = days.Length;
    }

    ScheduleDay newDay;
    /// <summary>
    /// Fills new copies of the day's scheduleItem template, adding speakers before Set; session++
    /// passes the current number to Set and then advances it.
    /// </summary>
    GameObject InitializeNewItem(DataWeekDay dataWeekDay)
    {
        newDay = Instantiate(dayPrefab);
        newDay.SetEntryProgress(dataWeekDay);
        newDay.transform.SetParent(scrollRect.content.transform, false);
        foreach (DataWeekCourse dataWeekItem in dataWeekDay.course)
        {
            ScheduleItem item = Instantiate(newDay.scheduleItem);
            if (dataWeekItem.speakers != null)
            {
                foreach (var speaker in dataWeekItem.speakers)
                {
                    item.AddSpeaker(speaker);
                }
            }
            item.Set(newDay, dataWeekItem, session++);
            scheduleItems.Add(item);
            newDay.scheduleItems.Add(item);
        }

        newDay.SortByTime();
        foreach (var entry in newDay.scheduleItems)
        {
            // Entries are parented after sorting, so their order under the day follows the sorted
            // list.
            entry.transform.SetParent(newDay.transform, false);
            UIShiny uiShiny = entry.GetComponentInChildren<UIShiny>(true);
            if (uiShiny)
            {
                // Spreads the shine over the loop; with loopDelay 2 and four entries, the offsets
                // are 0, 0.5, 1 and 1.5.
                uiShiny.offset = newDay.scheduleItems.IndexOf(entry) * uiShiny.loopDelay / newDay.scheduleItems.Count;
            }
        }

        newDay.gameObject.SetActive(true);
        return newDay.gameObject;
    }

    public void HallOfFame()
    {
        // The entry goes on the last day built, and its session index is its position in
        // scheduleItems; its new record carries only the name, which makes Set show the hallOfFame
        // object.
        ScheduleItem item = Instantiate(newDay.scheduleItem);
        scheduleItems.Add(item);
        DataWeekCourse dataWeekItem = new DataWeekCourse();
        dataWeekItem.name = "Hall of Fame";
        item.gameObject.SetActive(true);
        newDay.scheduleItems.Add(item);
        item.transform.SetParent(newDay.transform, false);
        item.Set(newDay, dataWeekItem, scheduleItems.Count - 1);
        recordedChildCount = -1;
    }

    public void ScrollToObject(GameObject go)
    {
        // Move scrollRect.content localPosition Y towards the object position with a swoop
        Vector3 pos = scrollContent.localPosition;
        // The target y cancels both the day's position within the content and the item's position
        // within its day.
        pos.y = -go.transform.parent.localPosition.y;
        pos.y -= go.transform.localPosition.y;
        // Each frame covers Time.deltaTime * 5 of the remaining distance, which is about 8% per
        // frame at 60 fps.
        scrollContent.localPosition = Vector2.Lerp(scrollContent.localPosition, pos, Time.deltaTime * 5);
        if (Vector2.Distance(scrollContent.localPosition, pos) < 50.0f)
            nearest = null;

        scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition,0f, 1f);
    }

    public void DebugReport()
    {
    }
}
