/*
 * Runs a multi-step survey panel and collects its answers into one record to post to a server. On
 * enable it starts a fresh answer record, stamps it with app, course and time details, hides every
 * step's panel, and walks a chain of Try methods: partake, select, star, radio, scale, ending,
 * thanks. Each Try method shows its step when the survey content has data for it, and otherwise
 * passes to the next one. Each step's public OnEnable method rebinds the shared back and next
 * delegates. When an EMOpenCloseMotion is present, the step switch waits for OnCloseEnd through
 * the onCloseEnd field. Survey content is fetched and answers are posted with BestHTTP, and an
 * error dialog offers a retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BestHTTP;
using RENSANOR;

/// <summary>
/// Panel component holding scene references for each step, in the nested *Data classes, plus the
/// current survey content. Survey content types (Star, Radio, Scale, Select) are read from JSON,
/// and SurveySendData is the answer record written as steps finish.
/// </summary>
public class Survey : PlaceholderPanel
{
    /// <summary>
    /// Whole survey record filled by JsonUtility.FromJsonOverwrite in SurveyLoaded. Fields missing
    /// from the JSON keep the initial values set here.
    /// </summary>
    [Serializable]
    public class SurveyData
    {
        public string description;
        /// <summary>
        /// Stays -1 when the JSON carries no version.
        /// </summary>
        public int  version = -1;
        public string date = "1/1/1969";                        // date in DateTime format
        public bool baseline = false;
        public int quiz_question_timeout = 20; // time in seconds that the user has to answer the question
        public int score_version = 0;
        public int id = -1;                 // id from database
        /// <summary>
        /// Survey content that LoadAssets hands to the survey property once any logo has loaded.
        /// </summary>
        public SurveyDataData quiz;
        
        public string customer_name = "our firm";
        public string customer_short_name = "our firm";
        public string customer_domain_name = "acme.com";
        public string min_app_version = "000.000.000";
        
        /// <summary>
        /// Content of one survey. The select, stars, radios and scales members each feed one step,
        /// and the partake, ending and thanks strings feed the text-only steps.
        /// </summary>
        [Serializable]
        public class SurveyDataData
        {
            public string logo;
            public string title;
            public Select select = new Select();
            public List<Star> stars = new List<Star>();
            public List<Radio> radios = new List<Radio>();
            public List<Scale> scales = new List<Scale>();
            public string ending;
            public string thanks;
            public string partake;

            /// <summary>
            /// True when at least one of stars, radios or scales has an entry. The select, partake,
            /// ending and thanks fields are not checked, so a survey with only a select section
            /// returns false.
            /// </summary>
            public bool HasData()
            {
                if (stars.Count != 0)
                {
                    return (true);
                }
                if (radios.Count != 0)
                {
                    return (true);
                }
                if (scales.Count != 0)
                {
                    return (true);
                }

                return (false);
            }
        }
    }
    /// <summary>
    /// Scene objects for the opening opt-in step, whose buttons read "No Thanks" and "Yes".
    /// </summary>
    [Serializable]
    public class PartakeData
    {
        public GameObject partake;
        public UnityEvent onEnable;
        public TextMeshProUGUI text;
    }

    /// <summary>
    /// Scene objects for the dropdown step. The questions list holds one instantiated dropdown per
    /// selector, in selector order. A selectorDepth other than 0 marks the dropdown tree as already
    /// built.
    /// </summary>
    [Serializable]
    public class SelectData
    {
        public GameObject select;
        public TextMeshProUGUI intro;
        public TextMeshProUGUI selectName;
        public SurveyDropDown dropdownPrefab;
        public Transform selectorParent;
        public GameObject spacer;
        public UnityEvent onEnable;

        public List<SurveyDropDown> questions = new List<SurveyDropDown>();
        /// <summary>
        /// Number of levels found by following each first child down from the first dropdown. It
        /// equals the number of answer slots made in GeneralData.surveySendData.selector.
        /// </summary>
        public int selectorDepth;
    }

    [Serializable]
    public class StarData
    {
        public GameObject star;
        public TextMeshProUGUI question;
        public TextMeshProUGUI subQuestion;
        public ButtonList starQuestionPrefab;
        public Transform starQuestionParent;
        public SurveyButton starButtonPrefab;
        public UnityEvent onEnable;

        /// <summary>
        /// Index into sheets of the page currently shown.
        /// </summary>
        public int sheet;

        /// <summary>
        /// One page of star rows. questionIndex here is the index in survey.stars of the Star whose
        /// heading the page shows, not a row position.
        /// </summary>
        public class StarSheet { 
            public List<ButtonList> questions = new List<ButtonList>();
            public int questionIndex;
        }
        public List<StarSheet> sheets = new List<StarSheet>();
    }

    /// <summary>
    /// Scene objects for the single-choice step, which shows one question at a time. questions runs
    /// parallel to survey.radios, and questionIndex is the visible entry.
    /// </summary>
    [Serializable]
    public class RadioData
    {
        public GameObject radio;
        public TextMeshProUGUI question;
        public SurveyRadioQuestion questionPrefab;
        public SurveyRadio answerPrefab;
        public Transform questionParent;
        public TextMeshProUGUI unanswered;
        public Image unansweredImage;
        public UnityEvent onEnable;

        public int questionIndex;

        /// <summary>
        /// The question object instantiated for one Radio, with one SurveyRadio per option.
        /// </summary>
        public class RadioDataQuestion
        {
            public SurveyRadioQuestion question;
            public List<SurveyRadio> questions = new List<SurveyRadio>();
        }

        public List<RadioDataQuestion> questions = new List<RadioDataQuestion>();
    }

    /// <summary>
    /// Scene objects for the rating-and-comment step. One shared set of toggles and one input field
    /// are reused for every scale item, and questionIndex selects the item.
    /// </summary>
    [Serializable]
    public class ScaleData
    {
        public GameObject scaleObject;
        public GameObject textObject;
        public GameObject scale;
        public InputField inputField;
        public TextMeshProUGUI question;
        public TextMeshProUGUI start;
        public TextMeshProUGUI end;
        public TextMeshProUGUI why;
        public Text explanation;
        public ToggleGroup questionParent;
        public TextMeshProUGUI unanswered;
        public Text uncommented;
        public Image unansweredImage;
        public UnityEvent onEnable;

        public int questionIndex;
        /// <summary>
        /// Per-item state. comment holds the input field text for that item. questions is the
        /// panel's shared toggle list, so the same SurveyRadio objects appear in every entry.
        /// </summary>
        public class ScaleDataQuestion
        {
            public string comment;
            public List<SurveyRadio> questions = new List<SurveyRadio>();
        }

        public List<ScaleDataQuestion> questions = new List<ScaleDataQuestion>();
    }

    [Serializable]
    public class EndingData
    {
        public GameObject ending;
        public TextMeshProUGUI endingText;
        public UnityEvent onEnable;
    }

    [Serializable]
    public class ThanksData
    {
        public GameObject thanks;
        public TextMeshProUGUI thanksText;
        public UnityEvent onEnable;
    }

    /// <summary>
    /// One rated row under a Star heading. stars is the number of buttons created for the row, and
    /// start and end label its two ends.
    /// </summary>
    [Serializable]
    public class StarQuestion
    {
        public string subQuestion;
        public string start;
        public string end;
        public int stars;

        public StarQuestion(string subQuestion, int stars, string start, string end)
        {
            this.subQuestion = subQuestion;
            this.stars = stars;
            this.start = start;
            this.end = end;
        }
    }
    /// <summary>
    /// A heading, with one rated row per entry in questions.
    /// </summary>
    [Serializable]
    public class Star
    {
        public string question;
        public List<StarQuestion> questions = new List<StarQuestion>();
    }
    /// <summary>
    /// A single-choice question, with one toggle created per option.
    /// </summary>
    [Serializable]
    public class Radio
    {
        public string question;
        public List<string> options = new List<string>();
    }
    /// <summary>
    /// A rating item. An empty question makes the item comment-only. A non-empty why shows the
    /// comment text area.
    /// </summary>
    [Serializable]
    public class Scale
    {
        public string question;
        public string start;
        public string end;
        public string why;
        public string explanation;
    }
    [Serializable]
    public class Like
    {
        public string question;
        public string likePlaceholder;
    }
    /// <summary>
    /// One dropdown. Its options become the dropdown entries, and unanswered is appended to the
    /// "Please select " prompt.
    /// </summary>
    [Serializable]
    public class Selector
    {
        public string selector;
        public string unanswered;
        public List<string> options = new List<string>();

        public Selector(string selector)
        {
            this.selector = selector;
        }
    }
    /// <summary>
    /// The dropdown step appears only when intro is non-null and non-empty.
    /// </summary>
    [Serializable]
    public class Select
    {
        public string intro;
        public string selectName;
        public List<Selector> selectors = new List<Selector>();
    }

    /// <summary>
    /// Answer record, turned into JSON by JsonUtility.ToJson and posted as the survey_data field by
    /// SendSurveyData.
    /// </summary>
    [Serializable]
    public class SurveySendData
    {
        [Serializable]
        public class Selectors
        {
            public string question;
            public List<Selector> selectors = new List<Selector>();

            public Selectors(string question)
            {
                this.question = question;
            }
        }
        [Serializable]
        public class Selector
        {
            public string question;
            public string answer;

            public Selector(string question, string answer)
            {
                this.question = question;
                this.answer = answer;
            }
        }
        [Serializable]
        public class Star
        {
            public string question;
            /// <summary>
            /// Stays -1 until the last star sheet is passed. of holds the row's star count.
            /// </summary>
            public int answer;
            public int of;

            public Star(string question, int answer, int of)
            {
                this.question = question;
                this.answer = answer;
                this.of = of;
            }

        }
        [Serializable]
        public class Radio
        {
            public string question;
            public string answer;

            public Radio(string question, string answer)
            {
                this.question = question;
                this.answer = answer;
            }
        }
        [Serializable]
        public class Scale
        {
            public string question;
            /// <summary>
            /// 1-based position of the chosen toggle, or -1 until the item is answered.
            /// </summary>
            public int answer;            
            public string comment;

            public Scale(string question, int answer, string comment)
            {
                this.question = question;
                this.answer = answer;
                this.comment = comment;
            }
        }

        public Selectors selector;
        public string appVersion;
        public int version;
        public string mnemonic;
        /// <summary>
        /// DateTime.Now.Ticks at enable: 100-nanosecond intervals since 1 January of year 1, in
        /// local time.
        /// </summary>
        public long dateTime;
        public string courseName;
        public string courseDay;
        public string courseTime;
        public string courseBeacon;
        public List<Star> stars = new List<Star>();
        public List<Radio> radio = new List<Radio>();
        public List<Scale> scale = new List<Scale>();
    }

    private SurveyData surveyData = new SurveyData();

    /// <summary>
    /// Set in Awake, so it refers to the last Survey that woke.
    /// </summary>
    public static Survey instance;

    /// <summary>
    /// Reset to 0 on each enable.
    /// </summary>
    public int bonus { get; private set; }
    /// <summary>
    /// Rows per star page. For example, a heading with 7 rows is split into pages of 3, 3 and 1.
    /// </summary>
    private int starMaxQuestionsPerSheet = 3;

    /// <summary>
    /// The back and next buttons call through these delegates. Each step's OnEnable clears them and
    /// binds its own pair, and a step must have bound them before either button is clicked.
    /// </summary>
    private delegate void OnButtonBack();
    private OnButtonBack onButtonBack;
    private delegate void OnButtonNext();
    private OnButtonNext onButtonNext;
    private delegate void OnButtonStar();
    /// <summary>
    /// Content the steps read. OnEnable sets it from the weekly game data, LoadAssets sets it after
    /// a download, and Done clears it. Update initialises the survey when it becomes non-null.
    /// </summary>
    public SurveyData.SurveyDataData survey { get; set; } = null;

    public PartakeData partakeData;
    public SelectData selectData;
    public StarData starData;
    public RadioData radioData;
    public ScaleData scaleData;
    public EndingData endingData;
    public ThanksData thanksData;

    [Header("Other")]
    public TextMeshProUGUI title;
    public TextMeshProUGUI backButtonText;
    public TextMeshProUGUI nextButtonText;
    public GameObject buttons;
    public GameObject buttonBack;
    public GameObject buttonNext;
    public GameObject header;
    
    /// <summary>
    /// False until Initialise has run for the current enable, so Update knows whether to start the
    /// survey.
    /// </summary>
    private bool initialised = false;

    /// <summary>
    /// Warning color at rest. The unanswered color is applied when Next is pressed without an
    /// answer, and unansweredInputField colors the explanation text.
    /// </summary>
    public Color notAnswered;
    public Color unanswered;
    public Color unansweredInputField;
    /// <summary>
    /// Its fillAmount shows complete divided by totalProgress.
    /// </summary>
    public Image progress;
    /// <summary>
    /// Continuation to run after a close animation. It is stored just before open.Close and invoked
    /// by OnCloseEnd.
    /// </summary>
    public Action onCloseEnd;

    private void Awake()
    {
        // Calls the base panel's Awake first, then registers this as the static instance.
        base.Awake();
        instance = this;
    }

    private void OnEnable()
    {
        // A new record on each enable, so answers from an earlier run are not sent again.
        GeneralData.savedData.surveySendData = new SurveySendData();
        base.OnEnable();
        // The partake object is null-checked before hiding. The other step objects are expected to
        // be assigned.
        if (partakeData.partake)
        {
            partakeData.partake.SetActive(false);
        }
        selectData.select.SetActive(false);
        starData.star.SetActive(false);
        radioData.radio.SetActive(false);
        scaleData.scale.SetActive(false);
        endingData.ending.SetActive(false);
        thanksData.thanks.SetActive(false);

        initialised = false;
        nextButtonText.text = translate.instance.ConvertString("Next");

        // Progress restarts at 0. Initialise recomputes totalProgress.
        bonus = 0;
        complete = 0;
        progress.fillAmount = complete;

        GeneralData.surveySendData.appVersion = Application.version;        
        GeneralData.surveySendData.version = GameDataJSON_Data.data.version;
        GeneralData.surveySendData.mnemonic = GeneralData.CourseMnemonic;
        GeneralData.surveySendData.dateTime = DateTime.Now.Ticks;
        // With no session chosen yet, the first schedule item stands in. The following null check
        // then covers that entry being null as well.
        if (GeneralData.Instance.panelContinueWelcome.scheduleItem == null)
        {
            GeneralData.Instance.panelContinueWelcome.scheduleItem = ScheduleList.Instance.scheduleItems[0];
        }
        if (GeneralData.Instance.panelContinueWelcome.scheduleItem != null)
        {
            GeneralData.savedData.surveySendData.courseName = GeneralData.Instance.panelContinueWelcome.scheduleItem.dataWeekItem.name;
            GeneralData.savedData.surveySendData.courseDay = GeneralData.Instance.panelContinueWelcome.scheduleItem.day.dataWeekDay.day;
            GeneralData.savedData.surveySendData.courseTime = GeneralData.Instance.panelContinueWelcome.scheduleItem.dataWeekItem.time;
            GeneralData.savedData.surveySendData.courseBeacon = GeneralData.Instance.panelContinueWelcome.scheduleItem.beacon;
            // Content comes from the weekly game data. The panel is disabled instead when no
            // schedule item is available.
            survey = GameDataJSON_Data.data.dataWeek.survey;
            Initialise();
        }
        else
        {
            Debug.LogError("ScheduleItem is null");
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the survey once content arrives while the panel is active but not yet initialised,
    /// for example after LoadAssets assigns survey.
    /// </summary>
    private void Update()
    {
        if (!initialised)
        {
            if (survey != null)
            {
                Initialise();
            }
        }
    }

    /// <summary>
    /// Shows the opt-in step only when partake text exists. With no text, it goes straight to the
    /// dropdown step.
    /// </summary>
    private void PartakeTry()
    {
        if (survey.partake != null)
        {
            partakeData.partake.SetActive(true);
            partakeData.onEnable.Invoke();
        }
        else
        {
            SelectTry();
        }
    }

    /// <summary>
    /// Hides the header during the opt-in and relabels the buttons as refuse and accept.
    /// </summary>
    public void PartakeOnEnable()
    {
        header.SetActive(false);

        partakeData.text.text = survey.partake;
        backButtonText.text = translate.instance.ConvertString("No Thanks");
        nextButtonText.text = translate.instance.ConvertString("Yes");

        ClearDelegates();
        onButtonBack += PartakeOnButtonBack;
        onButtonNext += PartakeOnButtonNext;
    }

    /// <summary>
    /// Refusing leaves the survey panel without running any question step.
    /// </summary>
    public void PartakeOnButtonBack()
    {
        NextScreen();
    }

    /// <summary>
    /// Restores the header and the usual button labels. With a motion component, the panel only
    /// gets a close animation here, and SelectTry is not called directly.
    /// </summary>
    public void PartakeOnButtonNext()
    {
        header.SetActive(true);
        backButtonText.text = translate.instance.ConvertString("Back");
        nextButtonText.text = translate.instance.ConvertString("Next");
        EMOpenCloseMotion open = partakeData.partake.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (open)
        {
            open.Close(false);
        }
        else
        {
            partakeData.partake.SetActive(false);
            SelectTry();
        }
    }

    /// <summary>
    /// Uses the same non-empty intro test that Initialise uses to count the select step in
    /// totalProgress.
    /// </summary>
    public void SelectTry()
    {
        if ((survey.select != null)&&(survey.select.intro != null)&&(survey.select.intro != String.Empty))
        {
            selectData.select.SetActive(true);
            selectData.onEnable.Invoke();
            EMOpenCloseMotion open = selectData.select.GetComponentInChildren<EMOpenCloseMotion>(true);
            if (open)
            {
                open.Open(false);
            }
        }
        else
        {
            StarTry();
        }
    }

    /// <summary>
    /// Shows the star step when there is at least one heading. StarQuestions plays its open
    /// animation.
    /// </summary>
    public void StarTry()
    {
        if ((survey.stars != null)&&(survey.stars.Count > 0))
        {
            starData.star.SetActive(true);
            starData.onEnable.Invoke();
        }
        else
        {
            RadioTry();
        }
    }

    /// <summary>
    /// Shows the radio step when at least one question exists, and plays its open animation if a
    /// motion is present.
    /// </summary>
    public void RadioTry()
    {
        if ((survey.radios != null) && (survey.radios.Count > 0))
        {
            radioData.radio.SetActive(true);
            radioData.onEnable.Invoke();
            EMOpenCloseMotion open = radioData.radio.GetComponentInChildren<EMOpenCloseMotion>(true);
            if (open)
            {
                open.Open(false);
            }
        }
        else
        {
            ScaleTry();
        }
    }

    /// <summary>
    /// Shows the scale step when at least one item exists.
    /// </summary>
    public void ScaleTry()
    {
        if ((survey.scales != null) && (survey.scales.Count > 0))
        {
            scaleData.scale.SetActive(true);
            scaleData.onEnable.Invoke();
            EMOpenCloseMotion open = scaleData.scale.GetComponentInChildren<EMOpenCloseMotion>(true);
            if (open)
            {
                open.Open(false);
            }
        }
        else
        {
            EndingTry();
        }
    }

    /// <summary>
    /// Only an empty string skips the ending step. A null ending passes this test.
    /// </summary>
    public void EndingTry()
    {
        if (survey.ending != string.Empty)
        {
            endingData.ending.SetActive(true);
            endingData.onEnable.Invoke();
            EMOpenCloseMotion open = endingData.ending.GetComponentInChildren<EMOpenCloseMotion>(true);
            if (open)
            {
                open.Open(false);
            }
        }
        else
        {
            ThanksTry();
        }
    }

    /// <summary>
    /// When thanks text exists, closes the survey and returns to the continue-welcome panel. It
    /// marks that session's schedule entry "surveyed", shows results, adds a score and sends high
    /// scores. With empty thanks text, nothing happens.
    /// </summary>
    public void ThanksTry()
    {
        if (survey.thanks != string.Empty)
        {
            endingData.ending.SetActive(false);
            gameObject.SetActive(false);
            GeneralData.Instance.panelContinueWelcome.gameObject.SetActive(true);
            // scheduleItems is indexed by the chosen item's session number.
            ScheduleList.Instance.scheduleItems[GeneralData.Instance.panelContinueWelcome.scheduleItem.session].SetStatus("surveyed");
            ScheduleList.Instance.results.SetActive(true);
            ScoreSystem.Score(250, null, 0, false);
            GeneralData.Instance.SendHighScores();
        }
    }

    private void Initialise()
    {
        // Recomputed on every start from the survey content. Old dropdown, star and radio objects
        // are destroyed so a restart does not stack duplicates.
        totalProgress = 0;

        // select
        foreach (SurveyDropDown dropdown in selectData.questions)
        {
            // Destroy takes effect at the end of the frame. The list is cleared at once, so no
            // stale reference stays.
            Destroy(dropdown.gameObject);
        }
        selectData.questions.Clear();
        // Zero lets SelectOnEnable rebuild the dropdown tree.
        selectData.selectorDepth = 0;
        if(
            (survey.select != null) &&
            (survey.select.intro != null) &&
            (survey.select.intro != string.Empty))
        {
            // The whole select step counts as one unit of progress. For example, a select intro,
            // headings with 3 and 2 rows, 4 radios and 2 scales give totalProgress 1+5+4+2 = 12.
            totalProgress++;
        }

        // stars
        if (survey.stars != null)
        {
            foreach (StarData.StarSheet sheet in starData.sheets)
            {
                foreach (ButtonList star in sheet.questions)
                {
                    Destroy(star.gameObject);
                }
            }
            starData.sheets.Clear();
            starData.sheet = 0;

            // progress bar
            foreach (Star star in survey.stars)
            {
                // Counted per row, not per heading.
                totalProgress += star.questions.Count;
            }
        }

        // radios
        if (survey.radios != null)
        {
            foreach (RadioData.RadioDataQuestion q in radioData.questions)
            {
                // Removes both the question object and each option object created by
                // RadioInitQuestions.
                Destroy(q.question.gameObject);
                foreach (SurveyRadio r in q.questions)
                {
                    Destroy(r.gameObject);
                }
            }
            radioData.questions.Clear();
            radioData.questionIndex = 0;

            // progress bar
            totalProgress+=survey.radios.Count;
        }

        // scales
        if (survey.scales != null)
        {
            scaleData.questionIndex = 0;
            scaleData.inputField.text = String.Empty;
            // Every entry shares one toggle list, so switching off the current entry's toggles
            // resets the toggles for all items.
            if (scaleData.questions != null && scaleData.questions.Count > 0) // of first scale select off
            {
                ScaleData.ScaleDataQuestion q = scaleData.questions[scaleData.questionIndex];
                foreach (SurveyRadio radio in q.questions)
                {
                    radio.Off();
                }
            }
            // Emptied so that ScaleOnEnable rebuilds the entries and their send records.
            scaleData.questions.Clear();

            // progress bar
            totalProgress+=survey.scales.Count;
        }

        // initialised, now starting Survey
        initialised = true;

        title.text = survey.title;
        // This second assignment replaces the first, so the title shows the schedule item's name.
        title.text = GeneralData.Instance.panelContinueWelcome.scheduleItem.dataWeekItem.name;
        
        // Starts the step chain.
        PartakeTry();
    }

    public void ClickOnButtonNext()
    {
        onButtonNext();
    }
    public void ClickOnButtonBack()
    {
        onButtonBack();
    }

    /// <summary>
    /// Removes each bound method. GetInvocationList returns a copy, so removing during the loop is
    /// allowed. onButtonNext is only cleared when onButtonBack is non-null. Every binder adds both,
    /// so the two are set together.
    /// </summary>
    private void ClearDelegates()
    {
        if(onButtonBack != null)
        {
            foreach(OnButtonBack d in onButtonBack.GetInvocationList())
            {
                onButtonBack -= d;
            }
            foreach(OnButtonNext d in onButtonNext.GetInvocationList())
            {
                onButtonNext -= d;
            }
        }
    }

    /// <summary>
    /// Shows the intro and binds the select buttons, then builds the dropdown tree once. Returning
    /// to this step keeps the existing dropdowns and their choices.
    /// </summary>
    public void SelectOnEnable()
    {
        selectData.intro.text = survey.select.intro;
        selectData.selectName.text = survey.select.selectName;

        // ButtonProgress
        buttonBack.SetActive(false);

        ClearDelegates();
        onButtonBack += SelectOnButtonBack;
        onButtonNext += SelectOnButtonNext;

        if (selectData.selectorDepth != 0)
        {
            return;
        }
        // Rebuilds only when there are fewer dropdowns than selectors.
        if (selectData.questions.Count < survey.select.selectors.Count)
        {
            selectData.questions.Clear();
            for (int i = 0; i < survey.select.selectors.Count; i++)
            {
                Selector s = survey.select.selectors[i];
                SurveyDropDown dropdown = Instantiate(selectData.dropdownPrefab);
                selectData.questions.Add(dropdown);
                selectData.questions[selectData.questions.Count - 1].selector = s.selector;
                dropdown.transform.SetParent(selectData.selectorParent, false);
                // The caption shows the selector name and a translated "[select]" until a choice
                // is made.
                dropdown.dropdown.captionText.text = s.selector + " " + translate.instance.ConvertString("[select]");
                foreach (string o in s.options)
                {
                    dropdown.dropdown.options.Add(new TMP_Dropdown.OptionData(o));
                }
                // The dropdown variable is declared inside the loop, so each listener captures its
                // own dropdown.
                dropdown.dropdown.onValueChanged.AddListener((int a) => { SelectOnChanged(dropdown); });

                dropdown.name = s.selector;
                dropdown.gameObject.SetActive(true);
            }
            // add spacer at the end
            selectData.spacer.transform.SetParent(selectData.selectorParent, false);

            //destroy the options and add them to children
            for(int i = 0; i < selectData.questions.Count; i++)
            {
                SurveyDropDown q = selectData.questions[i];
                foreach(TMP_Dropdown.OptionData s in q.dropdown.options)
                {
                    for(int j = i + 1; j < selectData.questions.Count; j++)
                    {
                        SurveyDropDown d = selectData.questions[j];
                        if(
                            (d.dropdown.options.Count > 0)&&
                            (s.text == d.dropdown.options[0].text)&&
                            (!d.firstRemoved))
                        {
                            d.firstRemoved = true;
                            d.dropdown.options.RemoveAt(0);
                            q.child.Add(d);
                            d.gameObject.SetActive(false);
                            break;
                        }
                    }
                }
            }

            // Counts levels by following child[0] from the first dropdown and adds one empty
            // answer slot per level. For example, A→B where B has no children gives depth 2. Each
            // slot's question text is replaced when it is answered.
            SurveyDropDown levelDropDown = selectData.questions[0];
            GeneralData.surveySendData.selector = new SurveySendData.Selectors(survey.select.selectName);
            while(levelDropDown != null)
            {
                selectData.selectorDepth++;
                GeneralData.surveySendData.selector.selectors.Add(new SurveySendData.Selector(selectData.questions[0].unanswered.text, string.Empty));
                if(levelDropDown.child.Count > 0)
                {
                    levelDropDown = levelDropDown.child[0];
                }
                else
                {
                    levelDropDown = null;
                }
            }
        }
    }

    public void SelectTestChildren(SurveyDropDown surveyDropDownDepth)
    {
    }

    /// <summary>
    /// Does nothing. The dropdown step hides its back button.
    /// </summary>
    public void SelectOnButtonBack()
    {
    }
    /// <summary>
    /// Checks only visible dropdowns. Each visible dropdown with a selection fills the next answer
    /// slot in order, and each one without a selection shows a prompt. The step ends only when
    /// every visible dropdown has a selection and at least selectorDepth slots were filled. For
    /// example, with depth 2 and a first choice that opens no child, only one slot fills and the
    /// step stays.
    /// </summary>
    public void SelectOnButtonNext()
    {
        bool unanswered = false;
        int selector = 0;
        for (int i = 0; i < selectData.questions.Count; i++)
        {
            SurveyDropDown dropDown = selectData.questions[i];
            if(dropDown.gameObject.activeSelf)
            {
                if (dropDown.selection == string.Empty)
                {
                    dropDown.unanswered.enabled = true;
                    // Relies on questions and survey.select.selectors sharing the same index.
                    dropDown.unanswered.text = translate.instance.ConvertString("Please select ") + survey.select.selectors[i].unanswered;
                    unanswered = true;
                }
                else
                {
                    GeneralData.surveySendData.selector.selectors[selector].question = survey.select.selectors[i].selector;
                    GeneralData.surveySendData.selector.selectors[selector++].answer = dropDown.selection;
                }
            }
        }
        if (unanswered)
        {
            return;
        }
        if(selector < selectData.selectorDepth)
        {
            return;
        }

        // One increment for the whole step, matching the single unit counted in Initialise.
        IncrementProgress();

        EMOpenCloseMotion open = selectData.select.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (open)
        {
            // The continuation is stored before starting the close animation, so OnCloseEnd can
            // advance after it.
            onCloseEnd = SelectOnCloseNext;
            open.Close(false);
        }
        else
        {
            SelectOnCloseNext();
        }
    }

    private void SelectOnCloseNext()
    {
        selectData.select.SetActive(false);
        StarTry();
    }

    /// <summary>
    /// Hides every descendant of the dropdown, recursively, so a changed answer never leaves a
    /// deeper branch visible.
    /// </summary>
    private void SelectHideChildren(SurveyDropDown surveyDropDown)
    {
        for (int i = 0; i < surveyDropDown.child.Count; i++)
        {
            SurveyDropDown child = surveyDropDown.child[i];
            child.gameObject.SetActive(false);
            SelectHideChildren(child);
        }
    }

    /// <summary>
    /// Uses the option currently selected in the dropdown.
    /// </summary>
    public void SelectOnChanged(SurveyDropDown dd)
    {
        SelectOnChanged(dd, dd.dropdown.options[dd.dropdown.value]);
    }
    /// <summary>
    /// Records the option's text as the selection and sets the caption. It hides the whole subtree,
    /// then shows the child at the same index as the chosen option. For example, picking A's option
    /// 1, "South", shows A.child[1]. An option whose index is at or past the child count shows no
    /// child.
    /// </summary>
    public void SelectOnChanged(SurveyDropDown dd, TMP_Dropdown.OptionData option)
    {
        int i = selectData.questions.IndexOf(dd);
        dd.dropdown.value = dd.dropdown.options.IndexOf(option);
        dd.dropdown.captionText.text = option.text;
        selectData.questions[i].selection = dd.dropdown.options[dd.dropdown.value].text;

        SelectHideChildren(selectData.questions[i]);
       
        if (dd.dropdown.value < selectData.questions[i].child.Count)
        {
            SurveyDropDown child = selectData.questions[i].child[dd.dropdown.value];
            child.gameObject.SetActive(true);
        }
        // ButtonProgress
        dd.unanswered.enabled = false;
    }

    /// <summary>
    /// complete counts finished units and totalProgress comes from Initialise. For example, 3 of 12
    /// fills a quarter of the bar.
    /// </summary>
    float complete;
    float totalProgress;
    public void IncrementProgress()
    {
        complete++;
        progress.fillAmount = complete / totalProgress;
    }
    /// <summary>
    /// Moves the bar back by one unit. complete has no lower bound here.
    /// </summary>
    public void DecrementProgress()
    {
        complete--;
        progress.fillAmount = complete / totalProgress;
    }

    /// <summary>
    /// Back appears only when a dropdown step exists to return to.
    /// </summary>
    public void StarOnEnable()
    {
        // ButtonProgress
        if (
            (survey.select != null) &&
            (survey.select.intro != null) &&
            (survey.select.intro != string.Empty))
        {            
            buttonBack.SetActive(true);
        }
        else
        {           
            buttonBack.SetActive(false);
        }

        ClearDelegates();
        onButtonBack += StarOnButtonBack;
        onButtonNext += StarOnButtonNext;

        // questions
        if (starData.sheets.Count == 0)
        {
            StarInitQuestions();
        }
        // Leaving the last page sets sheet to sheets.Count. On return from the radio step it is
        // clamped to the last page. For example, 3 pages give sheet 3, which becomes 2.
        if(starData.sheet >= starData.sheets.Count)
        {
            starData.sheet = starData.sheets.Count - 1;
        }
        StarQuestions();
    }

    /// <summary>
    /// Opens the panel, sets the heading from the Star that the current page belongs to, hides
    /// every row on every page and clears its warning, then shows the current page's rows.
    /// </summary>
    private void StarQuestions()
    {
        starData.star.SetActive(true);
        EMOpenCloseMotion open = starData.star.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (open)
        {
            open.Open(false);
        }
        // sheet
        starData.question.text = survey.stars[starData.sheets[starData.sheet].questionIndex].question;

        // set all to inactive
        for (int i = 0; i < starData.sheets.Count; i++)
        {
            foreach (ButtonList q in starData.sheets[i].questions)
            {
                q.gameObject.SetActive(false);
                q.unanswered.enabled = false;
            }
        }
        foreach (ButtonList q in starData.sheets[starData.sheet].questions)
        {
            q.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Makes one row per sub-question and pages them by starMaxQuestionsPerSheet. A new heading
    /// always starts a new page. For example, with headings of 4 and 2 rows, the pages are heading
    /// 0 with 3 rows, heading 0 with 1 row, and heading 1 with 2 rows. A heading with exactly 3
    /// rows adds no extra page, because the in-loop reset already moved sheet on. A heading with no
    /// rows adds no page.
    /// </summary>
    private void StarInitQuestions()
    {
        int sheet = 0;
        for (int i = 0; i < survey.stars.Count; i++)
        {
            int questionIndex = 0;
            foreach (StarQuestion starQuestion in survey.stars[i].questions)
            {
                // Send records are appended in the same order as rows, which StarOnButtonNext
                // relies on when it copies answers by running index.
                GeneralData.surveySendData.stars.Add(new SurveySendData.Star(starQuestion.subQuestion, -1, starQuestion.stars));
                ButtonList buttonList = Instantiate(starData.starQuestionPrefab);
                if (questionIndex == 0)
                {
                    starData.sheets.Add(new StarData.StarSheet { questionIndex = i });
                }
                starData.sheets[sheet].questions.Add(buttonList);
                buttonList.transform.SetParent(starData.starQuestionParent, false); 
                buttonList.subQuestion.text = starQuestion.subQuestion;
                buttonList.start.text = starQuestion.start;
                buttonList.end.text = starQuestion.end;
                // One button per star, parented under the row and linked back to it.
                for (int j = 0; j < starQuestion.stars; j++)
                {
                    SurveyButton starButton = Instantiate(starData.starButtonPrefab);
                    starButton.buttonList = buttonList;
                    Button button = starButton.GetComponentInChildren<Button>(true);
                    button.onClick.AddListener(starButton.OnButtonClick);
                    buttonList.buttons.Add(starButton);
                    starButton.transform.SetParent(buttonList.buttonParent.transform, false);
                    starButton.gameObject.SetActive(true);
                }
                ++questionIndex;
                if (questionIndex >= starMaxQuestionsPerSheet)
                {
                    questionIndex = 0;
                    ++sheet;
                }
            }
            if (questionIndex != 0) ++sheet;
        }
    }

    /// <summary>
    /// Runs the continuation stored before the most recent close animation.
    /// </summary>
    public void OnCloseEnd()
    {
        onCloseEnd();
    }
    /// <summary>
    /// On a later page, goes to the previous page. On the first page, leaves for the dropdown step,
    /// after the close animation when a motion exists.
    /// </summary>
    public void StarOnButtonBack()
    {
        // ButtonProgress
        if (
            (survey.select != null) &&
            (survey.select.intro != null) &&
            (survey.select.intro != string.Empty))
        {         
            buttonBack.SetActive(true);
        }
        else
        {            
            buttonBack.SetActive(false);
        }

        EMOpenCloseMotion open = starData.star.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (starData.sheet > 0)
        {
            starData.sheet--;
            if (open)
            {
                onCloseEnd = StarQuestions;
                open.Close(false);
            }
            else
            {
                StarQuestions();
            }
        }
        else
        {
            if (open)
            {
                onCloseEnd = StarOnCloseBack;
                open.Close(false);
            }
            else
            {
                StarOnCloseBack();
            }
        }
    }
    /// <summary>
    /// When there is no dropdown step, SelectTry passes control straight back to StarTry.
    /// </summary>
    private void StarOnCloseBack()
    {
        starData.star.SetActive(false);
        SelectTry();
    }

    /// <summary>
    /// Every row on the current page needs a rating. Unrated rows show a prompt and the page stays.
    /// After the last page, every row's rating is copied into the send record in page and row
    /// order.
    /// </summary>
    public void StarOnButtonNext()
    {
        // unanswered
        bool unanswered = false;
        foreach (ButtonList q in starData.sheets[starData.sheet].questions)
        {
            if (q.Stars() == 0)
            {
                q.unanswered.text = translate.instance.ConvertString("Please select a rating");
                q.unanswered.enabled = true;
                unanswered = true;
            }
            else
            {
                q.unanswered.enabled = false;
            }
        }
        if (unanswered)
        {
            return;
        }

        // ButtonProgress
        starData.sheet++;
        // Back is always available after passing a page.
        buttonBack.SetActive(true);

        EMOpenCloseMotion open = starData.star.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (starData.sheet < starData.sheets.Count)
        {
            if (open)
            {
                onCloseEnd = StarQuestions;
                open.Close(false);
            }
            else
            {
                StarQuestions();
            }
        }
        else
        {
            // Page and row order here matches the append order in StarInitQuestions, so index
            // lines up with each row's send record.
            int index = 0;
            foreach (StarData.StarSheet sheet in starData.sheets)
            {
                foreach (ButtonList q in sheet.questions)
                {
                    GeneralData.surveySendData.stars[index].answer = q.Stars();
                    index++;
                }
            }
            
            if (open)
            {
                onCloseEnd = StarOnCloseNext;
                open.Close(false);
            }
            else
            {
                StarOnCloseNext();
            }
        }
    }

    private void StarOnCloseNext()
    {
        starData.star.SetActive(false);
        RadioTry();
    }

    /// <summary>
    /// Always restarts at the first radio question, even on return from the scale step. Questions
    /// are built only once per Initialise.
    /// </summary>
    public void RadioOnEnable()
    {
        ClearDelegates();
        onButtonBack += RadioOnButtonBack;
        onButtonNext += RadioOnButtonNext;
        radioData.questionIndex = 0;

        if (radioData.questions.Count == 0)
        {
            RadioInitQuestions();
        }
        if (radioData.questionIndex >= radioData.questions.Count)
        {
            radioData.questionIndex = radioData.questions.Count - 1;
        }
        RadioQuestion();
    }

    /// <summary>
    /// For each Radio, appends an empty send record and instantiates a question object. Each option
    /// becomes a SurveyRadio under it, in the question's toggle group so that only one option can
    /// be on. Each SurveyRadio then gets the list of all its sibling options.
    /// </summary>
    private void RadioInitQuestions()
    {
        foreach (Radio radio in survey.radios)
        {
            GeneralData.surveySendData.radio.Add(new SurveySendData.Radio(radio.question, string.Empty));
            // add question to radioData
            radioData.questions.Add(new RadioData.RadioDataQuestion());
            RadioData.RadioDataQuestion rdq = radioData.questions[radioData.questions.Count - 1];
            SurveyRadioQuestion srq = Instantiate(radioData.questionPrefab);
            rdq.question = srq;
            srq.transform.SetParent(radioData.questionParent.transform, false);
            foreach (string answer in radio.options)
            {
                SurveyRadio r = Instantiate(radioData.answerPrefab);
                rdq.questions.Add(r);
                r.transform.SetParent(srq.questionParent.transform, false);
                r.gameObject.SetActive(true);
                r.toggle.group = srq.questionParent;
                r.text.text = answer;
            }
            foreach (SurveyRadio r in rdq.questions)
            {
                r.questions = rdq.questions;
            }
        }
    }

    /// <summary>
    /// Opens the panel, resets the unanswered warning, and shows only the question object at
    /// questionIndex with its text.
    /// </summary>
    private void RadioQuestion()
    {
        EMOpenCloseMotion open = radioData.radio.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (open)
        {
            open.Open(false);
        }
        radioData.unansweredImage.enabled = false;
        radioData.unanswered.color = notAnswered;
        for (int i=0; i < survey.radios.Count; i++)
        {
            Radio radio = survey.radios[i];
            SurveyRadioQuestion srq = radioData.questions[i].question;
            if (i == radioData.questionIndex)
            {
                srq.gameObject.SetActive(true);
                radioData.question.text = radio.question;
            }
            else
            {
                srq.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// On the first question, leaves for the star step. Otherwise, shows the previous question
    /// after the close animation.
    /// </summary>
    public void RadioOnButtonBack()
    {
        EMOpenCloseMotion open = radioData.radio.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (radioData.questionIndex == 0)
        {
            if (open)
            {
                onCloseEnd = RadioOnCloseBack;
                open.Close(false);
            }
            else
            {
                RadioOnCloseBack();
            }
        }
        else
        {
            radioData.questionIndex--;
            if (open)
            {
                onCloseEnd = RadioQuestion;
                open.Close(false);
            }
            else
            {
                RadioQuestion();
            }
        }
    }
    private void RadioOnCloseBack()
    {
        radioData.radio.SetActive(false);
        StarTry();
    }

    /// <summary>
    /// An option that is on advances to the next question. After the last question, the label of
    /// each question's chosen option is copied into its send record. With no option on, the warning
    /// color and image are shown.
    /// </summary>
    public void RadioOnButtonNext()
    {
        foreach (SurveyRadio r in radioData.questions[radioData.questionIndex].questions)
        {
            if (r.toggle.isOn)
            {
                radioData.questionIndex++;
                EMOpenCloseMotion open = radioData.radio.GetComponentInChildren<EMOpenCloseMotion>(true);
                if (radioData.questionIndex < survey.radios.Count)
                {
                    if (open)
                    {
                        onCloseEnd = RadioQuestion;
                        open.Close(false);
                    }
                    else
                    {
                        RadioQuestion();
                    }
                }
                else
                {
                    if (open)
                    {
                        onCloseEnd = RadioOnCloseNext;
                        open.Close(false);
                    }
                    else
                    {
                        radioData.radio.SetActive(false);
                        ScaleTry();
                    }

                    // Data send
                    for (int i = 0; i < radioData.questions.Count; i++)
                    {
                        for (int j = 0; j < radioData.questions[i].questions.Count; j++)
                        {
                            if (radioData.questions[i].questions[j].toggle.isOn == true)
                            {
                                // The answer recorded is the option's label text, not its index.
                                GeneralData.surveySendData.radio[i].answer = radioData.questions[i].questions[j].text.text;
                                break;
                            }
                        }
                    }
                }
                return;
            }
        }
        radioData.unanswered.color = unanswered;
        radioData.unansweredImage.enabled = true;
    }

    private void RadioOnCloseNext()
    {
        radioData.radio.SetActive(false);
        ScaleTry();
    }

    /// <summary>
    /// Back is always shown. On the first entry after Initialise, it adds input field listeners and
    /// builds one entry per scale item. Every entry shares the panel's toggles, found with
    /// GetComponentsInChildren including inactive ones. The send record is keyed by the question,
    /// or by why when the question is empty.
    /// </summary>
    public void ScaleOnEnable()
    {
        // ButtonProgress
        buttonBack.SetActive(true);

        ClearDelegates();
        onButtonBack += ScaleOnButtonBack;
        onButtonNext += ScaleOnButtonNext;

        if (scaleData.questions.Count == 0)
        {
            scaleData.inputField.onEndEdit.AddListener((string a) => { ScaleCommentOnEnd(scaleData.inputField); });
            scaleData.inputField.onValueChanged.AddListener((string a) => { ScaleCommentOnEnd(scaleData.inputField); });

            foreach (Scale scale in survey.scales) 
            {
                ScaleData.ScaleDataQuestion q = new ScaleData.ScaleDataQuestion();
                scaleData.questions.Add(q);
                q.questions = scaleData.scale.GetComponentsInChildren<SurveyRadio>(true).ToList();
                if (scale.question != String.Empty)
                {
                    GeneralData.surveySendData.scale.Add(new SurveySendData.Scale(scale.question, -1, string.Empty));
                }
                else
                {
                    GeneralData.surveySendData.scale.Add(new SurveySendData.Scale(scale.why, -1, string.Empty));
                }
                int i = 0;
                foreach (SurveyRadio radio in q.questions)
                {
                    ++i;
                    // Labels the toggles "1", "2" and so on in hierarchy order, which matches the
                    // i + 1 answer stored in ScaleOnButtonNext.
                    radio.text.text = i.ToString();
                    radio.toggle.group = scaleData.questionParent;
                    radio.questions = q.questions;
                }
            }
        }
        // After the last item, questionIndex equals Count. On return from the ending step it is
        // clamped to the last item. For example, 3 items give 3, which becomes 2.
        if (scaleData.questionIndex >= survey.scales.Count)
        {
            scaleData.questionIndex = survey.scales.Count - 1;
        }
        ScaleQuestion();
    }

    /// <summary>
    /// Shows the item at questionIndex. When the field held text, clearing it raises onValueChanged
    /// and so runs ScaleCommentOnEnd for the current index.
    /// </summary>
    private void ScaleQuestion()
    {
        // animate in
        EMOpenCloseMotion open = scaleData.scale.GetComponentInChildren<EMOpenCloseMotion>(true);
        scaleData.inputField.text = String.Empty;
        if (open)
        {
            open.Open(false);
        }
        Scale scale = survey.scales[scaleData.questionIndex];
        scaleData.unanswered.color = notAnswered;
        // Question and why texts are replaced only when non-empty. Otherwise the old text stays,
        // but its object is hidden below.
        if (scale.question != string.Empty)
        {
            scaleData.question.text = scale.question;
        }
        scaleData.start.text = scale.start;
        scaleData.end.text = scale.end;
        if (scale.why != string.Empty)
        {
            scaleData.why.text = scale.why;
        }
        scaleData.uncommented.text = scale.explanation;
        scaleData.uncommented.color = unansweredInputField;
        scaleData.unansweredImage.enabled = false;
        // ButtonProgress
        buttonBack.SetActive(true);
        // The rating row shows only for items with a question, and the comment area only for items
        // with why text.
        scaleData.scaleObject.SetActive(scale.question != string.Empty);
        scaleData.textObject.SetActive(scale.why != String.Empty);
        // GetComponentInParent checks the object itself first, so this finds the question group.
        // Turning all toggles off makes each item start unanswered.
        if (scaleData.questionParent.GetComponentInParent<ToggleGroup>() != null)
        {
            scaleData.questionParent.GetComponentInParent<ToggleGroup>().SetAllTogglesOff();
        }
    }

    /// <summary>
    /// Every press moves progress back by one. On the first item, it leaves for the radio step.
    /// Otherwise, it shows the previous item at once, with no close animation.
    /// </summary>
    public void ScaleOnButtonBack()
    {
        // ButtonProgress
        DecrementProgress();

        if (scaleData.questionIndex == 0)
        {
            EMOpenCloseMotion open = scaleData.scale.GetComponentInChildren<EMOpenCloseMotion>(true);
            if (open)
            {
                onCloseEnd = ScaleOnCloseBack;
                open.Close(false);
            }
            else
            {
                ScaleOnCloseBack();
            }
        }
        else
        {
            scaleData.questionIndex--;
            ScaleQuestion();
        }
    }
    private void ScaleOnCloseBack()
    {
        scaleData.scale.SetActive(false);
        RadioTry();
    }

    /// <summary>
    /// Runs on every text change and on end of editing. It stores the text as the current item's
    /// comment. Each call moves complete by one, down when the comment is empty and up otherwise.
    /// </summary>
    public void ScaleCommentOnEnd(InputField inputField)
    {
        scaleData.questions[scaleData.questionIndex].comment = inputField.text;
        // ButtonProgress
        if(scaleData.questions[scaleData.questionIndex].comment == string.Empty)
        {
            DecrementProgress();
        }
        else
        {
            IncrementProgress();
        }
    }

    /// <summary>
    /// A rating item needs a toggle on. Its 1-based position and the item's comment are then saved,
    /// and the step moves to the next item, or to the ending after the last one.
    /// </summary>
    public void ScaleOnButtonNext()
    {
        ScaleData.ScaleDataQuestion q = scaleData.questions[scaleData.questionIndex];
        Scale scale = survey.scales[scaleData.questionIndex];
        EMOpenCloseMotion open = scaleData.scale.GetComponentInChildren<EMOpenCloseMotion>(true);
        // An item with a rating question needs a toggle on. An item with only why text advances
        // with any comment, even an empty one.
        if (scale.question!=string.Empty)
        {
            foreach (SurveyRadio radio in q.questions)
            {
                if (radio.toggle.isOn)
                {
                    for (int i = 0; i < scaleData.questions[scaleData.questionIndex].questions.Count; i++)
                    {
                        if (scaleData.questions[scaleData.questionIndex].questions[i].toggle.isOn == true)
                        {
                            // Position i counts from 0, so the third toggle is stored as 3,
                            // matching its label.
                            GeneralData.surveySendData.scale[scaleData.questionIndex].answer = i + 1;
                            break;
                        }
                    }
                    GeneralData.surveySendData.scale[scaleData.questionIndex].comment = q.comment;
                    // ButtonProgress
                    IncrementProgress();

                    scaleData.questionIndex++;
                    if (scaleData.questionIndex < survey.scales.Count)
                    {
                        if (open)
                        {
                            onCloseEnd = ScaleQuestion;
                            open.Close(false);
                        }
                        else
                        {
                            ScaleQuestion();
                        }
                    }
                    else
                    {
                        if (open)
                        {
                            onCloseEnd = ScaleOnCloseNext;
                            open.Close(false);
                        }
                        else
                        {
                            ScaleOnCloseNext();
                        }
                    }
                    return;
                }
            }
        }
        else
        {
            if(scale.why != string.Empty)
            {
                // Saves the stored comment, which may be empty, for a comment-only item.
                GeneralData.surveySendData.scale[scaleData.questionIndex].comment = scaleData.questions[scaleData.questionIndex].comment;
                scaleData.questionIndex++;
                IncrementProgress();

                if (scaleData.questionIndex < survey.scales.Count)
                {
                    if (open)
                    {
                        onCloseEnd = ScaleQuestion;
                        open.Close(false);
                    }
                    else
                    {
                        ScaleQuestion();
                    }
                }
                else
                {
                    if (open)
                    {
                        onCloseEnd = ScaleOnCloseNext;
                        open.Close(false);
                    }
                    else
                    {
                        ScaleOnCloseNext();
                    }
                }
                return;
            }
        }
        // Reached when a rating item has no toggle on, or when an item has neither question nor
        // why text. The warning color, explanation and image are shown.
        scaleData.unanswered.color = unanswered;
        scaleData.uncommented.text = survey.scales[scaleData.questionIndex].explanation;
        scaleData.unansweredImage.enabled = true;
    }

    private void ScaleOnCloseNext()
    {
        scaleData.scale.SetActive(false);
        EndingTry();
    }

    /// <summary>
    /// Shows the ending text and relabels Next as "Finished".
    /// </summary>
    public void EndingOnEnable()
    {
        ClearDelegates();
        endingData.endingText.text = survey.ending;
        //ButtonProgress
        nextButtonText.text = translate.instance.ConvertString("Finished");
        onButtonBack += EndingOnButtonBack;
        onButtonNext += EndingOnButtonNext;
    }

    /// <summary>
    /// Restores the Next label before returning to the scale step.
    /// </summary>
    public void EndingOnButtonBack()
    {
        nextButtonText.text = translate.instance.ConvertString("Next");
        EMOpenCloseMotion open = endingData.ending.GetComponentInChildren<EMOpenCloseMotion>(true);
        if (open)
        {
            onCloseEnd = EndingOnCloseBack;
            open.Close(false);
        }
        else
        {
            EndingOnCloseBack();
        }
    }
    /// <summary>
    /// ScaleTry reopens the scale step, and ScaleOnEnable clamps the index back to the last item.
    /// </summary>
    private void EndingOnCloseBack()
    {
        // ButtonProgress
        DecrementProgress();
        endingData.ending.SetActive(false);
        ScaleTry();
    }
    /// <summary>
    /// Posts the answers. The thanks step follows only when OnSurveyDataSent receives a non-error
    /// status.
    /// </summary>
    public void EndingOnButtonNext()
    {
        // SendServer
        SendSurveyData();
    }

    /// <summary>
    /// Shows the thanks text and hides Back. Next leaves the panel.
    /// </summary>
    public void ThanksOnEnable()
    {
        thanksData.thanksText.text = survey.thanks;
        ClearDelegates();
        onButtonBack += ThanksOnButtonBack;
        onButtonNext += ThanksOnButtonNext;
        //ButtonProgress
        buttonBack.SetActive(false);
    }

    /// <summary>
    /// Does nothing. Back is hidden on this step.
    /// </summary>
    public void ThanksOnButtonBack()
    {
    }

    public void ThanksOnButtonNext()
    {
        NextScreen();
    }

    /// <summary>
    /// Leaves through the base panel's button handler.
    /// </summary>
    private void NextScreen()
    {
        PanelButtonPressed();
    }

    /// <summary>
    /// Sends a GET request with caching disabled to the survey URL plus "/" and Public_id, with a
    /// public_id field added, and passes the result to callback. It returns false only when
    /// serverRegistrationData is null. In that case no request is sent, but the loading message has
    /// already been shown.
    /// </summary>
    public bool GetServerSurveyData(OnRequestFinishedDelegate callback)
    {
        GeneralData.Instance.serverPanel.Message(translate.instance.ConvertString("Getting survey questions"));

        Url url = (Url)(GeneralData.SurveyURL + "/" + GeneralData.Public_id);
        if (GeneralData.serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerSurveyData skipped");
            return false;
        }

        url.AddField("public_id", GeneralData.Public_id);
        Debug.Log((string)url);

        HTTPRequest request = new HTTPRequest(new System.Uri((string)url), HTTPMethods.Get, callback);
        if (request != null)
        {
            request.DisableCache = true;
            request.Send();
        }

        return true;
    }

    /// <summary>
    /// Retry handler for the load error dialog. True fetches again, and false only logs.
    /// </summary>
    public void RetryLoad(bool retry)
    {
        if (retry == true)
        {
            GetServerSurveyData(OnGetLatestSurveyFinished);
        }
        else
        {
            Debug.LogError("What do I do here?");
        }
    }

    /// <summary>
    /// Opens the error dialog with the message after translate.errorOops, and the given retry
    /// callback.
    /// </summary>
    public void ShowLoadError(string errorMessage, DialogueResponseCallback retryCallback)
    {
        GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(translate.errorOops + errorMessage, retryCallback, null);
    }

    /// <summary>
    /// Retry handler for the send error dialog. True posts again, and false only logs.
    /// </summary>
    public void RetrySend(bool retry)
    {
        if (retry == true)
        {
            SendSurveyData();
        }
        else
        {
            Debug.LogError("What do I do here?");
        }
    }

    /// <summary>
    /// A 200 or 304 response with text goes to SurveyLoaded. Any other status shows its number, for
    /// example "404", in a dialog offering a retry. Network failures and timeouts show a connection
    /// message, with a WIFI hint on mobile builds. Other request states do nothing.
    /// </summary>
    public void OnGetLatestSurveyFinished(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:

                switch (response.StatusCode)
                {
                    case 200:
                    case 304:
                        // A response with no text ends here, with no dialog.
                        if (response.DataAsText != null)
                        {
                            SurveyLoaded(response.DataAsText);
                        }
                        break;

                    case 201:
                    case 204:
                        ShowLoadError(response.StatusCode.ToString(), this.RetryLoad);
                        break;

                    case 401:
                    case 404:
                        ShowLoadError(response.StatusCode.ToString(), this.RetryLoad);
                        break;

                    default:
                        ShowLoadError(response.StatusCode.ToString(), this.RetryLoad);
                        break;
                }
                break;

            case HTTPRequestStates.Error:
            case HTTPRequestStates.Aborted:
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if (GeneralData.IsMobileBuild)
                {
                    ShowLoadError(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") +
                        translate.instance.ConvertString("Please find somewhere with a better WIFI signal and try again."), this.RetryLoad);
                }
                else
                {
                    ShowLoadError(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") +
                        translate.instance.ConvertString("Please try again."), this.RetryLoad);
                }
                break;
            // Other states show nothing.
            default:
                break;
        }
    }

    /// <summary>
    /// In the no-internet case, the JSON holds only survey content and fills a fresh
    /// SurveyDataData. Otherwise it overwrites the whole SurveyData, including quiz. Fields absent
    /// from the JSON keep their values. Asset loading then continues in a coroutine.
    /// </summary>
    public void SurveyLoaded(string json)
    {
        if (GeneralData.DontAccessInternet())
        {
            surveyData.quiz = new SurveyData.SurveyDataData();
            JsonUtility.FromJsonOverwrite(json, surveyData.quiz);
        }
        else
        {
            JsonUtility.FromJsonOverwrite(json, surveyData);
        }

        StartCoroutine(LoadAssets());
    }

    /// <summary>
    /// Polls the asset bundle's finished flag once per frame while a logo is named, then hides the
    /// server panel and publishes the content to survey. Update then starts the survey if the panel
    /// is active.
    /// </summary>
    IEnumerator LoadAssets()
    {
        if (surveyData.quiz.logo != null) //now this appears in ContinueWelcome and should load before get here
        {
            GeneralDataAssetBundle.instance.LoadPulse(surveyData.quiz.logo, true);
            while (!GeneralDataAssetBundle.instance.finished)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        GeneralData.Instance.serverPanel.Hide(false);

        survey = surveyData.quiz;

        yield return null;
    }

    /// <summary>
    /// Posts the answer record as JSON in the survey_data field to the answers URL plus "/" and
    /// Public_id, with OnSurveyDataSent as the callback. It returns true when Send returns a
    /// request. Otherwise, or when an exception is thrown and logged, it returns false.
    /// </summary>
    public bool SendSurveyData()
    {
        try
        {
            Url path = (Url)(GeneralData.SurveyAnswers + '/' + GeneralData.Public_id);
            HTTPRequest request = new HTTPRequest(new System.Uri((string)path), HTTPMethods.Post, this.OnSurveyDataSent);

            if (request != null)
            {
                request.Tag = GeneralData.surveySendData;        // used to send the data if we have to retry

                GeneralData.Instance.serverPanelLight.Message(translate.instance.ConvertString("Sending Data"));

                string data = JsonUtility.ToJson(GeneralData.surveySendData);
                request.AddField("survey_data", data);
                if (request.Send() != null)
                {
                    return (true);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in SendSurveyData" + e.Message);
        }


        return (false);
    }

    /// <summary>
    /// A non-error status runs ThanksTry and hides the small server panel. An error status reports
    /// the failure, hides the panel and offers a retry. Network failures and timeouts show a
    /// connection message with a retry.
    /// </summary>
    public void OnSurveyDataSent(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (GeneralData.IsStatusAnError(response.StatusCode))
                {
                    GeneralData.ReportFail(request, response);
                    GeneralData.Instance.serverPanelLight.HideWithMessage(false);
                    ShowLoadError(response.StatusCode.ToString(), this.RetrySend);
                }
                else
                {
                    ThanksTry();
                    GeneralData.Instance.serverPanelLight.HideWithMessage(false);
                }
                break;

            case HTTPRequestStates.Error:
            case HTTPRequestStates.Aborted:
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if (GeneralData.IsMobileBuild)
                {
                    ShowLoadError(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") +
                        translate.instance.ConvertString("Please find somewhere with a better WIFI signal and try again."), this.RetrySend);
                }
                else
                {
                    ShowLoadError(translate.instance.ConvertString("The server timed out. You may have a very poor internet connection.") +
                        translate.instance.ConvertString("Please try again."), this.RetrySend);
                }
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// With survey null, HasSurvey also returns false afterwards.
    /// </summary>
    public void Done()
    {
        survey = null;  // stops the App from going to Survey in Update
        NextScreen();
    }

    /// <summary>
    /// True only when content is loaded and the panel is not active, meaning a survey is waiting to
    /// be shown.
    /// </summary>
    public bool HasSurvey()
    {
        if ((survey != null) && (!gameObject.activeSelf))
        {
            return (true);
        }

        return (false);
    }
}
