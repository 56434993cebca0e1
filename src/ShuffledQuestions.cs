/*
 * Holds, for each quiz topic, two ShuffledList orders, one per round, each a shuffled permutation
 * of that round's question-group indices. The GameDataJSON constructor builds one ShuffledRounds
 * per topic, and ValidateDataStructure checks that an existing instance still matches the quiz's
 * topic count and per-round group counts. The get, set and increment methods bounds-check topic
 * and round and then delegate to that round's ShuffledList. MoveRequiredQuestionsToTop reorders a
 * topic's lists so that required groups come first.
 */
using UnityEngine;
[System.Serializable]
public class ShuffledRounds  
{
    /// <summary>
    /// Always two slots, one per round, indexed 0 and 1.
    /// </summary>
    public ShuffledList[] roundLists;
    public ShuffledRounds()
    {
        // Both slots stay null until CreateRounds fills them.
        roundLists = new ShuffledList[2];
    }
    public ShuffledRounds(int round1Questions,int round2questions)
    {
        roundLists = new ShuffledList[2];
        CreateRounds(round1Questions, round2questions);
    }
    public void CreateRounds(int round1Questions, int round2questions)
    {
        roundLists[0] = new ShuffledList(round1Questions);
        roundLists[1] = new ShuffledList(round2questions);
    }
}
[System.Serializable]
public class ShuffledQuestions  {
    public ShuffledRounds[] topics;
    public ShuffledQuestions()
    {
        topics = null;

    }
    public ShuffledQuestions(GameDataJSON data)
    {

        // With no quiz, topics stays null, which ValidateDataStructure reports as invalid.
        if (data.quiz != null)
        {
            int nTopics = data.quiz.NumberOfTopics();
            topics = new ShuffledRounds[nTopics];
            for (int count = 0; count < nTopics; count++)
            {
                // Each topic needs at least two rounds; each round's list is a shuffled
                // permutation of 0 up to its group count minus one.
                topics[count] = new ShuffledRounds(data.quiz.topic[count].round[0].questionGroup.Count, data.quiz.topic[count].round[1].questionGroup.Count);
            }
        }
    }
    /// <summary>
    /// Returns false on any mismatch instead of throwing; for example, an instance sized for 3
    /// topics fails once the quiz has 4. Only count mismatches are logged.
    /// </summary>
    public bool ValidateDataStructure(GameDataJSON data)
    {
        if (topics == null)
        {
            return false;
        }
        int nTopics = data.quiz.NumberOfTopics();
        if (topics.Length != nTopics)
        {

            Debug.LogError("Serious error -topics.Length != numberOfTopics " + topics.Length + " != " + nTopics);
            return false;
        }
        for (int count = 0; count < nTopics; count++)
        {
            if (topics[count].roundLists == null)
            {
                return false;
            }
            if (topics[count].roundLists.Length != 2)
            {
                return false;
            }
            if (topics[count].roundLists[0].list.Count != data.quiz.topic[count].round[0].questionGroup.Count)
            {
                Debug.LogError("Serious error -(topics[count].roundLists[0].list.Length != data.quiz.topic[count].round[0].questionGroup.Count) :" + topics[count].roundLists[0].list.Count + "," + data.quiz.topic[count].round[0].questionGroup.Count + "," + count);
                return false;
            }
            if (topics[count].roundLists[1].list.Count != data.quiz.topic[count].round[1].questionGroup.Count)
            {
                Debug.LogError("Serious error -(topics[count].roundLists[1].list.Length != data.quiz.topic[count].round[1].questionGroup.Count) :" + topics[count].roundLists[1].list.Count + "," + data.quiz.topic[count].round[1].questionGroup.Count + "," + count);
                return false;
            }
        }
        return true;

    }
    /// <summary>
    /// Only the upper bounds of topicIndex and nRound are checked; input beyond them logs and
    /// returns 0.
    /// </summary>
    public int GetCurrentQuestionIndex(int topicIndex, int nRound)
    {
        if (topicIndex >= topics.Length)
        {
            Debug.LogError("GetCurrentQuestionIndex topicIndex (" + topicIndex + ") >= topics.Length (" + topics.Length + ")");
            return 0;
        }
        if (nRound >= 2)
        {
            Debug.LogError("GetCurrentQuestionIndex nRound (" + nRound + ") >= 2");
            return 0;
        }
        ShuffledRounds thisRound = topics[topicIndex];
        ShuffledList roundList = thisRound.roundLists[nRound];
        // VerifyList only logs duplicates, and its result is ignored. The return value is the
        // group index stored at the current position: list [2,0,1] at position 1 gives group 0.
        roundList.VerifyList();
        return roundList.GetQuestionIndex();

    }
    public void SetCurrentQuestionIndex(int topicIndex, int nRound, int index)
    {
        if (topicIndex >= topics.Length)
        {
            Debug.LogError("SetCurrentQuestionIndex topicIndex (" + topicIndex + ") >= topics.Length (" + topics.Length + ")");
            return;
        }
        if (nRound >= 2)
        {
            Debug.LogError("SetCurrentQuestionIndex nRound (" + nRound + ") >= 2");
            return;
        }
        ShuffledRounds thisRound = topics[topicIndex];
        ShuffledList roundList = thisRound.roundLists[nRound];
        roundList.VerifyList();
        // The position is stored unchecked; GetQuestionIndex later logs and resets an out-of-range
        // position to 0.
        roundList.SetQuestionIndex(index);

    }

    /// <summary>
    /// No bounds checks here, unlike the neighbouring methods.
    /// </summary>
    public int NumberOfQuestions(int topicIndex, int nRound)
    {
        ShuffledRounds thisRound = topics[topicIndex];
        ShuffledList roundList = thisRound.roundLists[nRound];
        return roundList.list.Count;
    }
    public void IncrementCurrentQuestionIndex(int topicIndex, int nRound)
    {
        if (topicIndex >= topics.Length)
        {
            Debug.LogError("IncrementCurrentQuestionIndex topicIndex (" + topicIndex + ") >= topics.Length (" + topics.Length + ")");
            return;
        }
        if (nRound >= 2)
        {
            Debug.LogError("IncrementCurrentQuestionIndex nRound (" + nRound + ") >= 2");
            return;
        }
        ShuffledRounds thisRound = topics[topicIndex];
        ShuffledList roundList = thisRound.roundLists[nRound];
        // Moving past the last position wraps back to 0.
        roundList.IncrementQuestionIndex();
    }
    /// <summary>
    /// Moves each round's required groups to the front of its shuffled order. The first pass finds
    /// the first non-required position; the second swaps every later required group into that slot
    /// and advances it. With required groups 1 and 2, [3,1,0,2] becomes [1,3,0,2] and then
    /// [1,2,0,3]; required groups keep their relative order, while the others may not.
    /// </summary>
    public void MoveRequiredQuestionsToTop(GameDataJSON data, int topicIndex)
    {
        QD_Topic questionTopic = data.quiz.topic[topicIndex];
        if (topicIndex >= topics.Length)
        {
            Debug.LogError("Something has gone very wrong!");
            return;
        }
        ShuffledRounds thisShuffledRound = topics[topicIndex];
        for (int nround = 0; nround < 2; nround++)
        {
            Round thisRound = questionTopic.round[nround];

            // Stays -1 when every group is required or the list is empty, and then nothing moves.
            int movePosition = -1;
            ShuffledList thisShuffledList = thisShuffledRound.roundLists[nround];
            for (int count = 0; count < thisShuffledList.list.Count; count++)
            {
                int groupIndex = thisShuffledList.list[count];
                QuestionGroup thisQuestionGroup = thisRound.questionGroup[groupIndex];
                if (thisQuestionGroup.requiredQuestion)
                {
                    continue;
                }
                else
                {
                    movePosition = count;
                    break;
                }
            }
            if (movePosition >= 0)
            {
                for (int count = movePosition; count < thisShuffledList.list.Count; count++)
                {
                    int groupIndex = thisShuffledList.list[count];
                    QuestionGroup thisQuestionGroup = thisRound.questionGroup[groupIndex];
                    if (thisQuestionGroup.requiredQuestion)
                    {

                        int Swap = thisShuffledList.list[count];
                        thisShuffledList.list[count] = thisShuffledList.list[movePosition];
                        thisShuffledList.list[movePosition] = Swap;
                        movePosition++;
                    }
                }
            }
        }
    }
}
