/*
 * Holds one day column of a schedule. It labels the column from the date parsed out of the
 * supplied data and keeps a list of schedule items that can be put in start-time order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

public class ScheduleDay : MonoBehaviour
{
    public TextMeshProUGUI dayText;
    public ScheduleItem scheduleItem;

    public List<ScheduleItem> scheduleItems = new List<ScheduleItem>();
    public DateTime dateTime;
    public DataWeekDay dataWeekDay { get; private set; }

    List<string> dow = new List<string>() { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

    /// <summary>
    /// A bubble sort that restarts from the front after every swap, ordering by dateTimeStart
    /// ascending. Equal start times are never swapped, so they keep their order. Starts 10, 9, 8 go
    /// to 9,10,8, then 9,8,10, then 8,9,10, and a pass with no swap ends it. Empty and single-item
    /// lists finish at once.
    /// </summary>
    public void SortByTime()
    {
        bool done = false;
        while (!done)
        {
            done = true;
            for (int i = 0; i < scheduleItems.Count - 1; i++)
            {
                if (scheduleItems[i].dateTimeStart > scheduleItems[i + 1].dateTimeStart)
                {
                    ScheduleItem swap = scheduleItems[i];
                    scheduleItems[i] = scheduleItems[i + 1];
                    scheduleItems[i + 1] = swap;
                    done = false;
                    break;
                }
            }
        }
    }




    public void SetEntryProgress(DataWeekDay dataWeekDay)
    {
        // Stored before parsing, so dataWeekDay is kept even when the date cannot be read.
        this.dataWeekDay = dataWeekDay;
        try
        {
            // day must match the round-trip "O" pattern exactly. If it does not, the exception is
            // logged and the label, object name, scale and template hiding below are all skipped.
            dateTime = DateTime.ParseExact(dataWeekDay.day, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // DayOfWeek.ToString gives the English day name, which also becomes the GameObject
            // name.
            dayText.text = dateTime.DayOfWeek.ToString();
            this.gameObject.name = dayText.text;
            this.transform.localScale = Vector3.one;

            scheduleItem.gameObject.SetActive(false);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

    }

}
