/*
 * Shows leaderboard rivals at the end of a topic. OnEnable hides every row and closes the motion.
 * Show then reads the leaderboard for topic 0. If the me row is assigned, it shows the player with
 * the nearest neighbouring score, or the only row when no neighbour exists. Without a me row, it
 * shows the top score and the nearest score above the given score. The Set methods fill a row and
 * activate it, the Hide methods deactivate it, and Show reports whether a player row ended up
 * visible.
 */
using UnityEngine;
using TMPro;

public class EndOFTopic_Rivals : MonoBehaviour
{
    public EOT_Rival rival_nearest, rival_best, me, only;
    public TextMeshProUGUI rivalsText;
    public EMOpenCloseMotion openCloseMotion;
    void OnEnable()
    {
        if (rivalsText != null) rivalsText.text = string.Empty;
        HideBest();
        HideNearest();
        HideOnly();
        HideMe();

        if (openCloseMotion)
        {
            // The field is replaced by the first motion among the children, inactive ones
            // included, but only when the field was already assigned.
            openCloseMotion = GetComponentInChildren<EMOpenCloseMotion>(true);
            openCloseMotion.Close(false);
        }
    }
    public void SetMe( Sprite image, string name, int score, int rank, int stars)
    {
        // SetMe, SetBest and SetNearest touch their row's gameObject without a null check, so Show
        // checks the row before calling them.
        Set(me, image, name, score, rank, stars); me.gameObject.SetActive(true);
    }
    public void HideMe()
    {
        if (me) me.gameObject.SetActive(false);
    }

    public void SetOnly(Sprite image, string name, int score, int rank, int stars)
    {
        if (only)
        {
            Set(only, image, name, score, rank, stars); only.gameObject.SetActive(true);
        }
    }
    public void HideOnly()
    {
        if (only) only.gameObject.SetActive(false);
    }

    public void SetBest( Sprite image, string name, int score, int rank, int stars)
    {
        Set(rival_best, image, name, score, rank, stars); rival_best.gameObject.SetActive(true);
    }
    public void HideBest()
    {
        if (rival_best) rival_best.gameObject.SetActive(false);
    }

    public void HideNearest() { rival_nearest.gameObject.SetActive(false); }
    public void SetNearest(Sprite image, string name, int score, int rank, int stars)
    {
        Set(rival_nearest, image, name, score, rank, stars);
        rival_nearest.gameObject.SetActive(true);
    }

    public void Set(EOT_Rival item, Sprite image, string name, int score, int rank, int stars)
    {
        if (item == null) return;
        item.SetDetails(image, name, score, rank, stars);
    }

    /// <summary>
    /// Returns true when the me row or the only row is active at the end. When no leaderboard is
    /// found, nothing is filled and the rows keep the state that OnEnable left them in.
    /// </summary>
    public bool Show(int score)
    {
        gameObject.SetActive(true);
        LeaderboardScores.ScoreEntry aboveScore, belowScore = null;

        LeaderboardScores leaderboard = Leaderboards.GetLeaderboardFromTopicID(0);
        if (leaderboard != null)
        {
            HideOnly();
            if (rivalsText != null) rivalsText.text = translate.instance.ConvertString("Rivals:");

            if (me)
            {
                LeaderboardScores.ScoreEntry myScore = null;
                // The player's own entry is looked up by public id. If it is missing, both the me
                // row and the nearest row are hidden.
                leaderboard.FindMyScore(GeneralData.Public_id, out myScore);
                if (myScore == null)
                {
                    HideMe();
                    HideNearest();
                }
                else
                {
                    leaderboard.FindScoresAboveAndBelow(myScore.score, out belowScore, out aboveScore);
                    // Keeps the closer neighbour in aboveScore, and ties go to the lower one. For
                    // example, mine 500, below 480, above 530 gives gaps 20 and 30, so above is
                    // kept. With above at 520 the gaps are 20 and 20, so below is chosen.
                    if (belowScore != null && aboveScore != null)
                    {
                        int gapBelow = Mathf.Abs(belowScore.score - myScore.score);
                        int gapAbove = Mathf.Abs(aboveScore.score - myScore.score);
                        if (gapBelow >= gapAbove) aboveScore = belowScore;
                    }
                    else if(aboveScore == null)
                    {
                        // Only a lower neighbour exists, so it becomes the rival. If only a higher
                        // one exists, aboveScore already holds it.
                        aboveScore = belowScore;
                    }
                    if (rival_nearest)
                    {
                        // No neighbour on either side: the player is alone and appears in the only
                        // row instead of me.
                        if (aboveScore == null)
                        {
                            // The player's picture comes from the saved avatar, not from the
                            // leaderboard entry.
                            SetOnly(AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite), myScore.name, myScore.score, leaderboard.ScoreIndex(myScore), myScore.stars);
                            HideMe();
                            HideNearest();
                        }
                        else
                        {

                            SetMe(AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite), myScore.name, myScore.score, leaderboard.ScoreIndex(myScore), myScore.stars);
                            SetNearest(AvatarNameMapping.Instance.FindSpriteFromName(aboveScore.avatarName), aboveScore.name, aboveScore.score, leaderboard.ScoreIndex(aboveScore), aboveScore.stars);
                        }
                    }
                }
            }
            else
            {
                // Without a me row, belowScore is reused to hold the top entry. Stars are passed
                // as 0 for both rival rows.
                if (rival_best)
                {
                    leaderboard.FindBestScore(out belowScore);
                    if (belowScore == null) HideBest();
                    else
                    {
                        SetBest(AvatarNameMapping.Instance.FindSpriteFromName(belowScore.avatarName), belowScore.name, belowScore.score, leaderboard.ScoreIndex(belowScore), 0);
                    }
                }
                if (rival_nearest)
                {
                    leaderboard.FindScoreNearestAbove(score, out aboveScore);
                    if (aboveScore == null) HideNearest();
                    else
                    {
                        // If the nearest score above belongs to the same player as the top entry,
                        // the nearest score below is used instead, so the two rows show different
                        // people.
                        if (belowScore != null && belowScore.public_id == aboveScore.public_id)
                        {
                            leaderboard.FindScoreNearestBelow(score, out aboveScore);
                        }
                        if (aboveScore == null) HideNearest();
                        else SetNearest(AvatarNameMapping.Instance.FindSpriteFromName(aboveScore.avatarName), aboveScore.name, aboveScore.score, leaderboard.ScoreIndex(aboveScore), 0);
                    }
                }
            }

            if (openCloseMotion)
            {
                openCloseMotion.Open(false);
            }
        }
        if(me && me.gameObject.activeSelf)
        {
            return true;
        }
        if (only && only.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }
}
