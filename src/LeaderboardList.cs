using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The high-score list of one table: a row per entry, best first, drawn when the panel opens and
/// again when GeneralData.ScoreUpdated broadcasts that the server's scores for it have arrived.
/// </summary>
public class LeaderboardList : MonoBehaviour
{
    public uint table;

    /// <summary>
    /// An inactive row in the list's scroll content; each entry gets a copy beside it.
    /// </summary>
    public leaderboardItem itemPrefab;

    private List<leaderboardItem> rows = new List<leaderboardItem>();

    private void OnEnable()
    {
        ScoreUpdateFromServer(table);
    }

    private void ScoreUpdateFromServer(uint topicID)
    {
        if (topicID != table)
            return;

        foreach (leaderboardItem row in rows)
            Destroy(row.gameObject);
        rows.Clear();

        List<LeaderboardScores.ScoreEntry> scores = Leaderboards.GetLeaderboardFromTopicID(table).scores;
        for (int i = 0; i < scores.Count; i++)
        {
            leaderboardItem row = Instantiate(itemPrefab);
            row.transform.SetParent(itemPrefab.transform.parent, false);
            row.gameObject.SetActive(true);
            row.Set(i, scores[i]);
            rows.Add(row);
        }
    }
}
