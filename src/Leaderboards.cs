using System.Collections.Generic;

/// <summary>
/// The leaderboards by topic ID; 0, 1 and 2 are the global tables. The boards are asked from the
/// server through LeaderboardScores and kept in PlayerPrefs between sessions.
/// </summary>
public static class Leaderboards
{
    private const string saveKey = "Leaderboards";
    private const uint globalTables = 3;

    private static Dictionary<uint, LeaderboardScores> boards = NewBoards();

    /// <summary>
    /// The global tables are made together, because making one resets LeaderboardScores.myLastScore.
    /// </summary>
    private static Dictionary<uint, LeaderboardScores> NewBoards()
    {
        Dictionary<uint, LeaderboardScores> newBoards = new Dictionary<uint, LeaderboardScores>();
        for (uint table = 0; table < globalTables; table++)
            newBoards[table] = new LeaderboardScores((int)table);
        return newBoards;
    }

    /// <summary>
    /// Makes an empty board for a topic the first time it is asked for.
    /// </summary>
    public static LeaderboardScores GetLeaderboardFromTopicID(uint topicID)
    {
        LeaderboardScores board;
        if (!boards.TryGetValue(topicID, out board))
        {
            board = new LeaderboardScores((int)topicID);
            boards[topicID] = board;
        }
        return board;
    }

    public static void GetLeaderboardFromServer(uint topicID, int count)
    {
        GetLeaderboardFromTopicID(topicID).GetDataFromServer(topicID, count);
    }

    public static void AddMyScore(uint table, int score, int stars, float time, bool force)
    {
        GetLeaderboardFromTopicID(table).AddMyScore(table, score, stars, time, force);
    }

    public static void AddMyGlobalScore(uint table, int score, int stars, float time, bool force)
    {
        AddMyScore(table, score, stars, time, force);
    }

    /// <summary>
    /// Puts the player's new avatar on the player's own entries.
    /// </summary>
    public static void AvatarChanged()
    {
        if (GeneralData.AvatarSprite_global == null)
            return;

        foreach (LeaderboardScores board in boards.Values)
        {
            foreach (LeaderboardScores.ScoreEntry entry in board.scores)
            {
                if (entry.public_id == GeneralData.Public_id)
                    entry.avatarName = GeneralData.AvatarSprite_global.name;
            }
        }
    }

    public static void Save()
    {
        playerPrefsLoadSave.Save(saveKey, boards);
    }

    public static void Load()
    {
        Dictionary<uint, LeaderboardScores> loaded = playerPrefsLoadSave.Load<Dictionary<uint, LeaderboardScores>>(saveKey);
        boards = NewBoards();
        if (loaded != null)
        {
            foreach (KeyValuePair<uint, LeaderboardScores> pair in loaded)
                GetLeaderboardFromTopicID(pair.Key).scores = pair.Value.scores;
        }
    }

    public static void Delete_Save()
    {
        playerPrefsLoadSave.DeleteKey(saveKey);
        boards = NewBoards();
    }
}
