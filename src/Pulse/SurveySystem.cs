/*
 * Plain data classes for a pulse survey: a title, an intro screen with text and drop-down
 * selectors, a list of entries, and closing text. Each Entry holds slots for a star, radio and
 * scale question.
 */
using BestHTTP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pulse
{
    public class IntroScreen
    {
        public string introText;
        public string selectorText;
        public Survey.Selector[] dropDowns;
    }

    public class StarQuestion
    {
        public string questionHeader;
        /// <summary>
        /// One header is shown over several star-rated question lines.
        /// </summary>
        public string[] questionsText;
    }

    public class RadioQuestion
    {
        public string questionText;
        public string[] answers;
    }

    public class ScaleQuestion
    {
        public string scaleQuestion;
        public string lowestText;
        public string highestText;
        /// <summary>
        /// Alongside the scale, a free-form question and the text for its input box.
        /// </summary>
        public string freeformQuestion;
        public string freeformBoxText;
    }

    public class Entry
    {
        public StarQuestion starQ;
        public RadioQuestion radioQ;
        public ScaleQuestion scaleQ;
    }

    public class Pulse_Questions
    {
        public string title;
        public IntroScreen intro;
        public Entry[] questions;
        public string endingText;
    } //public class Pulse_Questions

} // namespace Pulse
