using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboard bar on the topic results: the player's marker between the neighbouring scores.
/// Normalized scores run 0 to 1; -1 means there is no neighbour.
/// </summary>
public class ScoreBar : MonoBehaviour
{
    [Serializable]
    public class Marker
    {
        public TextMeshProUGUI playerName;
        public TextMeshProUGUI score;
        public Image image;

        public void Show(bool show)
        {
            playerName.gameObject.SetActive(show);
            score.gameObject.SetActive(show);
            image.gameObject.SetActive(show);
        }
    }

    public Marker me = new Marker();
    public Marker previous = new Marker();
    public Marker next = new Marker();

    public bool recalculate;

    public float scoreNormalizedMe;
    public float scoreNormalizedPrevious = -1f;
    public float scoreNormalizedNext = -1f;

    void Update()
    {
        // Redrawn once after the values change: a missing neighbour's marker is hidden.
        if (recalculate)
        {
            recalculate = false;
            previous.Show(scoreNormalizedPrevious >= 0f);
            next.Show(scoreNormalizedNext >= 0f);
        }
    }
}
