using UnityEngine;
using TMPro;
using UnityEngine.UI;

// Generalised script for uses.
//
// The top row has a first column that may hold a graphic or text.
// The second column is a number to align in another row.
// The 3rd column is a score to align in another row.
//
// The 2nd and 3rd rows give a second row of text for a description on the left, and a number on the right to align in the top row.

public class RowWithGraphic : MonoBehaviour
{
    public Image backgroundImage;

    [Header("Upper rows")]
    public Image icon;
    public TextMeshProUGUI numberCorrect;
    public TextMeshProUGUI score;

    [Header("Two lower rows")]
    public TopicResult_Row row1;
    public TopicResult_Row row2;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// icon, backgroundImage and score must be assigned; numberCorrect is optional.
    /// </summary>
    public void SetupUpperRow(Sprite icon, Color backgroundColour, string correctText, string score)
    {
        this.icon.sprite = icon;
        backgroundImage.color = backgroundColour;
        if (this.numberCorrect)
        {
            this.numberCorrect.text = correctText;
        }

        this.score.text = score;
    }

    /// <summary>
    /// Only row1 is filled; the R2 arguments are ignored.
    /// </summary>
    public void SetupLowerRows(string R1_description, string R1_number, string R1_score, string R2_description, string R2_number, string R2_score)
    {
        row1.SetValues(R1_description, R1_number, R1_score);
    }

    public void SetupLowerRow1(string description, string number, string score)
    {
        if (row1)
        {
            row1.SetValues(description, number, score);
        }
    }

    public void SetupLowerRow2(string description, string number, string score)
    {
        if (row2)
        {
            row2.SetValues(description, number, score);
        }
    }
}
