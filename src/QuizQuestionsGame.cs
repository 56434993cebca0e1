using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine.Scripting;
using UnityEngine.UI;


public class QuizQuestionsGame : MonoBehaviour
{
 
	[System.Serializable]
	public class AnswerButtonData
	{
		public AnswerButtons	answerButtons;             // These are the buttons themselves
		public EMOpenCloseMotion answerButtonsOpenClose;   // This is the motion controller for moving them on/off
	}

 	public AnswerButtonData	answerButtonData { get; private set; }
 
	public AnswerButtonData[]		answerButtonDatas;            // there's one for each NUMBER of answers, we pick the opne we want at runtime, based on data from the DL
	
	public TextMeshProUGUI QuestionNumber;                  // X of X questions answered
	public TextMeshProUGUI QuestionTitle;                   // Sample question/exam question, can switch too.
	public TextMeshProUGUI QuestionText;                    // Actual question
	public EMOpenCloseMotion QuestionTextAnimation;         // Controls the moT
	public EMOpenCloseMotion QuestionNumberAnimation;       // Controls the move of the number0
	public EMOpenCloseMotion QuestionTitleAnimation;        // Controls the move of the title
	public TextMeshProUGUI timerText;                       // Text for timer	
	public Image			timerImage;                     // Image associated with the time
	public GameObject 		timerGraphic;                   // Object that the speed effect rotates around - in particular what it will inherit from
	public EMOpenCloseMotion	thisPanelOpenClose;         // Return so we can OC the topic panel



	public static string mutlichoiceText = "Select all that apply:";    // By default English, but overridds in multilingual scenarios
	public static string selectOneText = "Select one:";                 // By default English, but overridds in multilingual scenarios

	public enum AnswerResultType
	{
		NONE,
		CORRECT,
		WRONG,
		DONTKNOW,
		OUTOFTIME,
		PARTIAL
	}

	public class AnswerResult
	{
		public AnswerResultType type;       // 0 none, 1 correct,2 wrong,3 dont know, 4 out of time, 5 partial
		public int timeBonus;               // how much to increase score by - Only for Round1
		public int nudgeScore;              // what to PASS BACK TO THE SERVER: What did we score? (round1) Independant of the type - function of only the time, out times/dontknow are 0
		public int maxNudgeScore;			// what to PASS BACK TO THE SERVER: What did we score? (round1) Independant of the type - function of only the time
	}

 
	private int 	questionCounter = 0;
	private List<ColourPingPongImage> buttonPingPong = new List<ColourPingPongImage>(); 
	private List<ColourPingPongImage> otherPingPong = new List<ColourPingPongImage>();
	private float	gameElapsedTime;
 
	private int scoreThisRound = 0;
	private int		correctAnswers = 0;
	private int		wrongAnswers = 0;
	private int		dontKnowAnswer = 0;
	private int		outOfTimeAnswer = 0;

	public float scoreHoldTime = 0.25f;     // This is how long the score holds up for after the UI has changed.

	public Image 			timerIcon;
	public Image			nudgeProgress;
	public Image			backgroundImage;

	public WrongOrDontKnowDialog	wrongOrDontKnowDialog;			// Dialog to show the answer in RoundX

	public Image 					questionBox;

	public VerticalLayoutGroup		overLayout;

	public LayoutElement			questionAndAnswer;
	public LayoutElement			questionAndAnswerText;
	public LayoutElement			titleNumberAndTimer;

	EMOpenCloseMotion				wrongAnswerOpenClose;        // This is the one in the dialog

	public List<Sprite>             	nudgeProgressImages;

	float dateTime;

	bool startCalled = false;

	[Header("This list is objects we should enable so this runs - just in case someone turned them off")]
	public GameObject[]				enableObjectList;

	[Header("This list is objects we should disabled so this runs - just in case a reset happened and didn't tidy things up")]
	public GameObject[]				disbaleObjectList;

	Color initialColor;

	Vector2 questionAndAnswerStartPosition;

	Color questionBoxColor;

	void Awake()
	{
		// Every button set starts hidden. SetupQuestion picks one per question.
		foreach(AnswerButtonData d in answerButtonDatas)
		{
			if(d.answerButtons.gameObject.activeSelf)
			{
				d.answerButtons.gameObject.SetActive(false);
			}
		}

		initialColor = timerGraphic.GetComponentInChildren<Image>().color;
		wrongAnswerOpenClose = wrongOrDontKnowDialog.GetComponentInChildren<EMOpenCloseMotion>();

		wrongOrDontKnowDialog.SetButtonCallback(OnClickedWrongAnswerOK);
		wrongOrDontKnowDialog.SetDialogueAsWrongDialog(true, false);

		ColourPingPongImage[] ColourPingPongImages = GetComponentsInChildren<ColourPingPongImage>(true);

		foreach(ColourPingPongImage c in ColourPingPongImages)
		{
			// Pulse effects on answer buttons are kept apart so they can be switched off together
			// while no answer is allowed.
			if(c.GetComponentInParent<AnswerButtons>())
			{
				buttonPingPong.Add(c);
			}
			else
			{
				otherPingPong.Add(c);
			}
		}

		EnableObjects();
		if(questionBox)
		{
			questionBoxColor = questionBox.color;
		}
	}

	void DisableObjects()
	{
		foreach(GameObject g in disbaleObjectList)
		{
			if(g.activeSelf)
			{
				g.SetActive(false);
			}
		}
	}

	void EnableObjects()
	{
		foreach(GameObject g in enableObjectList)
		{
			if(!g.activeSelf)
			{
				g.SetActive(true);
			}
		}
	}

	void TimerIcon()
	{
		if(timerIcon)
		{
			timerIcon.gameObject.SetActive(false);
		}
		if(timerIcon)
		{
			RENSANOR.CourseData courseData = GeneralData.Instance.courseDataLoader.courseData;

			if(courseData)
			{
				if(GeneralData.Instance.courseDataLoader.courseDataSupplimental)
				{
					Debug.LogError("GeneralData.Instance.courseDataLoader.courseDataSupplimental");

					if(GeneralData.Instance.courseDataLoader.courseDataSupplimental.timerIcon)
					{
						Debug.LogError("GeneralData.Instance.courseDataLoader.courseDataSupplimental.timerIcon" + GeneralData.Instance.courseDataLoader.courseDataSupplimental.timerIcon.name);
						timerIcon.sprite = GeneralData.Instance.courseDataLoader.courseDataSupplimental.timerIcon;
						timerIcon.gameObject.SetActive(true);
					}
				}
				else if(courseData.timerIcon)
				{
					timerIcon.sprite = courseData.timerIcon;
					timerIcon.gameObject.SetActive(true);
				}

				if(backgroundImage && courseData.backgroundImage)
				{
					backgroundImage.sprite = courseData.backgroundImage;
				}
			}
		}
	}

	void Start()
	{
		startCalled = true;
		ResetAnimations();
		StartOrOnEnable();
	}

	void MarkPassFail(AnswerResultType type, int timeBonus = 0)
	{
		answerResult.type = type;
		answerResult.timeBonus = timeBonus;
		// nudgeScore is always taken from the time left, whatever the result. OutOfTime then
		// overwrites it in nudge mode.
		answerResult.nudgeScore = GetCountDownScore();
	}
	

	bool IsRoundOneOldScoreSystem()
	{
		// The old score system applies only to the sample round when score_version is 0. In that
		// case there is no timer and no countdown text.
		return GeneralData.Round == (int)GeneralData.RoundNumber.SAMPLE && GameDataJSON_Data.data.score_version == 0;
	}

	void ResetAnimations()
	{
 		wrongOrDontKnowDialog.gameObject.SetActive(false);
	}

	void StartOrOnEnable()
	{
		wrongOrDontKnowDialog.SetOnClose(null);
		wrongOrDontKnowDialog.gameObject.SetActive(false);
		GeneralData.ValidateShuffledQuestionData();
 
		if(GeneralData.Round != (int)GeneralData.RoundNumber.PRACTICE)
 			GeneralData.Round = (int)GeneralData.RoundNumber.GRADED;
		// SetRound can change the requested graded round, so the value it returns is the one kept.
		GeneralData.Round = QuizQuestionsData.SetRound(GeneralData.Round);
		NudgeData.repeatQuestionIndex = 0;      // reset that we're watching the repeats for this particular quesiton
		// Set to -1 so that GotoNextQuestion's increment makes the first question 0.
		questionCounter = -1;
		currentQuestion = null;
		GotoNextQuestion();

		timerImage.enabled = true;
 
		thisPanelOpenClose.Open(false);
		if(!NudgeData.IsNudgeMode())
		{
			answersArray = new List<AnswerResult>();
 
			if(timerIcon)
			{
				timerIcon.gameObject.SetActive(true);
			}
			if(nudgeProgress)
			{
				nudgeProgress.gameObject.SetActive(false);
			}
			switch(GeneralData.Round)
			{
			case (int)GeneralData.RoundNumber.SAMPLE:
				if(GameDataJSON_Data.data.score_version == 0 ) // old scoring version
				{
 					timerImage.enabled = false;
				}
 				break;
			case (int)GeneralData.RoundNumber.GRADED:
				QuizQuestionsData.Instance.WipeRound3List();
				break;
			case (int)GeneralData.RoundNumber.PRACTICE:
				break;
			}
		}
		else
		{

			if(GeneralData.Round == (int)GeneralData.RoundNumber.SAMPLE)
			{
				answersArray = new List<AnswerResult>();
			}
			if(timerIcon)
			{
				timerIcon.gameObject.SetActive(false);
			}
			if(nudgeProgress)
			{
				nudgeProgress.gameObject.SetActive(true);
			}
		}

		scoreThisRound = 0;
		correctAnswers = 0;
		wrongAnswers = 0;
		dontKnowAnswer = 0;
		outOfTimeAnswer = 0;
	}

	void OnEnable()
	{
		TimerIcon();
		DisableObjects();
		done = false;
		QuestionText.gameObject.SetActive(false);
		answerButtonData = null;

		if(GeneralData.Round == (int)GeneralData.RoundNumber.SAMPLE)
		{
			LeaderboardScores leaderboardScores = Leaderboards.GetLeaderboardFromTopicID(ComplianceGame.GetCurrentTopicID());

			// Rounding infinity gives the lowest int, so any real score beats it when no
			// leaderboard entry exists.
			GeneralData.Instance.PreviousBest = -Mathf.RoundToInt(Mathf.Infinity);

			LeaderboardScores.ScoreEntry myScore = null;
			if(leaderboardScores!=null)
			{
				leaderboardScores.FindMyScore(GeneralData.Public_id, out myScore);
			}
			if(myScore!=null)
			{
				GeneralData.Instance.PreviousBest = myScore.score;
			}
		}

		if(timerImage)
			timerImage.fillAmount = 1.0f;

		TimeCountdown = false;

		TurnOnAllPulseButtonEffects(false);

		// Setting this to 2 puts the screen back into the question-playing state for
		// CheckAllMovedOut.
		quizPlaying = 2;
		gameElapsedTime = 0;
		dateTime = Time.time;


		// Kick off the motion system correctly.
		// Unity only supports making a call to MoveInFinihed if a behavioiur is enabled
		// When we start, these scripts never get a start call (because they are disabled)
		// We cannot use this approach to get a 1st call - this will then allow Move... to do what it needs to.

		if(startCalled)
		{
			ResetAnimations();
			StartOrOnEnable();
		}
	}

	string GetQuestionTitle()
	{
		string questionTitle = string.Empty;

		QD_Topic currentTopic = QuizQuestionsData.GetCurrentTopic();
 
		if(currentTopic != null )
		{
			questionTitle = currentTopic.heading;
		}
		return(questionTitle);
	}

	bool answerSelected = false;

	public List<AnswerResult> answersArray;
 
	AnswerResult answerResult;

	QD_Question currentQuestion;
 
	List<string> correctAnswerText;
 
	public void SetupQuestion()
	{
 		DEBUG.indexOfCorrectAnswer = -1;
		DEBUG.clickAnswer = false;

		switch(currentQuestion.type)
		{
		case QD_Question.Type.TrueFalse:
			// Slot 1 is the two-button set, 0 the multi-select set, and 2 to 4 the single-answer
			// sets chosen by answer count.
			answerButtonData = answerButtonDatas[1];
			break;
		case QD_Question.Type.MultiAnswer1:
		case QD_Question.Type.MultiAnswer2:
		case QD_Question.Type.MultiAnswer3:
		case QD_Question.Type.MultiAnswer4:
			answerButtonData = answerButtonDatas[0];
			break;
		case QD_Question.Type.SingleAnswer:
			if(currentQuestion.GetNumberOfAnswers()==2)
			{
				answerButtonData = answerButtonDatas[4];
			}
			else if(currentQuestion.GetNumberOfAnswers()==3)
			{
				answerButtonData = answerButtonDatas[3];
			}
			else
			{
				answerButtonData = answerButtonDatas[2];
			}
			break;
 
		case QD_Question.Type.Undefined:

			if(currentQuestion.numberCorrect > 0)
			{
				answerButtonData = answerButtonDatas[0];
			}
			else if(currentQuestion.GetNumberOfAnswers()==2)
			{
				answerButtonData = answerButtonDatas[1];
			}
			else if(currentQuestion.GetNumberOfAnswers()==3)
			{
				answerButtonData = answerButtonDatas[3];
			}
			else
			{
				answerButtonData = answerButtonDatas[2];
			}
			break;
		default:
 			Debug.LogError("Unrecognized question type " + currentQuestion.type);
			break;
		}

 
		if(NudgeData.IsNudgeMode())
		{
			NudgeData.Question nudgeQuestion = NudgeData.GetQuestion(QuizQuestionsData.GetCurrentRound());
			int repeat = nudgeQuestion.repeat;
			if(nudgeQuestion.repeat == 0)
			{
				nudgeProgress.enabled = false;
			}
			else
			{
				nudgeProgress.enabled = true;
				// The repeat count is capped at the last progress sprite so it stays inside the
				// list.
				if(repeat >= nudgeProgressImages.Count)
				{
					repeat = nudgeProgressImages.Count - 1;
				}
				nudgeProgress.sprite = nudgeProgressImages[repeat];
			}
		}

		answerSelected = false;



		if(IsRoundOneOldScoreSystem())
		{
			timerText.text = string.Empty;
		}
		else if(NudgeData.IsNudgeMode())
		{
			NudgeData.Question nudgeQuestion = NudgeData.GetQuestion(QuizQuestionsData.GetCurrentRound());
			int score = NudgeData.AnswerScore(nudgeQuestion);
			// At a full timer the time bonus equals the base score, so the starting text shows
			// double.
			timerText.text = (score + score).ToString() ;
		}
		else
		{
			timerText.text = (ScoreSystem.scoreValues.round[GeneralData.Round].timeAddScore[0] + ScoreSystem.scoreValues.round[GeneralData.Round].correct).ToString();
		}


		timerGraphic.GetComponentInChildren<Image>().color = initialColor;                  // Reset the colour

		QuizQuestionsData.ShuffleIndexMashup();            // This shuffles every time we ask for the question, as opposed to changing topic

		// The correct-answer text list is only built for questions with more than two answers. It
		// is null for two-answer questions.
		if (currentQuestion.GetNumberOfAnswers() > 2)
		{
			correctAnswerText = new List<string>();

			for (int i = 0; i < currentQuestion.GetNumberOfAnswers(); i++)
			{
				if (QuizQuestionsData.Instance.IsCorrectAnswer(i, currentQuestion))
				{
					correctAnswerText.Add(QuizQuestionsData.Instance.GetAnswerText(i, currentQuestion));
				}
			}
		}
		else
		{
			correctAnswerText = null;
		}

		if (QuestionTitle != null)
		{
			QuestionTitle.text = GetQuestionTitle();
			// This reshuffle must happen before the DEBUG snapshot, so the recorded correct-answer
			// index matches what is shown.
			QuizQuestionsData.Instance.ReshuffleIndexSoSomeAnswersAtBottom(currentQuestion);  // This will shuffle again, but also puts corrects at the bottom IF the question demands it.
			DEBUG.question = currentQuestion;
			DEBUG.indexIntoQuizQuestionGroup = QuizQuestionsData.GetIndexIntoQuizQuestionGroup();
			DEBUG.questionUID = QuizQuestionsData.Instance.GetQuestionUniqueID();
			DEBUG.indexOfCorrectAnswer = QuizQuestionsData.Instance.GetIndexOfCorrectAnswer();
			DEBUG.questionGroupIndex = QuizQuestionsData.GetQuestionGroupIndex();
			DEBUG.topicIndex = QuizQuestionsData.GetTopicCount();
			
			if(currentQuestion != null)
			{
				QuestionText.text = currentQuestion.question;
			}

			switch(GeneralData.debugInfo.debugQuestionMode)
			{
			case DebugQuestionMode.AllQuestions:
			case DebugQuestionMode.AllQuestionsPlusAlternatives:
				int alt;
				int id = QuizQuestionsData.Instance.GetCurrentQuestionIDAndIndex(out alt);
				QuestionNumber.text = "Question " + (questionCounter + 1) + " of " + QuizQuestionsData.GetQuestionsPerRound() + " - ID:"+ id + " (" + alt + ")"; // questionCounter until proved otherwise.
				break;
			default:
				QuestionNumber.text = string.Format(translate.instance.ConvertString("Question {0} of {1}"), (questionCounter + 1), QuizQuestionsData.GetQuestionsPerRound()); // questionCounter until proved otherwise.
				break;
			}
		}

		// A new result is added to answersArray for every question shown, so its index follows the
		// question order.
		answerResult = new AnswerResult();
		answersArray.Add(answerResult);
 
	}

	public void SelectivelyAddQuesitonToRound3()
	{
		if(GeneralData.Round == (int)GeneralData.RoundNumber.GRADED)
			QuizQuestionsData.Instance.AddCurrentQuestionToRound3();
	}


	public void OutOfTime()
	{
		GAWrapper.Marker("Questions " + GeneralData.Round, "Out Of Time");

		outOfTimeAnswer++;
		answerButtonData.answerButtons.ShowCorrect(currentQuestion);

		MarkPassFail(AnswerResultType.OUTOFTIME, 0);

		TimeCountdown = false;
		TurnOnAllPulseButtonEffects(false);

		string dontKnowText = QuizQuestionsData.Instance.GetDontKnowText();

		if( dontKnowText == string.Empty )
		{
			if(NudgeData.IsNudgeMode())
			{
				// In nudge mode the fallback answer text is only used when the two-answer button
				// set is active.
				if((answerButtonDatas[1].answerButtons.gameObject.activeSelf))
				{
					dontKnowText = "The correct answer was " + QuizQuestionsData.Instance.GetAnswerText(QuizQuestionsData.Instance.GetIndexOfCorrectAnswer(), currentQuestion) + ".";
				}
			}
			else if(GeneralData.Round ==(int)GeneralData.RoundNumber.SAMPLE)
			{
				dontKnowText = "The correct answer was " + QuizQuestionsData.Instance.GetAnswerText( QuizQuestionsData.Instance.GetIndexOfCorrectAnswer(),currentQuestion) + ".";
			}
		}

		wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.OutOfTime, OnClickedOutOfTimeOK,
			translate.instance.ConvertString("Out Of Time"),
			dontKnowText,
			correctAnswerText);

		DisplayWrongAnswerDialogue();
		SelectivelyAddQuesitonToRound3();

		int nudgeScore = 0;

		if(NudgeData.IsNudgeMode())
		{
			NudgeData.Question nudgeQuestion = NudgeData.GetQuestion(QuizQuestionsData.GetCurrentRound());
			nudgeScore = NudgeData.Answered(nudgeQuestion, out answerResult.maxNudgeScore, false);
			answerResult.nudgeScore = nudgeScore;
		}
		else
		{
			nudgeScore = ScoreSystem.scoreValues.round[GeneralData.Round].timeout;
 		}
		float timeToAnswer = Time.time - dateTime;

		scoreThisRound += ScoreSystem.Score(nudgeScore, timerGraphic, scoreHoldTime, false);
		ScoreSystem.AddToTime(timeToAnswer);
 
		SendStats(-1, nudgeScore, timeToAnswer, 2, null);
	}

	public Vector2 PointerClickPosition
	{
		get;
		set;
	}

	public class DEBUG
	{
		public static QD_Question question;
		public static int indexIntoQuizQuestionGroup;
		public static uint questionUID;
		public static bool clickAnswer;
		public static int indexOfCorrectAnswer;
		public static int questionGroupIndex;
		public static int topicIndex;

		DEBUG()
		{
			indexIntoQuizQuestionGroup = -1;
			indexOfCorrectAnswer = -1;
			questionGroupIndex = -1;
			topicIndex = -1;

			clickAnswer = false;
		}
	}


	bool DEBUGOnClickAnswer(int answerNumber)
	{
		// Add some diagnostics!

		if(!NudgeData.IsNudgeMode())
		{
			if(DEBUG.topicIndex != QuizQuestionsData.GetTopicCount())
			{
				Debug.LogError("DEBUG.topicIndex != QuizQuestionsData.GetTopicCount()(" + DEBUG.topicIndex + "," + QuizQuestionsData.GetTopicCount() + ")");
			}
	
			if(DEBUG.indexIntoQuizQuestionGroup != QuizQuestionsData.GetIndexIntoQuizQuestionGroup())
			{
				Debug.LogError("Question has been messed with, DEBUG.indexIntoQuizQuestionGroup   (" + DEBUG.indexIntoQuizQuestionGroup + ") != QuizQuestionsData.GetIndexIntoQuizQuestionGroup()" + " (" + QuizQuestionsData.GetIndexIntoQuizQuestionGroup() + ")" + ", round " + GeneralData.Round);
			}

			if(DEBUG.question != currentQuestion)
			{
 				Debug.LogError("Question has been messed with, DEBUG.question != QuizQuestionsData.Instance.GetCurrentQuestion(), round " + GeneralData.Round  + ", topic " + QuizQuestionsData.GetTopicCount() + ", TopicID " + QuizQuestionsData.GetCurrentTopicID());
			}


			if(DEBUG.questionUID != QuizQuestionsData.Instance.GetQuestionUniqueID())
			{
				Debug.LogError("UID is wrong??!!(Had:" + DEBUG.questionUID + " Now:" + QuizQuestionsData.Instance.GetQuestionUniqueID() + "), round " + GeneralData.Round );
			}

			if(DEBUG.questionGroupIndex != QuizQuestionsData.GetQuestionGroupIndex())
			{
				Debug.LogError("questionGroupIndex??!!(Had:" + DEBUG.questionGroupIndex + " Now:" + QuizQuestionsData.GetQuestionGroupIndex() + "), round " + GeneralData.Round );
			}

			if(DEBUG.indexOfCorrectAnswer == -1)
			{
				Debug.LogError("DEBUG.getIndexOfCorrectAnswer not set up - logic error");
			}

		}
		// clickAnswer is set once an answer is committed and cleared in CheckAllMovedOut, so it
		// guards against double presses during animations.
		if(DEBUG.clickAnswer)
		{
			return(true);                  // If we hit this, its possible they double clicked (which never happens before the UV version brought animation timing not so reliable)
		}
		nFirstPress = answerNumber;
		return(false);

	}

	int nFirstPress = -1;

	// Player clicked an answer, work out if right or wrong, show popup.
	public void OnClickAnswer(int answerNumber)
	{
		// A true return means an answer was already locked in for this question, so the click is
		// ignored.
		if(DEBUGOnClickAnswer(answerNumber))
		{
 			return;
		}

		int score = 0;
 
		List<int> answer_index = new List<int>();       // What was the raw index of what they selected

		float timeToAnswer = Time.time - dateTime;

		switch(answerNumber)
		{
			// Button 4 is "don't know". It is scored and sent as -1 with result code 3, and the
			// question gets no points.
			case 4:		// Don't know

			dontKnowAnswer++;
			answerButtonData.answerButtons.ShowCorrect(currentQuestion);
 
			MarkPassFail(AnswerResultType.DONTKNOW, 0);

			TimeCountdown = false;

			GAWrapper.Marker("Questions" +  GeneralData.Round , "Dont Know");

			if(currentQuestion.numberCorrect == 0)
			{
				wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.DontKnow, OnClickedDontKnowOK,
					QuizQuestionsData.Instance.GetCorrectAnswerText(), QuizQuestionsData.Instance.GetDontKnowText(),
					correctAnswerText);
			}
			else
			{
				wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.DontKnow, OnClickedDontKnowOK,
						translate.instance.ConvertString("I Don't Know"), QuizQuestionsData.Instance.GetDontKnowText(),
						correctAnswerText);
			}

			DisplayWrongAnswerDialogue();

			// The server protocol takes a single -1 entry for "don't know".
			answer_index.Add(-1);	// Cannot add more without protocol change

			SendStats(-1, 0, timeToAnswer, 3, answer_index);

			SelectivelyAddQuesitonToRound3();
 
			return;
 		
		// Button 5 submits the current multi-select choices.
		case 5:
			break;
 
		default:
			// For multi-answer questions, other buttons only toggle a selection. Nothing is scored
			// until 5 is pressed.
			if(currentQuestion.numberCorrect > 0)
			{
				answerButtonData.answerButtons.MultiSelect(answerNumber);
				return;
			}
			break;
		}

		DEBUG.clickAnswer = true;
		TimeCountdown = false;

		TurnOnAllPulseButtonEffects(false);
		answerButtonData.answerButtons.Interactable(false);
 
		answerSelected = true;
 
		bool correct = false;

		// There's basically 3 ways to handle completing

		if(currentQuestion.numberCorrect > 0)
		{
			int numCorrect = 0;
			correct = true;

			for(int i=0; i<currentQuestion.GetNumberOfAnswers(); i++)
			{
				// Records the raw (unshuffled) index of each selected button for the stats.
				int index =  QuizQuestionsData.Instance.AnswerIndex(i, DEBUG.question);

				if(answerButtonData.answerButtons.MultiSelected(index))
				{
					answer_index.Add(i);            // Keep track of this.
				}
			}


			for(int i=0; i<currentQuestion.GetNumberOfAnswers(); i++)
			{
				// Correct only if every right answer is selected and no wrong one is. Getting some
				// right gives PARTIAL; getting none right gives WRONG.
				if( QuizQuestionsData.Instance.IsCorrectAnswer(i, DEBUG.question))   // Have to test against question not index
				{
					if(answerButtonData.answerButtons.MultiSelected(i))       		// Test against actual buttons
					{
						numCorrect++;
					}
					else
					{
						correct = false;
					}
				}
				else if(answerButtonData.answerButtons.MultiSelected(i))
				{
					correct = false;
				}
			}
 
			if(GeneralData.debugInfo.alwaysCorrect)
			{
				correct = GeneralData.debugInfo.Correct();
			}

			FunctionFinished onFinished;
			if(correct)
			{
				onFinished = AnswerButtonEffectFinished;
			}
			else
			{
				onFinished = AnswerButtonFailEffectFinished;
			}

			// Only the first button effect gets the finish callback. It is set to null after use
			// so the callback runs once.
			for(int i=0; i<currentQuestion.GetNumberOfAnswers(); i++)
			{
				if( QuizQuestionsData.Instance.IsCorrectAnswer(i, DEBUG.question) )      		// Not against index - test against actual question
				{
					if(answerButtonData.answerButtons.MultiSelected(i) || GeneralData.debugInfo.Correct())
					{
						answerButtonData.answerButtons.DoSuccess(i, AnswerResultType.CORRECT, onFinished);

						onFinished = null;
					}
					else
					{
						answerButtonData.answerButtons.DoSuccess(i, AnswerResultType.DONTKNOW, onFinished);

						onFinished = null;
					}
				}
				else if( answerButtonData.answerButtons.MultiSelected(i))                      // Only if multiselect
				{
					answerButtonData.answerButtons.DoSuccess(i, AnswerResultType.WRONG, onFinished);
					onFinished = null;
				}
			}
			if(correct)
			{
				GeneralData.Instance.buttonAudio.Correct();
			}
			else	// Partially right - test for none right first.
			{
				if(numCorrect == 0)
				{
					score = ScoreSystem.scoreValues.round[GeneralData.Round].incorrect;
					MarkPassFail(AnswerResultType.WRONG, 0);
				}
				else
				{
					score = ScoreSystem.scoreValues.round[GeneralData.Round].partial;
					MarkPassFail(AnswerResultType.PARTIAL, 0);
				}

				wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.Wrong, OnClickedWrongAnswerOK,
					translate.instance.ConvertString("WRONG"), QuizQuestionsData.Instance.GetDontKnowText(),
					correctAnswerText);
 			}

		}
		else	// Old code
		{
			correct = QuizQuestionsData.Instance.IsCorrectAnswer(answerNumber, DEBUG.question);

			for(int i=0; i<currentQuestion.GetNumberOfAnswers(); i++)
			{
				int index =  QuizQuestionsData.Instance.AnswerIndex(i, DEBUG.question);
				if(index == answerNumber)
				{
					answer_index.Add(i);            // Keep track of this.
					break;
				}
			}

			if(correct)
			{
				GeneralData.Instance.buttonAudio.Correct();
 
				answerButtonData.answerButtons.DoSuccess(answerNumber, AnswerResultType.CORRECT, AnswerButtonEffectFinished);
 			}
			else
			{
				bool partiallyCorrect = QuizQuestionsData.Instance.IsPartialAnswer(answerNumber, DEBUG.question);

				if(partiallyCorrect)
				{
					answerButtonData.answerButtons.ShowCorrect(currentQuestion);
 					GeneralData.Instance.buttonAudio.Wrong();
 
					answerButtonData.answerButtons.DoSuccess(answerNumber, AnswerResultType.PARTIAL, AnswerButtonFailEffectFinished);

					wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.partial, OnClickedWrongAnswerOK,
						QuizQuestionsData.Instance.GetCorrectAnswerText(), QuizQuestionsData.Instance.GetAnswerExplanation(answerNumber),
						correctAnswerText);
					score = ScoreSystem.scoreValues.round[GeneralData.Round].partial;
					MarkPassFail(AnswerResultType.PARTIAL, 0);
				}
				else
				{
					answerButtonData.answerButtons.ShowCorrect(currentQuestion);
 					GeneralData.Instance.buttonAudio.Wrong();
 
	
					answerButtonData.answerButtons.DoSuccess(answerNumber, AnswerResultType.WRONG, AnswerButtonFailEffectFinished);

					wrongOrDontKnowDialog.SetDialogueTypeAndCallbackAndText(WrongOrDontKnowDialog.DialogueType.Wrong, OnClickedWrongAnswerOK,
						QuizQuestionsData.Instance.GetCorrectAnswerText(), QuizQuestionsData.Instance.GetAnswerExplanation(answerNumber),
						correctAnswerText);

					score = ScoreSystem.scoreValues.round[GeneralData.Round].incorrect;
					MarkPassFail(AnswerResultType.WRONG, 0);
				}
			}
		}

		// Work out whether we get the next question or need to show again - some of this obviated by dynamics
		// in any case if we need a new question, it happens when moves off are complete.

		if(NudgeData.IsNudgeMode())
		{

			// For nudge, the logic is handled the other way with AnsweredNudge / GetNextSection
		}
		else if(correct)
		{
			// The remaining time must be saved before the timer is reset for the next question.
			SetCountDownTime();
			score = ScoreSystem.scoreValues.round[GeneralData.Round].correct;
 			// A correct answer scores the round's correct value plus the time bonus. For example,
 			// with correct 100, a bonus of 50 and 0.5 of the time left, the score is 100 + 25.
 			score += GetCountDownScore();

			scoreThisRound += ScoreSystem.Score(score, timerGraphic, scoreHoldTime, false);
			
			correctAnswers++;
			ScoreSystem.AddToTime(timeToAnswer);

			SendStats(answerNumber, score, timeToAnswer, 1, answer_index);

			dateTime = Time.time;

		 
			MarkPassFail(AnswerResultType.CORRECT, GetCountDownScore());
			GAWrapper.Marker("Questions " +  GeneralData.Round , "Correct");
		}
		else
		{
			SelectivelyAddQuesitonToRound3();
 
			scoreThisRound += ScoreSystem.Score(score, timerGraphic, scoreHoldTime, false);
			

			wrongAnswers++;
			ScoreSystem.AddToTime(timeToAnswer);

			dateTime = Time.time;

			SendStats(answerNumber, score, timeToAnswer, 0, answer_index);

			GAWrapper.Marker("Questions " +  GeneralData.Round , "Wrong");
		}

	}

	string GetCorrectAnswerText()
	{
		return(QuizQuestionsData.Instance.GetCorrectAnswerText());
	}

	string GetAnswerExplanation(int answerNum)
	{
		return(QuizQuestionsData.Instance.GetAnswerExplanation(answerNum));
	}

	void SendStats(int answerNumber, int score, float timeToAnswer, int result, List<int> answer_index = null)
	{
		// If we are actually answering one of the repeated questions, we need to send ngiht versus day (i.e. round 0 or round1)
		// HOWEVER, we also need to send the original question id (which is what is in GeneralData.savedData.shuffledQuestionsData)
		// Then just for completeness I'll ask for the GUID as well

		int origQuestionIndex;
		// Rounds 2 and above have no entry in shuffledQuestionsData, so -1 is sent for the
		// original index.
		if(QuizQuestionsData.GetCurrentRound() >= 2)
		{
			origQuestionIndex = -1;
		}
		else
		{
			origQuestionIndex = GeneralData.savedData.shuffledQuestionsData.GetCurrentQuestionIndex(QuizQuestionsData.GetTopicIndex(), QuizQuestionsData.GetCurrentRound());
		}

		// What we get anyway:
		string GUID = NudgeData.GetQuestionGUID(QuizQuestionsData.GetCurrentRound());      // This is actually a GUID, _not_ a question number.  Really not used - allows us to try and work out what happened if something goes wrong server side - would require a lot of work from the server however, for what is is worth.
  		uint questionId =  currentQuestion.uniqueID;  // We could of course send a UID for topic, but the current one is messy and unhelpful (the CGI version only sends id for regular compliance)

 		// Time is sent in whole milliseconds, truncated: 2.3456 s becomes 2345. The result codes
 		// used by callers are 0 wrong, 1 correct, 2 out of time and 3 don't know.
 		ServerDataSender.AddStatsData(GUID, questionId, QuizQuestionsData.GetCurrentRound(), origQuestionIndex, System.DateTime.Now, QuizQuestionsData.Instance.GetIndexOfCorrectAnswer(currentQuestion), answerNumber, score, (int)(timeToAnswer*1000), result, answer_index);
	}

	public void AnswerButtonEffectFinished()
	{
		if(answerButtonData != null)
		{
			answerButtonData.answerButtonsOpenClose.Close(true);
		}
		GotoNextQuestion();
	}


	// -------------------- SHOW INCORRECT ANSWER
 
	void DisplayWrongAnswerDialogue()
	{
		answerButtonData.answerButtons.DisableAnswers();      // oops, too full blown.  Simpler to just not select.

		StartCoroutine(ShowWrongStart());
	}

	public IEnumerator ShowWrongStart()
	{
		if(questionAndAnswer)
		{
			// The layout group is turned off so it stops repositioning the question while it is
			// animated. ShowWrongEnd turns it back on.
			overLayout.enabled = false;                                 // Locks it down, otherwise it will not move downwards
			// Waits one frame so the layout has settled before the start position is captured for
			// the reverse move.
			yield return new WaitForEndOfFrame();		// To allow the UI to refresh so the source for the motion is correct - after overlay etc
			questionAndAnswerStartPosition = questionAndAnswer.GetComponent<RectTransform>().anchoredPosition;      // Not trivial when overlayed seems to work ok with just q&a.  I hope.
 
			Vector2 qTo =  questionAndAnswer.GetComponent<RectTransform>().localPosition;

			qTo.y = - questionAndAnswer.GetComponent<RectTransform>().sizeDelta.y * 0.5f;

		 
			qTo.y += titleNumberAndTimer.GetComponent<RectTransform>().localPosition.y;

			wrongOrDontKnowDialog.gameObject.SetActive(true);

			float timer = 1.0f;

			float time = 0;
			if(answerButtonData != null)
			{
				time = answerButtonData.answerButtonsOpenClose.closeProp.moveEasing.time;
			}
			Vector2 wTo = Vector3.zero;
			wTo.x = wrongOrDontKnowDialog.transform.position.x;

			wrongOrDontKnowDialog.transform.position = wTo;

			while(timer>0)
			{
				// timer runs from 1 to 0 over the buttons' close easing time. Each frame lerps
				// from the current position toward the target, which gives an ease-out.
				timer -= Time.deltaTime / time;
				timer = Mathf.Clamp(timer, 0, 1);

				questionAndAnswer.GetComponent<RectTransform>().localPosition = Vector2.Lerp(qTo, questionAndAnswer.GetComponent<RectTransform>().localPosition, timer);

				wTo = answerButtonData.answerButtons.wrongDialogPosition.transform.position;
				wTo.x = wrongOrDontKnowDialog.transform.position.x;
				wrongOrDontKnowDialog.transform.position = Vector2.Lerp(wTo, wrongOrDontKnowDialog.transform.position , timer);

				Vector2 size = wrongOrDontKnowDialog.GetComponent<RectTransform>().sizeDelta;
				// The dialog height is set to twice its local y, so it stretches from its position
				// down to the anchor.
				size.y = (wrongOrDontKnowDialog.transform.localPosition.y * 2);
				wrongOrDontKnowDialog.GetComponent<RectTransform>().sizeDelta = size;
				wrongOrDontKnowDialog.transform.position = Vector2.Lerp(wTo, wrongOrDontKnowDialog.transform.position , timer);
				wrongOrDontKnowDialog.GetComponent<RectTransform>().offsetMin = Vector3.zero;

				questionBox.color = Color.Lerp(Color.black, questionBox.color, timer);

				yield return new WaitForEndOfFrame();
			}

		}
		else
		{
			wrongOrDontKnowDialog.gameObject.SetActive(true);

			if(answerButtonData != null)
			{
 				answerButtonData.answerButtonsOpenClose.Close(false);
			}
		}
		yield return(null);
	}

	public void AnswerButtonFailEffectFinished()
	{
		DisplayWrongAnswerDialogue();

		if(wrongAnswerOpenClose)
		{
			wrongAnswerOpenClose.Open(false);
		}
 	}
 
	void HideWrongAnswerDialogue()
	{
		StartCoroutine(ShowWrongEnd());

	}

	public IEnumerator ShowWrongEnd()
	{
		if(questionAndAnswer)
		{
			// Returns the question block to the position ShowWrongStart recorded.
			Vector2 qTo = questionAndAnswerStartPosition;

			float timer = 1.0f;

			float time = 0;
			if(answerButtonData != null)
			{
				answerButtonData.answerButtonsOpenClose.Close(false);
				time = answerButtonData.answerButtonsOpenClose.closeProp.moveEasing.time;
			}

			Vector2 wTo = Vector3.zero;
			wTo.x = wrongOrDontKnowDialog.transform.position.x;
			Vector2 wStart = wrongOrDontKnowDialog.transform.position;

			while(timer>0)
			{
				timer -= Time.deltaTime / time;
				timer = Mathf.Clamp(timer, 0, 1);

				questionAndAnswer.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(qTo, questionAndAnswer.GetComponent<RectTransform>().anchoredPosition , timer);
				wrongOrDontKnowDialog.transform.position = Vector2.Lerp(wTo, wrongOrDontKnowDialog.transform.position , timer);

				questionBox.color = Color.Lerp(questionBoxColor, Color.black, timer);

				yield return new WaitForEndOfFrame();
			}

			wrongOrDontKnowDialog.gameObject.SetActive(false);

			overLayout.enabled = true;
		}

		TurnOnAllPulseButtonEffects(false);

		if(wrongAnswerOpenClose)
		{
			wrongAnswerOpenClose.Close(false);
		}

		// The next question is only requested once the dialog has moved away.
		GotoNextQuestion();


		yield return(null);
	}
 
	public void OnClickedWrongAnswerOK()
	{
		HideWrongAnswerDialogue();
	}

	public void OnClickedDontKnowOK()
	{
		HideWrongAnswerDialogue();
	}

	public void OnClickedOutOfTimeOK()
	{
		HideWrongAnswerDialogue();
	}

	public void WrongAnswer_MoveInFinished()
	{
		TurnOnAllPulseButtonEffects(true);
	}

	public void TurnOnAllPulseButtonEffects(bool bTurnOn)
	{
		foreach(ColourPingPongImage c in buttonPingPong)
		{
			c.enabled = bTurnOn;
		}
	}

	public void GotoNextQuestion()
	{

		// questionCounter starts at -1 in StartOrOnEnable, so the first call brings it to 0.
		questionCounter++;

		int countSuppressed = questionCounter;

		if(GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
		{
			countSuppressed = questionCounter;
		}
 

		if(QuestionTextAnimation && QuestionTextAnimation.isActiveAndEnabled)
		{
			QuestionTextAnimation.Close(false);
		}
		// Reaching the per-round question count switches quizPlaying to 1 instead of loading a
		// question. CheckAllMovedOut then calls QuestionsDone once the animations have closed.
		if(countSuppressed <  QuizQuestionsData.GetQuestionsPerRound())
		{
			var s = GetQuestionTitle();

			// The first call after a reset has currentQuestion == null, so it takes the current
			// question without advancing. This keeps the first question of the round from being
			// skipped.
			if(currentQuestion != null)
			{
				QuizQuestionsData.Instance.AdvanceToNextQuestion();
			}

			currentQuestion = QuizQuestionsData.Instance.GetCurrentQuestion();





			// The title and number only animate out when the topic heading changes between
			// questions.
			if(s != GetQuestionTitle())
			{
				if(QuestionNumberAnimation && QuestionNumberAnimation.isActiveAndEnabled)
				{
					QuestionNumberAnimation.Close(false);
				}


				if(QuestionTitleAnimation && QuestionTitleAnimation.isActiveAndEnabled)
				{
					QuestionTitleAnimation.Close(false);
				}
			}

		}
		else
		{
			if(QuestionNumberAnimation && QuestionNumberAnimation.isActiveAndEnabled)
			{
				QuestionNumberAnimation.Close(false);
			}

			if(QuestionTitleAnimation && QuestionTitleAnimation.isActiveAndEnabled)
			{
				QuestionTitleAnimation.Close(false);
			}

			quizPlaying = 1;
		}
	}

	void QuestionsDone()
	{
		if(NudgeData.IsNudgeMode())
		{
			// You can never stop nudging

			if(GeneralData.Round == NudgeData.currentRounds.Count - 1 )     // must be the latest session.
			{
				// Only way we wouldn't be here is if no questions required to display for the Round...
				GeneralData.ScoreEntry_SetTopicAnswersInfo(answersArray, 0, (int)NudgeData.VirtualDateTime.DayOfWeek - 1);
			}

			// If the wrong-answer dialog is still up, finishing waits until it closes. Otherwise
			// it finishes at once.
			if(wrongOrDontKnowDialog.gameObject.activeSelf)
			{
				wrongOrDontKnowDialog.SetOnClose(OnDoneNudge);
			}
			else
			{
				OnDoneNudge();      // They had to spend some time somewhere
			}
		}
		else
		{
			GeneralData.ScoreEntry_SetStats(QuizQuestionsData.GetCurrentTopic(), GeneralData.Round, correctAnswers, wrongAnswers, dontKnowAnswer, outOfTimeAnswer, scoreThisRound, gameElapsedTime);
			GeneralData.ScoreEntry_SetTopicAnswersInfo(answersArray, GeneralData.Round);
 
			// Always possibe to play practice themselves
			// Always possible to play round 1
			// Round 2 only if they got questions
			// We always play round v the1st time if anything to do, then they cycle between round 2 and 3 practice, if required.  if not round 3 ,we only play round 2.

			if(GeneralData.Round == (int)GeneralData.RoundNumber.GRADED)
			{
				// After the graded round, the practice round's answer list is cleared with an
				// empty list.
				List<QuizQuestionsGame.AnswerResult> practicArray = new List<QuizQuestionsGame.AnswerResult>(0);
 				GeneralData.ScoreEntry_SetTopicAnswersInfo(practicArray, (int)GeneralData.RoundNumber.PRACTICE);  

			}

			// Leaderboards are only updated at the real end of play: after practice, or after the
			// graded round when there is nothing to practise.
			if(GeneralData.Round == (int)GeneralData.RoundNumber.PRACTICE || ( GeneralData.Round == (int)GeneralData.RoundNumber.GRADED && QuizQuestionsData.GetNumberofRound3Questions()==0 )
 				)  // round 2,3
			{
				GeneralData.UpdateLeaderboardsAndScore(0);
 			}


			if(wrongOrDontKnowDialog.gameObject.activeSelf)
			{
				wrongOrDontKnowDialog.SetOnClose(OnDone);
			}
			else
			{
				OnDone();			// They had to spend some time somewhere
			}
		}
	}

	void OnDone()
	{
		PlaceholderPanel placeholderPanel = GetComponentInParent<PlaceholderPanel>();

		// Moves on to the next round. If the graded round has no question groups, it jumps to 3
		// and so skips practice too. Practice is skipped when there are no round-3 questions.
		GeneralData.Round++;

		if(GeneralData.Round == (int)GeneralData.RoundNumber.GRADED)
		{
			Round gradedRound = QuizQuestionsData.GetCurrentTopic().round[(int)GeneralData.RoundNumber.GRADED];
			if(gradedRound == null || gradedRound.questionGroup.Count == 0)
			{
				GeneralData.Round = 3;		// Nothing to grade, skip past practice too
			}
		}

		if(GeneralData.Round == (int)GeneralData.RoundNumber.PRACTICE && QuizQuestionsData.GetNumberofRound3Questions() == 0)
		{
			GeneralData.Round++;
		}

		placeholderPanel.PanelButtonPressed();

		done = true;
	}

    void OnDoneNudge()
    {
    }
 
	bool done = false;
	int quizPlaying = 0;

	void CheckAllMovedOut()
	{
		if(QuestionTextAnimation)
 		{
	 		// Waits until both the question text and the answer buttons have fully closed before
	 		// showing the next question or finishing, so their move-out animations never overlap
	 		// with the move-in.
	 		if(QuestionTextAnimation.motionState != EMBaseMotion.MotionState.Closed)
 			{
 				return ;
 			}
		}
		if(answerButtonData != null && answerButtonData.answerButtonsOpenClose)
		{
			if(answerButtonData.answerButtonsOpenClose.motionState != EMBaseMotion.MotionState.Closed)
			{
  	 			return ;
			}
		}

		// The double-click guard is reset here, only once everything has moved out, so a second
		// press during the exit animation is still ignored.
		DEBUG.clickAnswer = false;

		// quizPlaying is 2 while questions remain, 1 once the last one is finished, and 0 after
		// QuestionsDone has been called. Decrementing from 1 makes QuestionsDone run only once.
		if(quizPlaying == 2 )
		{
			SetupQuestion();

			answerButtonData.answerButtons.SetQuestion(currentQuestion);
			answerButtonData.answerButtons.Open();

			timerImage.fillAmount = 1.0f;

 
			// The first question opens in place without moving; later questions slide in.
			QuestionNumberAnimation.openProp.isMove = questionCounter != 0;
			QuestionTitleAnimation.openProp.isMove = questionCounter != 0;
			QuestionTextAnimation.openProp.isMove = questionCounter != 0;

			if(QuestionTextAnimation && QuestionTextAnimation.isActiveAndEnabled)
			{
				QuestionText.gameObject.SetActive(true);
 				QuestionTextAnimation.Open(true);
			}

			if(QuestionNumberAnimation)
			{
				QuestionNumberAnimation.Open(false);
			}
			if(QuestionTitleAnimation)
			{
				QuestionTitleAnimation.Open(false);
			}
 		}
		else if(quizPlaying == 1)
		{
 			quizPlaying--;

			QuestionsDone();
		}
   		return ;
	}

	public void MoveIn_AnswerButtons_Done()
	{
		// The timer does not restart if an answer was already chosen before the buttons finished
		// moving in.
		if(!answerSelected)
		{
			TimeCountdown = true;
		}
		answerButtonData.answerButtons.Interactable(true);
		TurnOnAllPulseButtonEffects(true);

	}

	public bool TimeCountdown { get; set; }


	string FormatSeconds(float elapsed)
	{
		// Works in hundredths of a second, so 3725.5 s formats as 01:02:05.50.
		int d = (int)(elapsed * 100.0f);
		int hours = d / (60 * 60 * 100);
		int minutes = (d / (60 * 100)) % 60;
		int seconds = (d % (60 * 100)) / 100;
		int lessthan100 = d % 100;

		if (hours > 0)
		{
			return System.String.Format("{0:00}:{1:00}:{2:00}.{3:00}", hours, minutes, seconds, lessthan100);
		}

		return System.String.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, lessthan100);
	}

	void Update () 
	{

		// Once OnDone has moved to the next panel, nothing else is processed until OnEnable clears
		// this flag.
		if(done)
		{
			return ;
		}


		// CheckAllMovedOut has to run before the countdown, so a new question is set up and the
		// game can finish before any timer work happens in this frame.
		CheckAllMovedOut();     // Order has to be this way for this all work

		if(TimeCountdown)
		{
 			gameElapsedTime += Time.deltaTime;
		}



		if(NudgeData.IsNudgeMode())
		{
			UpdateCountdown();
		}
		else
		{
			switch (GeneralData.Round)
			{
			case (int)GeneralData.RoundNumber.SAMPLE:
				if(GameDataJSON_Data.data.score_version == 0 )
				{
 				}
 				else
				{
 					UpdateCountdown();
				}
				break;
			case (int)GeneralData.RoundNumber.GRADED:
			case (int)GeneralData.RoundNumber.PRACTICE:		// Always showing time, doesn't really matter so long as it doesn't affect the score
				UpdateCountdown();
				break;
			}
		}
	}

	void UpdateCountdown()
	{
		if (TimeCountdown && quizPlaying == 2)
		{
			// The fill drains from 1 to 0 over quiz_question_timeout seconds, so a value of 20
			// empties it after 20 seconds of countdown. The countdown only runs while
			// TimeCountdown is set and a question is on screen (quizPlaying == 2).
			timerImage.fillAmount -= Time.deltaTime / GameDataJSON_Data.data.quiz_question_timeout;
			if (timerImage.fillAmount <= 0)
			{
				// The fill is clamped to zero before OutOfTime so the time-based score it computes
				// comes out as 0, not a negative value.
				timerImage.fillAmount = 0;
				// OutOfTime clears TimeCountdown, so this branch fires once per question.
				OutOfTime();
			}
			else
			{
				if (timerText)
				{
					if(NudgeData.IsNudgeMode())
					{
						NudgeData.Question nudgeQuestion = NudgeData.GetQuestion(QuizQuestionsData.GetCurrentRound());
						int score = NudgeData.AnswerScore(nudgeQuestion);
                        // In nudge mode the text shows the base score plus the time bonus on that
                        // score. At a full timer this is twice the base, which matches the value
                        // set in SetupQuestion.
                        timerText.text = ( score + GetCountDownScore(score) ).ToString() ;
					}
					else
					{
						timerText.text = (GetCountDownScore() + ScoreSystem.scoreValues.round[GeneralData.Round].correct).ToString();
					}
				}
			}
		}
	}

	public void SetCountDownTime()
	{
		GeneralData.ScoreEntry ss = GeneralData.GetLatestScoreEntryFromTopicID(QuizQuestionsData.GetCurrentTopic().topicID);

		// The array is recreated when it is missing or shorter than three rounds' worth of slots,
		// so the write below stays in range for rounds 0 to 2.
		if(ss.answerTimes == null || ss.answerTimes.Length < QuizQuestionsData.MaxQuestionsPerRound * 3)
		{
			ss.CreateAnswerTimes();
		}

		if(ss.answerTimes != null && ss.answerTimes.Length > 0)
		{
			// The slot is Round * MaxQuestionsPerRound + questionCounter, so each round owns a
			// block of MaxQuestionsPerRound entries. With MaxQuestionsPerRound = 10, round 2
			// question 4 writes slot 24. The array must hold at least three such blocks, which is
			// what the length check above ensures.
			ss.answerTimes[GeneralData.Round * QuizQuestionsData.MaxQuestionsPerRound + questionCounter] = timerImage.fillAmount;
 		}

	}

	/// <summary>
	/// Uses the first time-bonus entry for the current round, so GeneralData.Round must index a
	/// valid entry in ScoreSystem.scoreValues.round.
	/// </summary>
	public int GetCountDownScore()
	{
        return GetCountDownScore(ScoreSystem.scoreValues.round[GeneralData.Round].timeAddScore[0]);
	}

    /// <summary>
    /// Score scales with the fraction of time left, rounded up: a fill of 0.42 with a score of 10
    /// gives ceil(4.2) = 5. Any time left above zero earns at least 1 for a positive score, and a
    /// full timer earns the whole score.
    /// </summary>
    public int GetCountDownScore(int score)
    {
        return Mathf.CeilToInt(timerImage.fillAmount * score);
    }

}
