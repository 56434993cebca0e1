/*
 * Holds six TextMeshPro text references, assigned in the inspector, and has no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndOfTopicQuestion : MonoBehaviour 
{
	public TextMeshProUGUI question;
	public TextMeshProUGUI correct;
	public TextMeshProUGUI points;
	public TextMeshProUGUI time;
	public TextMeshProUGUI bonus;
	public TextMeshProUGUI total;

}
