/*
 * Runs a graded quiz round in two phases, driven by UI callbacks. In the first phase, flash cards
 * flip between a question card and its answer card; in the second, the player answers timed
 * multiple-choice questions. OnEnable resets the counters and the shared QuizQuestionsData
 * position, then SetupQuestionCard fills the flash cards; OnClickNextCard advances, and
 * OnAnswerNext switches to SetupQuestion and GotoQuestion once the flash cards run out. Update
 * counts the question timer down, and an answer click or a timeout scores the result and flashes a
 * button in a coroutine. That coroutine closes the card with a callback that either moves on or
 * opens the explain card, so each step runs only when the previous Open or Close finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuizCardGame : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static QuizCardGame instance;

    public PlaceholderPanel placeholderPanel;

    public QuizCard cardQuestion;
    public QuizCard cardAnswer;
    /// <summary>
    /// The timed multiple-choice card; explain is the card that shows the correct answer after a
    /// wrong answer or a timeout.
    /// </summary>
    public QuizCard question; 
    public QuizCard explain;
    public EMOpenCloseMotion selections;
    public EMOpenCloseMotion nextCard;

    QD_Question currentQuestion;

    /// <summary>
    /// Group index read at enable time and restored when the timed questions start, while the flash
    /// cards always run from group 0.
    /// </summary>
    int questionIndex = 0;
    /// <summary>
    /// Refreshed by GotoQuestion and the feedback coroutines; OnQuestionWrong and OnClickQuestion
    /// index it by answer number, so button i must stay answer i.
    /// </summary>
    List<Button> selects;
    /// <summary>
    /// Latest result, written by OnClickSelect or OnTimeout and read later by OnQuestionWrong to
    /// pick its message.
    /// </summary>
    QuizQuestionsGame.AnswerResult answerResult;

    public List<QuizQuestionsGame.AnswerResult> answersArray;

    int correctAnswers = 0;
    int wrongAnswers = 0;
    int scoreThisRound = 0;
    float gameElapsedTime = 0f;
    /// <summary>
    /// Counts items shown in the current phase; it is reset to 0 when the flash cards give way to
    /// the timed questions.
    /// </summary>
    int questionsAsked = 0;
    /// <summary>
    /// Seconds per question; it divides the timer for both the display fraction and the time bonus,
    /// so it must be non-zero.
    /// </summary>
    public float questionTime = 60f;

    float questionTimer = 0f;
    bool timed = false;

    /// <summary>
    /// Largest possible time bonus, awarded in proportion to the time left.
    /// </summary>
    public int timerValue = 10000;
    public Color buttonNeutral;
    public Color buttonCorrect;
    public Color buttonWrong;


    #region Awake/OnEnable 

    private void Awake()
    {
        instance = this;
    }

    public void OnEnable() 
    {
        GeneralData.ValidateShuffledQuestionData();
        
        cardQuestion.Initialise();
        cardAnswer.Initialise();

        question.Initialise();
        explain.Initialise();

        selections.gameObject.SetActive(false);
        nextCard.gameObject.SetActive(false);
        
        // The group index is read only after the round is set, so it belongs to the graded round;
        // the reset to group 0 below comes afterwards.
        QuizQuestionsData.SetRound((int)GeneralData.RoundNumber.GRADED);
        questionIndex = QuizQuestionsData.GetQuestionGroupIndex();

        answersArray = new List<QuizQuestionsGame.AnswerResult>();

        correctAnswers = wrongAnswers = scoreThisRound = 0;
        gameElapsedTime = 0f;
        questionsAsked = 0;

        QuizQuestionsData.SetQuestionGroupIndex(0);
        QuizQuestionsData.SetRound((int)GeneralData.RoundNumber.GRADED);
        GeneralData.Round = (int)GeneralData.RoundNumber.GRADED;

        QuizQuestionsData.Instance.ClearAsked();

        // When there is no current question, no card opens and the round does not start.
        if (SetupQuestionCard())
        {
            cardQuestion.Open();
        }
    }

    #endregion

    #region Update

    /// <summary>
    /// The elapsed time also grows during flash cards and animations. The clamp pins the timer at
    /// exactly 0f, so the equality test can fire, and timed is cleared first so that OnTimeout runs
    /// once per question.
    /// </summary>
    void Update()
    {
        // increment game elapsed time
        gameElapsedTime += Time.deltaTime;

        // we have a question that is timed and currently the timer is running ...
        if (currentQuestion != null && timed)
        {
            // decrement the timer
            questionTimer -= Time.deltaTime;
            // clamp the timer value between 0.0f and question time
            questionTimer = Mathf.Clamp(questionTimer, 0f, questionTime);

            // animate the timer
            question.SetTimer(questionTimer / questionTime, timerValue);

            // check for out of time case
            if (questionTimer == 0f)
            {
                // turn off question timer
                timed = false;

                // handle out of time case
                OnTimeout();
            }
        }
    }

    #endregion

    #region Video 

    /// <summary>
    /// Returns false, so SetupQuestion always takes the text branch and enables the header.
    /// </summary>
    bool SetupVideo()
    {
        return false;
    }

    void PauseVideo()
    {
    }

    void PlayVideo()
    {
    }

    #endregion

    #region Setup Cards

    // setup the question card 
    bool SetupQuestionCard()
    {
        // get current question 
        currentQuestion = QuizQuestionsData.Instance.GetCurrentQuestion();

        // A null question makes this return false, which OnAnswerNext takes as the end of the
        // flash cards. hints[0] is read, so each question needs at least one hint.
        if (currentQuestion != null)
        {
            // Tokens have to be converted before any text is copied onto the cards.
            QuestionFixup();

            // do question text translation in controller
            cardQuestion.question.text = currentQuestion.question;
            // do question explanation translation in controller
            cardQuestion.explanation.text = currentQuestion.hints[0];

            // answer card
            cardAnswer.question.text = currentQuestion.GetCorrectAnswer().answer;
            // The answer side shows the correct answer with its explanation.
            cardAnswer.explanation.text = currentQuestion.GetCorrectAnswer().explain;

            return true;
        }
        return false;
    }

    // replace any special characters (e.g. "<cr>") sent from local or remote database question
    void QuestionFixup()
    {
        // Running this again on an already converted question changes nothing, since no "<cr>"
        // tokens remain.
        currentQuestion.question = currentQuestion.question.Replace("<cr>", "\n");
        currentQuestion.GetCorrectAnswer().answer = currentQuestion.GetCorrectAnswer().answer.Replace("<cr>", "\n");
        currentQuestion.GetCorrectAnswer().explain = currentQuestion.GetCorrectAnswer().explain.Replace("<cr>", "\n");

        for (int i = 0; i < currentQuestion.hints.Count; i++)
        {
            currentQuestion.hints[i] = currentQuestion.hints[i].Replace("<cr>", "\n");
        }
    }


    // setup the question card and load in a new question from the question manager
    bool SetupQuestion()
    {
        // get current question 
        currentQuestion = QuizQuestionsData.Instance.GetCurrentQuestion();

        if (currentQuestion != null)
        {
            QuestionFixup();

            // activate video if required or question text
            if (SetupVideo())
            {
                question.question.text = string.Empty;
                if (question.questionHeader != null)
                    question.questionHeader.enabled = false;
            }
            else
            {
                // do question text translation in controller
                question.question.text = currentQuestion.question;
                if (question.questionHeader != null)
                    question.questionHeader.enabled = true;
            }
            
            // A second hint is preferred for the timed card: with hints ["a","b"] it shows "b",
            // and with a single hint it reuses hints[0], which the flash card also showed.
            if (currentQuestion.hints.Count > 1)
            {
                // do question explanation translation in controller
                question.explanation.text = currentQuestion.hints[1];
            }
            else
            {
                question.explanation.text = currentQuestion.hints[0];
            }
            // The hint panel starts hidden; OnClickQuestion reveals it.
            question.explanation.transform.parent.gameObject.SetActive(false);

            explain.question.text = currentQuestion.GetCorrectAnswer().answer;
            explain.explanation.text = currentQuestion.GetCorrectAnswer().explain;

            // assuming we have time constraint then the time value goes from 1.0 to 0.0 
            timed = false;
            // The timer is set full, but timed stays false until GotoQuestion, so the countdown
            // starts only when the card opens.
            questionTimer = this.questionTime;
            question.timer.fillAmount = questionTimer / questionTime;
            question.SetTimer(questionTimer / questionTime, timerValue);

            // Re-enables the card button that the feedback coroutines disable.
            question.GetComponentInChildren<Button>(true).interactable = true;

            QuizQuestionsData.ShuffleIndexMashup();

            return true;
        }

        return false;
    }



    #endregion

    #region OnClickCardQuestion

    public void OnClickCardQuestion()
    {
        // Flip chain: the question card closes, then the answer card opens, then the next button
        // appears.
        cardQuestion.Close(ClickCardQuestionCloseEnd);
    }


    public void ClickCardQuestionCloseEnd()
    {
        cardAnswer.Open(ClickCardAnswerOpenEnd);
    }
    #endregion

    #region OnClickCardAnswer
    public void OnClickCardAnswer()
    {
        cardAnswer.Close(ClickCardAnswerCloseEnd);
    }
    /// <summary>
    /// Closing the answer side flips back to the question side; the next button stays open.
    /// </summary>
    public void ClickCardAnswerCloseEnd()
    {
        cardQuestion.Open();
    }

    public void ClickCardAnswerOpenEnd()
    {
        nextCard.gameObject.SetActive(true);
        nextCard.Open();
    }
    #endregion

    #region OnAnswerCloseNextCard

    /// <summary>
    /// Defers the advance to the end of the frame; only the path that closes the question side uses
    /// this, while the answer-side path calls OnAnswerCloseNextCard directly.
    /// </summary>
    void OnAnswerCloseNextCardWaitFrame() 
    {
        StartCoroutine(OnAnswerCloseNextCardWait());
    }

    IEnumerator OnAnswerCloseNextCardWait ()
    {
        yield return new WaitForEndOfFrame();
        OnAnswerCloseNextCard();
        yield return null;
    }


    /// <summary>
    /// The asked count and question position advance before the branch, so whichever loader runs
    /// next reads the following question.
    /// </summary>
    void OnAnswerCloseNextCard() 
    {
        // Procssed that have been asked
        QuizQuestionsData.Instance.IncrementAsked();

        // Getting to the next question
        QuizQuestionsData.Instance.AdvanceToNextQuestion();
        questionsAsked++;

        // A flash card leads on to the next one, and OnAnswerNext starts the timed questions once
        // every card has been shown. The OneQuestion debug mode always takes the question path.
        if (GeneralData.debugInfo.debugQuestionMode != DebugQuestionMode.OneQuestion)
        {
            OnAnswerNext();
        }
        else 
        {
            OnQuestionNext();
        }
    }


    void OnAnswerNext()
    {
        // SetupQuestionCard is evaluated first, so it always loads the next flash card. The phase
        // ends when there are none left or the count is reached: with 5 questions, the fifth
        // advance sets questionsAsked to 5 and switches to the timed questions.
        if (SetupQuestionCard() == false || questionsAsked >= QuizQuestionsData.Instance.NumberOfQuestions() || GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.OneQuestion)
        {
            // next card question/answer
            questionsAsked = 0;

            // Restores the group saved at enable time, so the timed questions come from that
            // group.
            QuizQuestionsData.SetQuestionGroupIndex(questionIndex);

            if (SetupQuestion() == true)
            {
                // next groupof questions
                GotoQuestion();
                // During timed questions the answer buttons drive progress, so the next button is
                // put away.
                nextCard.Close();
            }
        }
        else 
        {
            // show the question/answer card again.
            cardQuestion.Open();
        }

    }

    void OnQuestionNextCard()
    {
        // Procssed that have been asked
        QuizQuestionsData.Instance.IncrementAsked();

        // Getting to the next question
        QuizQuestionsData.Instance.AdvanceToNextQuestion();
        questionsAsked++;

        // If the asked count reads 0 after incrementing, flow returns to the flash-card path;
        // otherwise the next timed question loads.
        if (QuizQuestionsData.Instance.GetAsked() == 0 && GeneralData.debugInfo.debugQuestionMode != DebugQuestionMode.OneQuestion)
        {
            OnAnswerNext();
        }
        else
        {
            OnQuestionNext();
        }
    }


    void OnQuestionNext()
    {
        // SetupQuestion runs first even when the count is already reached. The round hands off
        // when there is no question, the count is met, or OneQuestion mode is on.
        if (SetupQuestion() == true && questionsAsked < QuizQuestionsData.Instance.NumberOfQuestions() && GeneralData.debugInfo.debugQuestionMode != DebugQuestionMode.OneQuestion)
        {
            // next groupof questions
            GotoQuestion();
            question.setActive = true;
            nextCard.Close();
        }
        else 
        {
            // With no further timed question, control passes to the placeholder panel.
            placeholderPanel.PanelButtonPressedWithAudio();
        }
    }


    /// <summary>
    /// The branch follows whichever card is still active, checked in this order. Each branch closes
    /// that card with a callback that carries the advance.
    /// </summary>
    public void OnClickNextCard()
    {
        nextCard.Close();
        if (cardAnswer.gameObject.activeSelf)
        {
            cardAnswer.Close(OnAnswerCloseNextCard);
        }
        else if (cardQuestion.gameObject.activeSelf)
        {
            cardQuestion.Close(OnAnswerCloseNextCardWaitFrame);
        }
        else if (question.gameObject.activeSelf)
        {
            // The question card is still showing, so the advance runs at once without closing it.
            OnQuestionNextCard();
        }
        else if (explain.gameObject.activeSelf)
        {
            // close the explain card.
            explain.Close(OnQuestionNextCard);
            // The answer buttons close together with the explain card.
            selections.Close();
        }
    }

    #endregion

    #region Explain Click on Card

    public void OnClickExplain()
    {
        OnClickNextCard();
    }

    #endregion

    #region Goto Question

    /// <summary>
    /// Button i shows answer i; surplus buttons are hidden. For example, 6 buttons and 4 answers
    /// leave buttons 0 to 3 visible and hide 4 and 5.
    /// </summary>
    void GotoQuestion()
    {
        // open the card 
        question.Open();
        // display the answers
        selections.gameObject.SetActive(true);
        selections.Open();
        // Starting the countdown here means Update only times questions that are on screen.
        timed = true;

        // get a list of all the clickable answer buttons 
        selects = selections.gameObject.GetComponentsInChildren<Button>(true).ToList();

        for (int i = 0; i < selects.Count; ++i)
        {
            Button b = selects[i];

            if (i < currentQuestion.GetNumberOfAnswers())
            {
                b.gameObject.SetActive(true);
                b.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = QuizQuestionsData.Instance.GetAnswerText(i, currentQuestion);
                // enable listener for the animations
                b.interactable = true;
                b.GetComponentInChildren<ColourPingPongImage>(true).ForceColor(buttonNeutral);
            }
            else
            {
                // turn off the not required buttons
                b.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    public void OnTimeout()
    {
        // A timeout flashes the correct answer's button in buttonCorrect, through the wrong-answer
        // path, so it still ends on the explain card.
        int correctIndex = QuizQuestionsData.Instance.GetIndexOfCorrectAnswer();

        answerResult = new QuizQuestionsGame.AnswerResult();
        answerResult.type = QuizQuestionsGame.AnswerResultType.OUTOFTIME;

        // A timeout is scored with the round's timeout value, and it gets no time bonus. It does not
        // change the correctAnswers or wrongAnswers counts.
        int value = ScoreSystem.scoreValues.round[(int)GeneralData.RoundNumber.GRADED].timeout;

        StartCoroutine(QuestionWrong(correctIndex, buttonCorrect));

        answersArray.Add(answerResult);
        // The score is added to the running total for the round.
        scoreThisRound += ScoreSystem.Score(value, null, 0, false);

        // Stats are pushed after every result, so the stored entry always holds the running
        // totals.
        GeneralData.ScoreEntry_SetStats(QuizQuestionsData.GetCurrentTopic(), GeneralData.Round, correctAnswers, wrongAnswers, 0, 0, scoreThisRound, gameElapsedTime);
        GeneralData.ScoreEntry_SetTopicAnswersInfo(answersArray, GeneralData.Round);
    }

    public void OnClickSelect(int answer)
    {
        answerResult = new QuizQuestionsGame.AnswerResult();

        int value = 0;
        // Stopping the timer first keeps Update from firing OnTimeout during the feedback
        // animation.
        timed = false;

        if (QuizQuestionsData.Instance.IsCorrectAnswer(answer))
        {
            answerResult.type = QuizQuestionsGame.AnswerResultType.CORRECT;
            correctAnswers++;

            // include timer value in score
            value = ScoreSystem.scoreValues.round[(int)GeneralData.RoundNumber.GRADED].correct;
            
            // calculate points awarded based on time to answer question
            value += (int)((questionTimer / questionTime) * timerValue);

            StartCoroutine(QuestionCorrect(answer));
        }
        else
        {
            answerResult.type = QuizQuestionsGame.AnswerResultType.WRONG;
            wrongAnswers++;
            // handle wrong answer animation and display;
            value = ScoreSystem.scoreValues.round[(int)GeneralData.RoundNumber.GRADED].incorrect;

            StartCoroutine(QuestionWrong(answer, buttonWrong));
        }

        answersArray.Add(answerResult);

        scoreThisRound += ScoreSystem.Score(value, null, 0, false);

        GeneralData.ScoreEntry_SetStats(QuizQuestionsData.GetCurrentTopic(), GeneralData.Round, correctAnswers, wrongAnswers, 0, 0, scoreThisRound, gameElapsedTime);
        GeneralData.ScoreEntry_SetTopicAnswersInfo(answersArray, GeneralData.Round);
    }


    #region QuestionWrong

    /// <summary>
    /// Locks the card and every answer button, colours the chosen one, then toggles its image 8
    /// times at 0.2 s, about 1.6 s in all. The even count ends where it started, and it is then
    /// forced visible anyway.
    /// </summary>
    IEnumerator QuestionWrong(int answer, Color wrongColour)
    {
        selects = selections.gameObject.GetComponentsInChildren<Button>(true).ToList();
        question.GetComponentInChildren<Button>(true).interactable = false;

        for (int i = 0; i < selects.Count; ++i)
        {
            selects[i].interactable = false;
        }
        selects[answer].GetComponentInChildren<ColourPingPongImage>(true).ForceColor(wrongColour);
        
        for (int i = 0; i < 8; ++i)
        {
            selects[answer].image.enabled = !selects[answer].image.enabled;
            yield return new WaitForSeconds(0.2f);
        }
        selects[answer].image.enabled = true;


        // OnQuestionWrong runs only once the question card has finished closing.
        question.Close(OnQuestionWrong);
        selections.Close();

        yield return null;
    }


    IEnumerator QuestionCorrect(int answer)
    {
        selects = selections.gameObject.GetComponentsInChildren<Button>(true).ToList();
        question.GetComponentInChildren<Button>(true).interactable = false;

        for (int i = 0; i < selects.Count; ++i)
        {
            selects[i].interactable = false;
        }
        selects[answer].GetComponentInChildren<ColourPingPongImage>(true).ForceColor(buttonCorrect);

        for (int i = 0; i < 8; ++i)
        {
            selects[answer].image.enabled = !selects[answer].image.enabled;
            yield return new WaitForSeconds(0.2f);
        }
        selects[answer].image.enabled = true;

        // A correct answer skips the explain card and advances as soon as the card closes.
        question.Close(OnQuestionCorrect);
        selections.Close();

        yield return null;
    }



    void OnQuestionCorrect()
    {
        OnClickNextCard();
    }

    void OnQuestionWrong()
    {
        for (int i = 0; i < selects.Count; ++i)
        {
            Button b = selects[i];
            b.interactable = false;
        }

        // Only WRONG and OUTOFTIME reach here; any other type leaves the instruction text
        // unchanged.
        switch (answerResult.type)
        {
            case QuizQuestionsGame.AnswerResultType.WRONG:
                explain.intruction.text = translate.instance.ConvertString("Sorry, you have answered incorrectly");
                break;
            case QuizQuestionsGame.AnswerResultType.OUTOFTIME:
                explain.intruction.text = translate.instance.ConvertString("Sorry, you ran out of timed");
                break;
        }

        // The next button appears only after the explain card has finished opening.
        explain.Open(OnExplainOpen);

    }

    #endregion

    void OnExplainOpen()
    {
        nextCard.gameObject.SetActive(true);
        nextCard.Open();
    }


    // reveal one extra answer
    public void OnClickQuestion()
    {
        // check if explanation is active meaning click came from teacher or through question card selection
        if (!question.explanation.transform.parent.gameObject.activeSelf)
        {
            // open up explanation
            question.explanation.transform.parent.gameObject.SetActive(true);

            // Draws indices until one is a wrong answer, then disables that button. Random.Range
            // with ints excludes the upper bound, so indices run from 0 to one less than the
            // answer count. This happens only on the first click per question, because the hint
            // panel stays active until SetupQuestion hides it again.
            while (true)
            {
                int answer = Random.Range(0, currentQuestion.GetNumberOfAnswers());

                if (QuizQuestionsData.Instance.IsCorrectAnswer(answer) == false)
                {
                    Button b = selects[answer];
                    b.interactable = false;
                    break;
                }
            }            
        }

    }


}
