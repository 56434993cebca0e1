/*
 * Runs the end-of-topic comment panel. OnEnable closes and hides the continue, restart and retry
 * buttons and hides the comment text. ShowButtons then opens the buttons that apply and links
 * their keyboard or controller navigation. SetRandomComment picks a comment from the star count
 * and, when a previous best exists, starts a coroutine that later swaps in a best-score line. The
 * buttons list is shared by ShowButtons and Update: Update shrinks the buttons' fonts once, on the
 * frame after ShowButtons sets minimizeFont.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EOT_BestComment : MonoBehaviour
{
    public TextMeshProUGUI bestOrComment;
    public EMOpenCloseMotion dummyButton;
    public EMOpenCloseMotion continueButton;
    public EMOpenCloseMotion restartButton;
    public EMOpenCloseMotion retryButton;

    /// <summary>
    /// The open/close motion on this same object, fetched in Start. It can be absent, so Start and
    /// Animate check it before use.
    /// </summary>
    EMOpenCloseMotion anim;
    public Color highlightColor = Color.clear;

    /// <summary>
    /// Buttons opened by the latest ShowButtons call, in navigation order. The list is cleared and
    /// rebuilt on each call, and Update reads it for the deferred font pass.
    /// </summary>
    List<Transform> buttons = new List<Transform>();
    static string[] worstComments = new string[] { "Epic fail!" };
    static string[] badComments = new string[] { "You failed!" };
    static string[] OKComments = new string[] { "Not bad!", "Pretty good!", "Good!", "Well done!" };
    static string[] bestComments = new string[] {"You're a star!", "Nice one!", "Superb!", "Great score!"};
    /// <summary>
    /// Indexed by the clamped star count: 0 worst, 1 bad, 2 OK, 3 best. For example, stars = 5
    /// clamps to 3 and picks from bestComments.
    /// </summary>
    static string[][] comments = new string[][] { worstComments, badComments, OKComments, bestComments };
    public Color failedNinja = Color.red;
    public Color textColor = Color.white;
    void Start()
    {
        anim = GetComponent<EMOpenCloseMotion>();
        if (anim) anim.Close(true);
        Layout();
    }
    void OnEnable()
    {
        // continueButton is used here and in ShowButtons without a null check, so it must be
        // assigned. Restart and retry are optional and are checked first.
        continueButton.Close(true);
        continueButton.gameObject.SetActive(false);

        if (restartButton)
        {
            restartButton.Close(true);
            restartButton.gameObject.SetActive(false);
        }
        if (retryButton)
        {
            retryButton.Close(true);
            retryButton.gameObject.SetActive(false);
        }

        if(bestOrComment) bestOrComment.enabled = false;
        Layout();
    }
    /// <summary>
    /// Set by ShowButtons so that Update runs FontMinimize.Minimimize on the buttons once, on a
    /// later frame, and then clears the flag.
    /// </summary>
    bool minimizeFont;
    public void ShowButtons(bool passed)
    {
        buttons.Clear();
        minimizeFont = true;
        // In ninja mode only continue is shown. Otherwise continue is shown, and retry is added
        // when this is not the sales version, the topic was not passed, nudge mode is off and
        // retry is assigned. Restart is not opened by this method.
        if (GeneralData.IsNinjaMode())
        {
            continueButton.gameObject.SetActive(true);
            buttons.Add(continueButton.transform);
            continueButton.Open(true);
        }
        else
        {
            continueButton.gameObject.SetActive(true);
            buttons.Add(continueButton.transform);
            continueButton.Open(true);
            
            if (!GeneralData.SalesVersion
                && !passed  
                && !NudgeData.IsNudgeMode() && retryButton)
            {
                retryButton.gameObject.SetActive(true);
                buttons.Add(retryButton.transform);
                retryButton.Open(true);
            }
        }
        
        if (dummyButton)
        {
            Navigation nav = Navigation.defaultNavigation;
            // A single button has nothing to cycle through, so it gets Automatic navigation and is
            // handed directly to the SelectableHandler found on a parent.
            if (buttons.Count == 1)
            {
                dummyButton.gameObject.SetActive(false);

                nav = Navigation.defaultNavigation;
                nav.mode = Navigation.Mode.Automatic;
                buttons[0].GetComponentInChildren<Selectable>().navigation = nav;

                gameObject.GetComponentInParent<SelectableHandler>().SetSelectable(buttons[0].GetComponentInChildren<Selectable>());
            }
            else {
                // With two or more buttons, the dummy is activated and selected first, so no real
                // button starts out selected.
                dummyButton.gameObject.SetActive(true);
               
                gameObject.GetComponentInParent<SelectableHandler>().SetSelectable(dummyButton.GetComponentInChildren<Selectable>());

                // Builds a wrap-around cycle: up and left go to the previous button, down and
                // right go to the next, and the ends wrap. With [continue, retry], each button's
                // four directions all point to the other button.
                for (int B = 0; B < buttons.Count; B++)
                {
                    nav = Navigation.defaultNavigation;
                    nav.mode = Navigation.Mode.Explicit;
                    if (B == 0)
                    {
                        nav.selectOnUp = buttons[buttons.Count - 1].GetComponentInChildren<Selectable>();
                        nav.selectOnLeft = buttons[buttons.Count - 1].GetComponentInChildren<Selectable>();
                    }
                    else
                    {
                        nav.selectOnUp = buttons[(B - 1)].GetComponentInChildren<Selectable>();
                        nav.selectOnLeft = buttons[(B - 1)].GetComponentInChildren<Selectable>();
                    }
                    if (B < buttons.Count - 1)
                    {
                        nav.selectOnRight = buttons[(B + 1)].GetComponentInChildren<Selectable>();
                        nav.selectOnDown = buttons[(B + 1)].GetComponentInChildren<Selectable>();
                    }
                    else
                    {
                        nav.selectOnRight = buttons[0].GetComponentInChildren<Selectable>();
                        nav.selectOnDown = buttons[0].GetComponentInChildren<Selectable>();
                    }
                    buttons[B].GetComponentInChildren<Selectable>().navigation = nav;
                }

                // From the dummy, up and left reach the last button and down and right reach the
                // first, so the first key press lands on a real button.
                nav = Navigation.defaultNavigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnUp = buttons[buttons.Count - 1].GetComponentInChildren<Selectable>();
                nav.selectOnLeft = buttons[buttons.Count - 1].GetComponentInChildren<Selectable>();
                nav.selectOnDown = buttons[0].GetComponentInChildren<Selectable>();
                nav.selectOnRight = buttons[0].GetComponentInChildren<Selectable>();

                dummyButton.GetComponentInChildren<Selectable>().navigation = nav;
            }
           
        }

        // Autosize and highlighting run immediately. The Minimimize pass waits for Update.
        FontMinimize.Autosize(buttons);
        FontMinimize.HighlightButtons(buttons, highlightColor);
    }

   
    void OnDisable()
    {
        Layout();
    }

    public void SetRandomComment(int stars, int score)
    {
        if (bestOrComment)
        {
            // Keeps the index inside comments (0 to 3) for any star count, including a negative
            // one.
            stars = Mathf.Clamp(stars, 0, comments.Length - 1);

            int previousBest = GeneralData.Instance.PreviousBest;

            // Random.Range with ints excludes the upper bound, so any entry of the chosen group
            // can be picked. The text goes through translate before display.
            bestOrComment.text = translate.instance.ConvertString(comments[stars][UnityEngine.Random.Range(0, comments[stars].Length)]);

            // In ninja mode a worst or bad result (fewer than 2 stars) is drawn in failedNinja,
            // and everything else uses textColor.
            if (GeneralData.IsNinjaMode() && stars < 2)
            {
                bestOrComment.color = failedNinja;
            }
            else
            {
                bestOrComment.color = textColor;
            }

            // -Mathf.RoundToInt(Mathf.Infinity) serves as the no-previous-best marker. The
            // best-score coroutine starts only when PreviousBest differs from it.
            if (previousBest != -Mathf.RoundToInt(Mathf.Infinity))
            {
                StartCoroutine(RandomCommentUpdate(stars, score, previousBest));
            }
            bestOrComment.enabled = true;
        }
        Layout();
    }

    /// <summary>
    /// Waits 5 seconds, fades the comment's alpha from 1 to 0 over about one second, replaces the
    /// text with the previous best, then fades it back in over about one second.
    /// </summary>
    System.Collections.IEnumerator RandomCommentUpdate(int stars, int score, int previousBest)
    {
        yield return new WaitForSeconds(5);

        float time = 1;
        Color fadeColor = bestOrComment.color;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // The clamp makes the loop stop exactly at 0 and keeps alpha inside 0..1 even after a
            // long frame.
            time = Mathf.Clamp(time, 0, 1);
            fadeColor.a = time;
            bestOrComment.color = fadeColor;
            yield return null;
        }

        // Matching or beating the best shows "Previous Best", otherwise "Your Best". For example,
        // score 1200 against best 1000 gives "Previous Best 1,000", with N0 adding the culture's
        // group separators.
        if (score >= previousBest)
        {
            bestOrComment.text = translate.instance.ConvertString("Previous Best") +" "+ previousBest.ToString("N0");
        }
        else
        {
            bestOrComment.text = translate.instance.ConvertString("Your Best") + " " + previousBest.ToString("N0");
        }

        if (GeneralData.IsNinjaMode() && stars < 2)
        {
            bestOrComment.color = failedNinja;
        }
        else
        {
            bestOrComment.color = textColor;
        }

        while (time < 1)
        {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            fadeColor.a = time;
            bestOrComment.color = fadeColor;
            yield return null;
        }
        yield return null;
    }

    public void Animate()
    {
        if (anim)
        {
            // The start position is recalculated before opening, so the motion works from the
            // panel's current layout.
            anim.RecalcInitialPosition();
            anim.Open(true);
        }
        Layout();
    }

    void OnRectTransformDimensionsChange()
    {
        Layout();
    }

    void OnDidApplyAnimationProperties()
    {
        Layout();
    }

    void OnValidate()
    {
        Layout();
    }

    void Layout()
    {
    }

    void Update()
    {
        // Deferred font shrink: it runs once per ShowButtons call, on a frame after the buttons
        // were activated.
        if (minimizeFont)
        {
            minimizeFont = false;
            FontMinimize.Minimimize(buttons);
        }
    }
}
