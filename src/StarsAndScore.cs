/*
 * Drives a row of progress stars with optional score labels. Child ProgressStar and
 * TextMeshProUGUI components, inactive ones included, are gathered once. All of them are switched
 * off on Awake and again on every enable. SetStarOn lights one star and may show "+score" in the
 * label at the same index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StarsAndScore : MonoBehaviour {
    ProgressStar[] stars;
    TextMeshProUGUI[] scoreTexts;

    private void Awake()
    {
        Init();
    }
    void Init () {
        if (stars == null) {
            stars = GetComponentsInChildren<ProgressStar>(true);
        }
        if (scoreTexts == null) {
            scoreTexts = GetComponentsInChildren<TextMeshProUGUI>(true);
        }
        TurnStarsOff();
	}
    void OnEnable () {
        Init();
	}
    public void TurnStarsOff() {
        if (stars == null) {
            Init();
        }
        foreach (ProgressStar star in stars) {
            star.SetStarOn(false);
        }
        foreach (TextMeshProUGUI scoreText in scoreTexts) {
            scoreText.enabled = false;
        }
    }
    public void SetStarOn(int index, int score = 0) {
        stars[index].SetStarOn(true);
        SetupScore(index, score);
    }
    void SetupScore(int index, int score = 0) {
        // A score of zero keeps the label hidden. The same index is used for both arrays, so stars
        // and labels must line up in child order.
        if (score != 0 && scoreTexts != null) {
            scoreTexts[index].enabled = true;
            scoreTexts[index].text = "+"+score.ToString();
        }
    }
}
