using TMPro;
using UnityEngine;

/// <summary>
/// One topic row of the replay list: its name, stars and score.
/// </summary>
public class ProgressItem : MonoBehaviour
{
    public TextMeshProUGUI topicName;
    public TextMeshProUGUI stars;
    public TextMeshProUGUI score;

    public void SetEntryProgress(uint topicID, string name, int stars, int score, float time, bool passed, bool started)
    {
        topicName.text = name;
        this.stars.text = stars.ToString();
        this.score.text = leaderboardItem.GetStringFromScore(score);
    }

    public void SetParentPanel(Panel_ReplayLevel parentPanel)
    {
    }
}
