/*
 * Tracks the quiz's current topic, round and question, and maps on-screen answer slots to a
 * question's correct and wrong answers. The topic position lives in GeneralData.savedData. The
 * round, the chosen alternative within a question group, the answer permutations and the
 * round-three list are static fields shared by every caller. SetupTopic picks the first
 * uncompleted topic and calls SetRound(0), which reorders required questions and picks a random
 * alternative; AdvanceToNextQuestion then moves through the groups. Answer display goes through
 * indexMashup: ShuffleIndexMashup randomises it, ReshuffleIndexSoSomeAnswersAtBottom may push an
 * "all of the above" style answer last, and the text, correctness and explanation lookups all read
 * that same permutation, so they agree only while no shuffle happens between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuizQuestionsData : MonoBehaviour
{
    #region Data
    /// <summary>
    /// Current round number, -1 until SetRound is called. Round 2 switches question lookups to the
    /// round-three list instead of the saved shuffle data.
    /// </summary>
    private static int round = -1;
    /// <summary>
    /// Shared by all rounds. It is reset to 0 in round 2, and the question getters put it back to 0
    /// when it exceeds the current group's size.
    /// </summary>
    private static int indexIntoQuizQuestionGroup = 0; // Q.Which of the questions in the group - A. Random pick from the questions available (1-3)
    public static bool isLoading = false;

    /// <summary>
    /// Answer-order permutations for questions with two, three and four answers. Each entry maps a
    /// display slot to an answer id: 0 is the correct answer and k is wrong answer k-1, so [2,0,1]
    /// shows wrong answer 1, then the correct answer, then wrong answer 0. The arrays are changed
    /// in place and shared by every question of the same size.
    /// </summary>
    private static readonly int[][] indexMashup = new int[][] {
        new int[] { 0,1 },
        new int[] { 0,1,2 },
        new int[] { 0,1,2,3 },
    };

    /// <summary>
    /// Position in round3Questions; AdvanceRound3QuestionCounter wraps it back to 0 after the last
    /// entry.
    /// </summary>
    private static int round3CurrentQuestion = 0;
    /// <summary>
    /// Filled at runtime through AddRound3Question and emptied by WipeRound3List.
    /// </summary>
    private static List<QD_Question> round3Questions = new List<QD_Question>();

    public static QuizQuestionsData Instance { get; private set; }
    #endregion

    /// <summary>
    /// Compared against the whole lowercased answer text with List.Contains, so only an exact match
    /// counts; "All of the above." with a trailing period does not match.
    /// </summary>
    List<string> alloftheabovePhrases = new List<string>(){"all of the above","none of the above","all of these"};
    /// <summary>
    /// Stored in saved data; a value of -1 means no remembered topic, which makes SaveData store
    /// TopicIndex instead.
    /// </summary>
    private static int RememberedTopic
    {
        get
        {
            return GeneralData.savedData.rememberedTopic;
        }
        set
        {
            GeneralData.savedData.rememberedTopic = value;
        }
    }

    /// <summary>
    /// Stored in GeneralData.savedData rather than a static field, and used as the topic key into
    /// the saved shuffle and asked data.
    /// </summary>
    private static int TopicIndex
    {
        get
        {
            return GeneralData.savedData.topicIndex;
        }
        set
        {
            GeneralData.savedData.topicIndex = value;
        }
    }

    /// <summary>
    /// Nudge mode gives 99, sales or demo builds give 3, and 5 applies when round one is in use (no
    /// extra settings, or noRoundOne false). Otherwise the cap is 10. Nudge mode is checked first,
    /// so it wins even in a demo.
    /// </summary>
    public static int MaxQuestionsPerRound
    {
        get
        {
            if (NudgeData.IsNudgeMode()) return 99;

            if (GeneralData.SalesVersion || GeneralData.SalesVersion_Login || StudentTags.IsDemo())
            {
                return 3;
            }
            else if (GameDataJSON_Data.data.quiz.extraSettings == null || GameDataJSON_Data.data.quiz.extraSettings.noRoundOne == false)
            {
                return 5;
            }
            else
            {
                return 10;
            }
        }
    }


    /// <summary>
    /// Returns false before quiz data is loaded, so the quiz's own check is only reached when a
    /// non-empty topic list exists.
    /// </summary>
    public static bool IsTopicValid(uint topicID)
    {
        if (AreQuestionsLoaded() == false)
        {
            return false;
        }

        return GameDataJSON_Data.data.quiz.IsTopicValid(topicID);
    }

    /// <summary>
    /// Quiz data counts as loaded only when it exists and holds at least one topic; an empty list
    /// counts as not loaded.
    /// </summary>
    public static bool AreQuestionsLoaded()
    {
        if (GameDataJSON_Data.data.quiz == null)
        {
            return false;
        }

        if (GameDataJSON_Data.data.quiz.topic == null)
        {
            return false;
        }

        if (GameDataJSON_Data.data.quiz.topic.Count == 0)
        {
            return false;
        }

        return true;
    }

    public static int GetCurrentRound()
    {
        return round;
    }

    /// <summary>
    /// Outside nudge mode this also moves required questions to the top for the current topic and
    /// picks a new random alternative. Calling it again with the same round therefore still
    /// re-randomises the alternative.
    /// </summary>
    public static int SetRound(int roundNumber)
    {
        round = roundNumber; // Set Round first so that the code in SetupQuestionsFromTopic can tell which round number it is....
        // Sort the questions for either round1 or Round2
        if (NudgeData.IsNudgeMode() == false)
        {
            SetupQuestionsFromTopic();
        }
        return round;
    }

    /// <summary>
    /// Singleton setup: a second instance destroys its own GameObject at once and returns, so only
    /// the first instance survives scene loads.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Gives 0 when there is no quiz or topic list, so every topic loop that uses it as its bound
    /// runs zero times.
    /// </summary>
    public static int GetTopicCount()
    {
        if (GameDataJSON_Data.data.quiz != null && GameDataJSON_Data.data.quiz.topic != null)
        {
            return GameDataJSON_Data.data.quiz.topic.Count;
        }
        else
        {
            return 0;
        }
    }

    public void SetupCurrentQuestion()
    {
        SetupQuestionGroupIndex();
    }

    /// <summary>
    /// Increments TopicIndex and wraps from the last topic to 0. SetupTopic then runs
    /// CalculateNextTopicIndex, which outside nudge mode replaces TopicIndex with the first
    /// uncompleted topic if one exists. The increment only stands in nudge mode or when every topic
    /// is completed.
    /// </summary>
    public static void AdvanceTopic()
    {
        TopicIndex++;
        if (TopicIndex >= QuizQuestionsData.GetTopicCount())
        {
            TopicIndex = 0;
        }
        SetupTopic();
    }

    /// <summary>
    /// The topic index is settled first, then the next topic ID is recalculated, and only then does
    /// SetRound(0) set up questions for that topic.
    /// </summary>
    public static void SetupTopic()
    {
        CalculateNextTopicIndex();

        ComplianceGame.RecalcualteNextTopicID();
        SetRound(0);
    }

    /// <summary>
    /// With no topics the comparison is against -1, so any index counts as the last topic.
    /// </summary>
    public bool IsLastTopic()
    {
        return TopicIndex >= (GetTopicCount() - 1);
    }

    public static int GetTopicIndex()
    {
        return TopicIndex;
    }

    /// <summary>
    /// Out-of-range indices are ignored silently and TopicIndex keeps its value.
    /// </summary>
    public static void SetTopicIndex(int nIndex)
    {
        if ((nIndex >= 0) && (nIndex < QuizQuestionsData.GetTopicCount()))
        {
            TopicIndex = nIndex;
        }
    }

    /// <summary>
    /// Searches linearly by ID. When nothing matches it fires Debug.Assert and leaves TopicIndex
    /// unchanged.
    /// </summary>
    public static void SetTopicByID(uint topicID)
    {
        for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
        {
            if (GameDataJSON_Data.data.quiz.topic[topicLoop].topicID == topicID)
            {
                TopicIndex = topicLoop;
                return;
            }
        }
        Debug.Assert(false);
    }

    /// <summary>
    /// Stores RememberedTopic when one is set (not -1), otherwise the current TopicIndex, under the
    /// same key that DeleteSaveData removes.
    /// </summary>
    public static void SaveData()
    {
        if (RememberedTopic != -1)
        {
            playerPrefsLoadSave.SetInt("topicIndex", RememberedTopic);
        }
        else
        {
            playerPrefsLoadSave.SetInt("topicIndex", TopicIndex);
        }
    }

    public static void DeleteSaveData()
    {
        playerPrefsLoadSave.DeleteKey("topicIndex");
    }

    /// <summary>
    /// Sets TopicIndex to the first topic whose ID is not completed; if all are completed, or in
    /// nudge mode, TopicIndex is left alone. Example: with topics A, B and C where only A is
    /// completed, the result is index 1.
    /// </summary>
    public static void CalculateNextTopicIndex()
    {
        if (NudgeData.IsNudgeMode() == false)
        {
            for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
            {
                if (GeneralData.IsCompleted(GameDataJSON_Data.data.quiz.topic[topicLoop].topicID) == false)
                {
                    TopicIndex = topicLoop;
                    break;
                }
            }
        }
    }

    // This is used to figure out if the user has selected
    // a third topic when they have completed 2.  If so
    // it's just back to square one start again.
    public static int GetNextTopicIndex()
    {
        // Does the same scan as CalculateNextTopicIndex but changes no state. Returns -1 when all
        // topics are completed or none exist.
        for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
        {
            if (GeneralData.IsCompleted(GameDataJSON_Data.data.quiz.topic[topicLoop].topicID) == false)
            {
                return topicLoop;

            }
        }
        return -1;
    }

    /// <summary>
    /// Topic IDs are unsigned, so uint.MaxValue serves as the "no next topic" result in place of
    /// -1.
    /// </summary>
    public static uint GetNextTopicID()
    {
        int nextTopicIndex = GetNextTopicIndex();
        if (nextTopicIndex != -1)
        {
            return GameDataJSON_Data.data.quiz.topic[nextTopicIndex].topicID;
        }
        return uint.MaxValue;
    }

    /// <summary>
    /// Round 2 uses the round-three list position. Other rounds read the saved shuffle position for
    /// the current topic and round. When saved data is missing it logs and returns 0.
    /// </summary>
    public static int GetQuestionGroupIndex()
    {
        if (round == 2)
        {
            return round3CurrentQuestion;
        }

        if (GeneralData.savedData == null)
        {
            Debug.LogError("GeneralData.savedData == null");
            return 0;
        }

        return GeneralData.savedData.shuffledQuestionsData.GetCurrentQuestionIndex(TopicIndex, round);
    }

    /// <summary>
    /// Ignored in round 2, where the position moves only through AdvanceRound3QuestionCounter.
    /// </summary>
    public static void SetQuestionGroupIndex(int index)
    {
        if (round == 2)
        {
            return;
        }

        if (GeneralData.savedData == null)
        {
            Debug.LogError("GeneralData.savedData == null");
            return;
        }

        GeneralData.savedData.shuffledQuestionsData.SetCurrentQuestionIndex(TopicIndex, round, index);
    }

    /// <summary>
    /// Returns null in nudge mode or when TopicIndex is at or past the end of the topic list.
    /// </summary>
    public static QD_Topic GetCurrentTopic()
    {
        if (NudgeData.IsNudgeMode() == false)
        {
            if (TopicIndex < GameDataJSON_Data.data.quiz.topic.Count)
            {
                return GameDataJSON_Data.data.quiz.topic[TopicIndex];
            }
        }
        return null;
    }

    public static QD_Topic GetTopicFromTopicID(uint topicID)
    {
        for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
        {
            if (GameDataJSON_Data.data.quiz.topic[topicLoop].topicID == topicID)
            {
                return GameDataJSON_Data.data.quiz.topic[topicLoop];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches the heading with ordinary string equality, so case and spacing must match exactly;
    /// returns null when no topic matches.
    /// </summary>
    public static QD_Topic GetTopicFromName(string heading)
    {
        for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
        {
            if (GameDataJSON_Data.data.quiz.topic[topicLoop].heading == heading)
            {
                return GameDataJSON_Data.data.quiz.topic[topicLoop];
            }
        }
        return null;
    }

    public static int GetTopicIndexFromTopicID(uint topicID)
    {
        for (int topicLoop = 0; topicLoop < QuizQuestionsData.GetTopicCount(); topicLoop++)
        {
            if (GameDataJSON_Data.data.quiz.topic[topicLoop].topicID == topicID)
            {
                return topicLoop;
            }
        }
        return -1;
    }

    public static string GetCurrentTopicHeading()
    {
        return GameDataJSON_Data.data.quiz.topic[TopicIndex].heading;
    }

    /// <summary>
    /// Indices at or past the topic count return a marked error label that includes the count,
    /// instead of indexing the list.
    /// </summary>
    public static string GetCurrentTopicHeading(int nIndex)
    {
        if (nIndex >= QuizQuestionsData.GetTopicCount())
        {
            return "<Data Error 7 (" + QuizQuestionsData.GetTopicCount() + ")>";
        }
        return GameDataJSON_Data.data.quiz.topic[nIndex].heading;
    }

    /// <summary>
    /// Returns 0 when TopicIndex is at or past the end of the topic list.
    /// </summary>
    public static uint GetCurrentTopicID()
    {
        if (TopicIndex >= GameDataJSON_Data.data.quiz.topic.Count)
        {
            return 0;
        }
        return GameDataJSON_Data.data.quiz.topic[TopicIndex].topicID;
    }

    public static uint GetTopicID(int nIndex)
    {
        return GameDataJSON_Data.data.quiz.topic[nIndex].topicID;
    }

    /// <summary>
    /// Get the number of questions because it may have been restricted
    /// by the salesversions, otherwise just return the normal number
    /// </summary>
    public static int GetQuestionsPerRound(int roundNumber)
    {
        // The cap applies only in the Normal debug mode; other debug modes return the raw count.
        // Example: 8 groups in a non-sales build with round one gives min(8, 5) = 5.
        int topicQuestionCount = GetCurrentTopicQuestionCountForRound(roundNumber, true);
        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.Normal)
        {
            if (topicQuestionCount > MaxQuestionsPerRound)
            {
                topicQuestionCount = MaxQuestionsPerRound;
            }
        }
        return topicQuestionCount;
    }

    public static int GetQuestionsPerRound()
    {
        return GetQuestionsPerRound(GetCurrentRound());
    }

    public int GetCurrentTopicQuestionCount()
    {
        return GetCurrentTopicQuestionCountForRound(GetCurrentRound(), true);
    }

    /// <summary>
    /// The QA round counts collected round-three questions, not topic data. For other rounds,
    /// AllQuestionsPlusAlternatives counts every alternative only when allowDebug is set.
    /// OneQuestion forces 1 whatever allowDebug is, and otherwise the result is the number of
    /// question groups. In nudge mode the count comes from the nudge round at the stored round, not
    /// from roundNumber.
    /// </summary>
    public static int GetCurrentTopicQuestionCountForRound(int roundNumber, bool allowDebug = true)
    {
        if (NudgeData.IsNudgeMode() == false)
        {
            if (roundNumber == (int)Topic_Type.QA)
            {
                return GetNumberofRound3Questions();
            }
            else
            {
                if (GetCurrentTopic() != null)
                {
                    Round currentRound = GetCurrentTopic().round[roundNumber];
                    if (allowDebug && GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
                    {
                        return currentRound.CountQuestionsIncludingAlts();
                    }
                    else if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.OneQuestion)
                    {
                        return 1;
                    }
                    else
                    {
                        return currentRound.questionGroup.Count;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
        else
        {
            if (round >= NudgeData.currentRounds.Count)
            {
                Debug.LogError("round >= NudgeData.currentRounds.Count");
            }
            return NudgeData.currentRounds[round].questions.Count;
        }
    }

    /// <summary>
    /// Sums the alternatives of every group in the current round.
    /// </summary>
    static int CountTopicQuestionsIncludingAlts()
    {
        int count = 0;
        // Use GetCurrentRound() becuase it sets to 2 which contains the Q&A answers added by
        // the user
        Round currentRound = GetCurrentTopic().round[GetCurrentRound()];
        foreach (QuestionGroup questionGroup in currentRound.questionGroup)
        {
            count += questionGroup.question.Count;
        }
        return count;
    }

    /// <summary>
    /// Returns the current group's questionID and, through index, the alternative chosen within it.
    /// The QA round has no group and gives -1 for both. Round -1, before SetRound runs, is treated
    /// as round 0.
    /// </summary>
    public int GetCurrentQuestionIDAndIndex(out int index)
    {
        int thisRound = GetCurrentRound();

        if (thisRound == (int)Topic_Type.QA)
        {
            index = -1;
            return -1;
        }

        if (thisRound < 0) // if it's -1
        {
            thisRound = 0;
        }
        QD_Topic theTopic = GetCurrentTopic();
        Round theRound = theTopic.round[thisRound];

        QuestionGroup questionGroup = theRound.questionGroup[GetQuestionGroupIndex()];
        index = indexIntoQuizQuestionGroup;
        return (int)questionGroup.questionID;
    }

    /// <summary>
    /// Uses the same group lookup as GetCurrentQuestionIDAndIndex. An alternative index past the
    /// group's end is reset to 0 and logged, so later reads stay in range.
    /// </summary>
    public QuestionGroup GetCurrentQuestionGroup()
    {
        int thisRound = GetCurrentRound();

        if (thisRound == (int)Topic_Type.QA)
        {
            return null;
        }

        if (thisRound < 0) // if it's -1
        {
            thisRound = 0;
        }
        QD_Topic theTopic = GetCurrentTopic();
        Round theRound = theTopic.round[thisRound];

        QuestionGroup questionGroup = theRound.questionGroup[GetQuestionGroupIndex()];

        if (indexIntoQuizQuestionGroup >= questionGroup.question.Count)
        {
            indexIntoQuizQuestionGroup = 0;
            Debug.LogError("indexIntoQuizQuestionGroup=" + indexIntoQuizQuestionGroup + " qg.question.Count = " + questionGroup.question.Count);
        }
        return questionGroup;
    }

    /// <summary>
    /// Besides returning the chosen alternative, this changes the question in place on every call.
    /// It fills in the customer's short name when present, otherwise the full name, then applies
    /// DomainName and ReplaceLigatures. The QA round reads the round-three list, and nudge mode
    /// returns null.
    /// </summary>
    public QD_Question GetCurrentQuestion()
    {
        if (NudgeData.IsNudgeMode() == false)
        {
            int thisRound = GetCurrentRound();

            if (thisRound == (int)Topic_Type.QA)
            {
                return GetCurrentRound3Question();
            }

            if (thisRound < 0) // if it's -1
            {
                thisRound = 0;
            }
            QD_Topic theTopic = GetCurrentTopic();
            Round theRound = theTopic.round[thisRound];

            QuestionGroup questionGroup = theRound.questionGroup[GetQuestionGroupIndex()];

            if (indexIntoQuizQuestionGroup >= questionGroup.question.Count)
            {
                indexIntoQuizQuestionGroup = 0;
            }

            if (GameDataJSON_Data.data.customer_short_name != null)
            {
                questionGroup.question[indexIntoQuizQuestionGroup].CustomerName(GameDataJSON_Data.data.customer_short_name);
            }
            else
            {
                questionGroup.question[indexIntoQuizQuestionGroup].CustomerName(GameDataJSON_Data.data.customer_name);
            }

            questionGroup.question[indexIntoQuizQuestionGroup].DomainName();

            // This needs to be done before questions are loaded into the Random array
            questionGroup.question[indexIntoQuizQuestionGroup].ReplaceLigatures();

            return questionGroup.question[indexIntoQuizQuestionGroup];
        }
        else
        {
            return null;
        }
    }

    public uint GetQuestionUniqueID()
    {
        return GetCurrentQuestion().uniqueID;
    }

    /// <summary>
    /// Takes the first alternative of the first group in round index 1. GetCurrentRound3Question
    /// uses it to seed an empty round-three list.
    /// </summary>
    public QD_Question DEBUG_GetRound2Question()
    {
        QD_Topic theTopic = GetCurrentTopic();
        Round theRound = theTopic.round[1];
        QuestionGroup questionGroup = theRound.questionGroup[0];

        return questionGroup.question[0];
    }

    /// <summary>
    /// Uses the correct answer's explanation, and falls back to the first wrong answer's
    /// explanation when that one is empty.
    /// </summary>
    public string GetDontKnowText()
    {
        if (GetCurrentQuestion().GetCorrectAnswer().explain != string.Empty)
        {
            return GetCurrentQuestion().GetCorrectAnswer().explain;
        }
        else
        {
            return GetCurrentQuestion().GetWrongAnswer(0).explain;
        }
    }

    public string GetCorrectAnswerText()
    {
        return GetCurrentQuestion().GetCorrectAnswer().answer;
    }

    /// <summary>
    /// In round 2 this reports the round-three list position instead of an alternative index.
    /// </summary>
    public static int GetIndexIntoQuizQuestionGroup()
    {
        if (GetCurrentRound() == 2)
        {
            return round3CurrentQuestion;
        }
        
        return indexIntoQuizQuestionGroup;   
    }

    /// <summary>
    /// Asked counters are kept per topic and round, one per question group, and are indexed by the
    /// current group index. The stored round is used directly, so SetRound must already have set a
    /// real round.
    /// </summary>
    public void IncrementAsked()
    {
        int currentIndex = GetQuestionGroupIndex();

        GeneralData.savedData.shuffledQuestionsData.topics[TopicIndex].roundLists[round].asked[currentIndex]++;
    }

    /// <summary>
    /// Zeroes every asked counter for the current topic and round.
    /// </summary>
    public void ClearAsked()
    {
        for (int lp = 0; lp < GeneralData.savedData.shuffledQuestionsData.topics[TopicIndex].roundLists[round].asked.Count; lp++)
        {
            GeneralData.savedData.shuffledQuestionsData.topics[TopicIndex].roundLists[round].asked[lp] = 0;
        }
    }

    public int GetAsked()
    {
        int currentIndex = GetQuestionGroupIndex();

        return GeneralData.savedData.shuffledQuestionsData.topics[TopicIndex].roundLists[round].asked[currentIndex];
    }

    /// <summary>
    /// Nudge mode only bumps the repeat index, and round 2 only steps the round-three counter.
    /// Otherwise, AllQuestionsPlusAlternatives walks every alternative of a group before moving on;
    /// normal play moves straight to the next group and then picks a random alternative there.
    /// Example: a group of 3 in that debug mode shows alternatives 0, 1 and 2, then the group
    /// advances with the index back at 0.
    /// </summary>
    public void AdvanceToNextQuestion()
    {
        if (NudgeData.IsNudgeMode())
        {
            NudgeData.repeatQuestionIndex++;
        }
        else
        {
            if (GetCurrentRound() == 2)
            {
                AdvanceRound3QuestionCounter();
                return;
            }

            QuestionGroup qg = GetCurrentQuestionGroup();
            if (qg != null && GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
            {
                indexIntoQuizQuestionGroup++;
                if (indexIntoQuizQuestionGroup >= qg.question.Count)
                {
                    indexIntoQuizQuestionGroup = 0;
                    GeneralData.savedData.shuffledQuestionsData.IncrementCurrentQuestionIndex(TopicIndex, round);
                }
            }
            else
            {
                GeneralData.savedData.shuffledQuestionsData.IncrementCurrentQuestionIndex(TopicIndex, round);
            }
            SetupQuestionGroupIndex();
        }
    }

    public int NumberOfQuestions()
    {
        return GeneralData.savedData.shuffledQuestionsData.NumberOfQuestions(TopicIndex, GetCurrentRound());
    }

    /// <summary>
    /// Skipped in AllQuestionsPlusAlternatives, so the existing order is kept there. Each
    /// permutation is shuffled in place; assigning the result back stores the same array.
    /// </summary>
    public static void ShuffleIndexMashup()
    {
        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
        {
            return;
        }

        indexMashup[0] = ShuffleArray2(indexMashup[0]);
        indexMashup[1] = ShuffleArray2(indexMashup[1]);
        indexMashup[2] = ShuffleArray2(indexMashup[2]);
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so a group of 3 yields 0, 1 or 2. Round 2
    /// always uses alternative 0. The debug mode returns early so the sequential index set by
    /// AdvanceToNextQuestion is kept.
    /// </summary>
    static void SetupQuestionGroupIndex()
    {
        if (NudgeData.IsNudgeMode() == false)
        {
            int thisRound = GetCurrentRound();
            if (thisRound == 2)
            {
                indexIntoQuizQuestionGroup = 0;
            }
            else
            {
                if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
                {
                    return;
                }
                int 
                    index = GetQuestionGroupIndex();
                QD_Topic theTopic = GetCurrentTopic();
                Round theRound = theTopic.round[thisRound];
                QuestionGroup questionGroup = theRound.questionGroup[index];
                int count = questionGroup.question.Count;
                indexIntoQuizQuestionGroup = UnityEngine.Random.Range(0, count);
            }
        }
    }

    /// <summary>
    /// Picks which indexMashup permutation fits the question. With round-one questions it uses the
    /// wrong-answer count minus one (2 wrong answers gives 1, the three-slot array). When there are
    /// no wrong answers it falls back to the answer count minus two. Without round one it always
    /// uses the answer count minus two (4 answers gives 2).
    /// </summary>
    int GetIndexIndex(QD_Question question)
    {
        if (NoRoundOneQuestions() == false )
        {
            // #19
            if ((question.wrong != null) && (question.wrong.Count > 0))
            {
                return question.wrong.Count - 1;
            }
            else
            {
                return question.GetNumberOfAnswers() - 2;
            }
        }
        else
        {
            return question.GetNumberOfAnswers() - 2;  // one correct and 1 for the index.
        }
    }

    public int GetNumberOfAnswers(QD_Question question)
    {
        return question.GetNumberOfAnswers();
    }

    /// <summary>
    /// Builds a text dump of the permutation this question uses, with one space after each entry.
    /// </summary>
    public string DEBUG_GetIndexMashupString(QD_Question question)
    {
        int indexIndex = GetIndexIndex(question);
        string str = "Index Mashup :";
        for (int i = 0; i < indexMashup[indexIndex].Length; i++)
        {
            str = str + indexMashup[indexIndex][i] + " ";
        }

        return str;
    }

    /// <summary>
    /// 7/2/23 - Called only for #19
    /// </summary>
    public void MoveAnswerByIndexToBottom(int index, QD_Question question)
    {
        int   indexIndex    =   GetIndexIndex(question);

        int lastIndex = indexMashup[indexIndex].Length - 1;

        int temp = indexMashup[indexIndex][lastIndex];
        indexMashup[indexIndex][lastIndex] = indexMashup[indexIndex][index];
        indexMashup[indexIndex][index] = temp;
    }

    /// <summary>
    /// Texts are read through the current permutation, so index is a display slot, the same kind of
    /// slot that MoveAnswerByIndexToBottom swaps. Only the first matching answer is moved.
    /// </summary>
    public void ReshuffleIndexSoSomeAnswersAtBottom(QD_Question question)
    {
        int numberofAnswers = Instance.GetNumberOfAnswers(question);

        // See if any of the answer have the special #19 "all of the above" - if so move it to the bottom of the list of indexes.
        if (numberofAnswers > 2)         // can't move when there are only 2
        {
            for (int index = 0; index < numberofAnswers; index++)
            {
                string answer = Instance.GetAnswerText(index, question).ToLower();

                if (alloftheabovePhrases.Contains(answer))
                {
                    Instance.MoveAnswerByIndexToBottom(index, question);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps a display slot to answer text through the permutation: 0 gives the correct answer and k
    /// gives wrong answer k-1. Slots past the permutation give an empty string, and the warning is
    /// skipped when round one is off.
    /// </summary>
    public string GetAnswerText(int index, QD_Question question)
    {
        int indexIndex = GetIndexIndex(question);

        if (index >= indexMashup[indexIndex].Length)
        {
            // Don't log the error if it's no round one questions
            if (!NoRoundOneQuestions())
            {
                Debug.LogWarning("Oops off the end indexIndex=" + indexIndex + " index=" + index + " indexMashup[indexIndex].Length = " + indexMashup[indexIndex].Length);
            }
            return string.Empty;
        }
        if (indexMashup[indexIndex][index] == 0)
        {
            return question.GetCorrectAnswer().answer;
        }
        else
        {
            return question.GetWrongAnswer(indexMashup[indexIndex][index] - 1).answer;
        }
    }
    /// <summary>
    /// Explanations come only from wrong answers. The correct answer's slot (value 0) and any value
    /// above 3 both return the literal "Error" text.
    /// </summary>
    public string GetAnswerExplanation(int index, QD_Question question)
    {
        int indexIndex = GetIndexIndex(question);
        if (index >  indexMashup[indexIndex].Length)
        {
            indexIndex = GetIndexIndex(question);
        }
        switch (indexMashup[indexIndex][index])
        {
            case 0:
                {
                    return "Error";
                }
            case 1:
                {
                    return question.GetWrongAnswer(0).explain;
                }
            case 2:
                {
                    return question.GetWrongAnswer(1).explain;
                }
            case 3:
                {
                    return question.GetWrongAnswer(2).explain;
                }
            default:
                {
                    return "Error";
                }
        }
    }

    public string GetAnswerExplanation(int index)
    {
        return GetAnswerExplanation(index, GetCurrentQuestion());
    }

    /// <summary>
    /// When alwaysCorrect is set, the debug helper decides the result. Otherwise a single-correct
    /// question (numberCorrect 0) is right only on the slot mapped to 0. With numberCorrect n,
    /// answer ids below n count as correct, so numberCorrect 2 accepts ids 0 and 1.
    /// </summary>
    public bool IsCorrectAnswer(int answerNumber, QD_Question question)
    {
        if (GeneralData.debugInfo.alwaysCorrect)
        {
            return GeneralData.debugInfo.Correct();
        }
        int indexIndex = GetIndexIndex(question);
        if (question.numberCorrect == 0)                                // If no numberCorrect then only 1 correct answer
        {                                                               // which is perhaps not the best way to check for that.
            if (indexMashup[indexIndex][answerNumber] == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return (indexMashup[indexIndex][answerNumber] < question.numberCorrect);
        }
    }

    /// <summary>
    /// Works as the inverse of the permutation: returns the display slot showing answer id
    /// answerNumber, or -1 with an error when no slot holds it. Example: [2,0,1] with answerNumber
    /// 1 gives 2.
    /// </summary>
    public int AnswerIndex(int answerNumber, QD_Question question)
    {
        int indexIndex = GetIndexIndex(question);

        {
            for (int lp = 0; lp < question.GetNumberOfAnswers(); lp++)
            {
                if (indexMashup[indexIndex][lp] == answerNumber)
                {
                    return lp;
                }
            }
        }
        Debug.LogError("AnswerIndex undefined result");
        return -1;
    }

    public bool IsCorrectAnswer(int answerNumber)
    {
        return IsCorrectAnswer(answerNumber, GetCurrentQuestion());
    }

    /// <summary>
    /// Only single-correct questions can be partial. The result is the partial flag of the answer
    /// whose id the slot maps to. It is false when answers is null, the id is out of range, or
    /// alwaysCorrect is on.
    /// </summary>
    public bool IsPartialAnswer(int answerNumber, QD_Question question)
    {
        if (GeneralData.debugInfo.alwaysCorrect)
        {
            return false;
        }
        int indexIndex = GetIndexIndex(question);

        if (question.numberCorrect == 0)                                // If no numberCorrect then only 1 correct answer
        {                                                               // which is perhaps not the best way to check for that.
            if (question.answers != null)
            {
                if (indexMashup[indexIndex][answerNumber] < question.answers.Count)
                {
                    return question.answers[indexMashup[indexIndex][answerNumber]].partial;
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Finds the display slot holding answer id 0, or returns -1 when the permutation has none.
    /// </summary>
    public int GetIndexOfCorrectAnswer(QD_Question question)
    {
        int indexIndex = GetIndexIndex(question);
        for (int lp = 0; lp < indexMashup[indexIndex].Length; lp++)
        {
            if (indexMashup[indexIndex][lp] == 0)
            {
                return lp;
            }
        }
        return -1;
    }

    public int GetIndexOfCorrectAnswer()
    {
        return GetIndexOfCorrectAnswer(GetCurrentQuestion());
    }
    #region Save and Load Functions

    /// <summary>
    /// Writes the topics as indented JSON with Newtonsoft.Json.
    /// </summary>
    public static string Serialize(QD_Topics value)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented);
    }

    /// <summary>
    /// Fisher-Yates shuffle run from the end: each step swaps a random element from the unshuffled
    /// prefix into position i-1. The array is shuffled in place and the same array is returned.
    /// </summary>
    static int[] ShuffleArray(int[] array)
    {
        for (int i = array.Length; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i);

            int k = array[j];
            array[j] = array[i - 1];
            array[i - 1] = k;
        }
        return array;
    }

    /// <summary>
    /// Fisher-Yates shuffle run from the front: position i takes a random element from i to the
    /// end. Shuffles in place and returns the argument itself.
    /// </summary>
    public static int[] ShuffleArray2(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            int j = Random.Range(i, array.Length);
            int k = array[i];
            array[i] = array[j];
            array[j] = k;
        }
        return array;
    }

    /// <summary>
    /// Runs from SetRound after round is stored, because SetupQuestionGroupIndex reads the current
    /// round. Without quiz data it logs a warning and does nothing.
    /// </summary>
    static void SetupQuestionsFromTopic()
    {
        if (GameDataJSON_Data.data.quiz == null)
        {
            Debug.LogWarning("Oops - qc == null");
            return;
        }

        GeneralData.savedData.shuffledQuestionsData.MoveRequiredQuestionsToTop(GameDataJSON_Data.data, TopicIndex);
        SetupQuestionGroupIndex();
    }

    #endregion
    #region Round 3 Questions
    /// <summary>
    /// Clears the collected questions and resets the position, so the next round three starts from
    /// an empty list.
    /// </summary>
    public void WipeRound3List()
    {
        round3Questions.Clear();
        round3CurrentQuestion = 0;
    }

    public void AddCurrentQuestionToRound3()
    {
        AddRound3Question(GetCurrentQuestion());
    }

    public void AddRound3Question(QD_Question question)
    {
        round3Questions.Add(question);
    }

    public static int GetNumberofRound3Questions()
    {
        return round3Questions.Count;
    }

    /// <summary>
    /// Temp - return dummy for now to keep the base game working!!!
    /// This should always be in Round 3 mode and this function
    /// might be redundant???
    /// </summary>
    public QD_Question GetCurrentRound3Question()
    {
        if (round3Questions.Count == 0)
        {
            AddRound3Question(DEBUG_GetRound2Question());
        }
        return round3Questions[round3CurrentQuestion];
    }

    /// <summary>
    /// Wraps to 0 after the last collected question, so round three cycles through the list.
    /// </summary>
    public void AdvanceRound3QuestionCounter()
    {
        round3CurrentQuestion++;
        if (round3CurrentQuestion >= GetNumberofRound3Questions())
        {
            round3CurrentQuestion = 0;
        }
    }

    #endregion


    /// <summary>
    /// Adds the best scores of the first two rounds, each being the maximum questions per round
    /// times that round's points per correct answer. Example: 5 questions at 10 and 20 points gives
    /// 50 + 100 = 150.
    /// </summary>
    public static int GetMaxScoreForAllRounds(bool bNinjaMode)
    {
        return 	(QuizQuestionsData.MaxQuestionsPerRound * ScoreSystem.scoreValues.round[0].correct +
				        QuizQuestionsData.MaxQuestionsPerRound * ScoreSystem.scoreValues.round[1].correct);
    }

    /// <summary>
    /// Needs Instance to be set by Awake, because the coroutine runs on that MonoBehaviour.
    /// </summary>
    public static void GetLeaderboardsForTopics()
    {
        Instance.StartCoroutine(GetLeaderboardsForTopics_CoRoutine());        
    }

    /// <summary>
    /// Requests one leaderboard per topic and waits one second between requests. Nothing is
    /// requested when quiz data or its topic list is missing.
    /// </summary>
    public static IEnumerator GetLeaderboardsForTopics_CoRoutine()
    {
        if (GameDataJSON_Data.data.quiz != null && GameDataJSON_Data.data.quiz.topic != null)
        {
            foreach (QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
            {
                Leaderboards.GetLeaderboardFromServer(topic.topicID, 100);
                yield return new WaitForSeconds(1);
            }
        }
    }

    /// <summary>
    /// True when the quiz extra settings switch round one off for every topic, or when the current
    /// topic's STANDARD round has no question groups. Missing game data gives false.
    /// </summary>
    public static bool NoRoundOneQuestions()
    {
        if (GameDataJSON_Data.data == null)
        {
            return false;
        }

        // It's either set in the data for all questions in the message or
        // defined per topic - the topic we just use the topic at the minute.
        return (
            (GameDataJSON_Data.data.quiz.extraSettings != null && GameDataJSON_Data.data.quiz.extraSettings.noRoundOne == true) ||
            GetCurrentTopic().round[(int)Topic_Type.STANDARD].questionGroup.Count == 0
            );
    }
}
