/*
 * Sets the description, number and score texts of one result row in a single call; all three text
 * fields must be assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopicResult_Row : MonoBehaviour
{
	public TextMeshProUGUI description;

	public TextMeshProUGUI number;

	public TextMeshProUGUI score;

	public void SetValues(string description, string number, string score)
	{
		this.description.text = description;
		this.number.text = number;
		this.score.text = score;
	}
}
