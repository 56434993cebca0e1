/// <summary>
/// Score text for the score counters, round results and rival markers.
/// </summary>
public class leaderboardItem
{
    /// <summary>
    /// The score as a plain number, so zero shows as "0" and a negative score keeps its sign. The
    /// second argument is accepted and not used.
    /// </summary>
    public static string GetStringFromScore(int score, float x = 0f)
    {
        return score.ToString();
    }
}
