using TMPro;
using UnityEngine;

/// <summary>
/// Shows the schedule session the player tapped; its parent panel is opened by Continue_Welcome.
/// </summary>
public class BeaconConnect : MonoBehaviour
{
    public TextMeshProUGUI courseName;
    public TextMeshProUGUI courseTime;
    public TextMeshProUGUI courseLocation;
    public TextMeshProUGUI infoText;

    /// <summary>
    /// A null item is the quick registration, which has no session to show.
    /// </summary>
    public void Set(ScheduleItem scheduleItem)
    {
        DataWeekCourse course = scheduleItem != null ? scheduleItem.dataWeekItem : null;
        courseName.text = course != null ? course.name : string.Empty;
        courseTime.text = course != null ? scheduleItem.courseTime.text : string.Empty;
        courseLocation.text = course != null ? course.location : string.Empty;
        infoText.text = course != null ? course.infoText : string.Empty;
    }
}
