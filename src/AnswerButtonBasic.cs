/*
 * Component holding a single integer answer number, with no behaviour of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AnswerButtonBasic : MonoBehaviour
{
	public int answerNumber;
}
