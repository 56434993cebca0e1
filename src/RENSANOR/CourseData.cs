using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENSANOR
{
  /// <summary>
  /// Shared look for a course, which a CourseData refers to.
  /// </summary>
  [CreateAssetMenu(menuName = "CourseStyle")]
  public class CourseStyle : ScriptableObject
  {
    public bool landscape;
    public Sprite buttonSprite;
    public TMP_FontAsset buttonFont;
    public FontStyles buttonFontStyle;
    public Color backgroundColor;

    // Answer buttons
    public Sprite answerButtonSprite;
    public TMP_FontAsset answerButtonFont;
    public AnswerButtons.ButtonColors answerButtonColors;

    //Popup style
    public WrongOrDontKnowDialog.DialogueColors wrongOrDontKnowDialog;
  }
  
  /// <summary>
  /// Per-course assets: style, question and survey JSON, video colours and translations.
  /// </summary>
  [CreateAssetMenu(menuName = "CourseData")]
  public class CourseData : ScriptableObject
  {
    //Appearance will be in a Style
    public CourseStyle style;
    public Sprite timerIcon;
    public Sprite backgroundImage;
    
    //Course data
    [HeaderAttribute("Course Mnemonic sent to server")]
    public string CourseMnemonic = string.Empty;
    public TextAsset json;
    public TextAsset minigameJson;
    public TextAsset surveyJson;

    [HeaderAttribute("iStore URL")]
    public string iStoreURL;

    //Defines the colors of the video panel title and sub title text
    public Color headerColor = Color.clear;
    public Color videoTitleColor = Color.white;
    public Color videoPanelColor = Color.black;
    public Color videoSubtitleUnderlay = Color.clear;

    /// <summary>
    /// Allowed range of video aspect ratios, as width over height.
    /// </summary>
    public float videoAspectMin = 0.75f;
    public float videoAspectMax = 1.5f;
    //Defines the name of the minigame button in the replay levels panel
    [HeaderAttribute("Minigame Name as used in replay levels panel")]
    public string minigameName = "Minigame";    

    // Translation file for non english presentation
    [HeaderAttribute("translations")]
    public List<TextAsset> translations;
    
    // force a wipe of data 
    [HeaderAttribute("Internal data version number - Increase to force wipe of data")]
    public int internalVersionNumber = 9;

    // force a new score version
    [HeaderAttribute("Force score version for this course")]
    public int scoreVersion = -1;
  }
}
