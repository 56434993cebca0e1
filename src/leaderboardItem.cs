using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a high-score list; also the score text for the score counters, round results and
/// rival markers.
/// </summary>
public class leaderboardItem : MonoBehaviour
{
    public TextMeshProUGUI rank;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI score;
    public Image avatar;
    /// <summary>
    /// Shown on the player's own row only.
    /// </summary>
    public GameObject me;

    /// <summary>
    /// position counts from 0 at the top of the list.
    /// </summary>
    public void Set(int position, LeaderboardScores.ScoreEntry entry)
    {
        rank.text = (position + 1).ToString();
        playerName.text = entry.name;
        score.text = GetStringFromScore(entry.score);
        avatar.sprite = AvatarNameMapping.Instance.FindSpriteFromName(entry.avatarName);
        me.SetActive(entry.public_id == GeneralData.Public_id);
    }

    /// <summary>
    /// The score as a plain number, so zero shows as "0" and a negative score keeps its sign. The
    /// second argument is accepted and not used.
    /// </summary>
    public static string GetStringFromScore(int score, float x = 0f)
    {
        return score.ToString();
    }
}
