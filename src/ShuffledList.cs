using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
/// <summary>
/// This class creates a list with indexed pointers to entries ToShuffle
/// Work through the list, when you reach the end of the list return to 0
/// This is for sequencing questions at the minute, but should be able to be used to sequence any kind of data
/// e.g. I have used for getting random answer order in, so there is a shuffle array function
/// </summary>
public class ShuffledList
{
    /// <summary>
    /// questionIndex is a position in list, not a question number. list holds a permutation of
    /// 0..n-1, and asked holds one zero per question.
    /// </summary>
    public int questionIndex;
    public List<int> list;
    public List<int> asked;
    /// <summary>
    /// The parameterless constructor leaves list and asked null.
    /// </summary>
    public ShuffledList()
    {
        questionIndex = 0;
    }
    public ShuffledList(int nQuestions)
    {
        questionIndex = 0;
        list = new List<int>();
        asked = new List<int>();
        for (int i = 0; i < nQuestions; i++)
        {
            list.Add(i);
            asked.Add(0);
        }
        ShuffleArray(list);
    }
    /// <summary>
    /// This is an in-place Fisher–Yates shuffle that returns the same list. A list with 0 or 1
    /// items is unchanged.
    /// </summary>
    public static List<int> ShuffleArray(List<int> array)
    {
        int n = array.Count;
        while (n > 1)
        {
            n--;
            int j = Random.Range(0, n + 1);
            int temp = array[n];
            array[n] = array[j];
            array[j] = temp;
        }
        return array;
    }
    /// <summary>
    /// The index wraps to 0 after the last position, so the same order repeats.
    /// </summary>
    public void IncrementQuestionIndex()
    {
        questionIndex++;
        if (questionIndex >= list.Count)
        {
            questionIndex = 0;
        }
    }
    public void SetQuestionIndex(int questionIndex)
    {
        this.questionIndex = questionIndex;
    }
    /// <summary>
    /// This returns the question number at the current position. An index past the end is reset to
    /// 0. An empty list also returns 0.
    /// </summary>
    public int GetQuestionIndex()
    {
        if (list.Count == 0)
        {
            Debug.LogError("GetQuestionIndex list.Length == 0");
            return 0;
        }
        if (questionIndex >= list.Count)
        {
            Debug.LogError("GetQuestionIndex questionIndex (" + questionIndex + ") >= list.Length (" + list.Count + ")");
            questionIndex = 0;
        }


            return list[questionIndex];
    }
    /// <summary>
    /// Each pair is compared once, so the check is O(n²). It only logs the first duplicate and
    /// returns false; nothing is reordered.
    /// </summary>
    public bool VerifyList()
    {
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                if (list[i] == list[j])
                {

                    Debug.LogError("List Error, two references to " + list[i] + " at indexes " + i + " and " + j);
                    return false;
                }
            }
        }
        return true;

    }
}
