/*
 * Fills one rival row with a picture, name, score, rank and stars, skipping any field that is not
 * assigned. The rank arrives zero-based and is shown as a one-based ordinal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EOT_Rival : MonoBehaviour
{
    public Image rivalPicture;
    public TextMeshProUGUI rivalName;
    public TextMeshProUGUI rivalScore;
    public TextMeshProUGUI rivalRank;
    public TextMeshProUGUI rivalStars;
    
    void OnEnable()
    {
    }

    public void SetDetails(Sprite picture, string name, int score, int rank, int stars)
    { 
        if (rivalPicture != null) rivalPicture.sprite = picture;
        if (rivalName != null) rivalName.text = name;
        if (rivalScore != null) rivalScore.text = score.ToString("N0");
        if (rivalRank != null) rivalRank.text = ToOrdinal(rank + 1);
        if (rivalStars != null) rivalStars.text = stars.ToString();
    }

    /// <summary>
    /// Endings 11 to 13 keep "th"; otherwise the last digit picks st, nd or rd. For example, 112
    /// has tens 12 and gives "112th", while 122 has tens 22, 22 % 10 = 2, and gives "122nd".
    /// </summary>
    public string ToOrdinal(int value)
    {
        string suffix = "th";
        int tens = value % 100;
        if (tens < 11 || tens > 13)
        {
            switch (tens % 10)
            {
                case 1: suffix = "st"; break;
                case 2: suffix = "nd"; break;
                case 3: suffix = "rd"; break;
            }
        }
        return value.ToString() + suffix;
    }
}
