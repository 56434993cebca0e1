/*
 * Makes a set of TextMeshPro labels share one font size. Minimimize finds the smallest current
 * size among them, or takes a non-zero maxSize instead, and pins every label to it with
 * auto-sizing off. Autosize turns auto-sizing back on. The Transform overloads collect the first
 * TextMeshProUGUI under each transform and pass the list to the list overloads. HighlightButtons
 * sets highlight colours on the Selectable under each transform.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontMinimize : MonoBehaviour
{
    public float fontSize = 0;

    public static void Minimimize(List<Transform> gameObjects)
    {
        List<TextMeshProUGUI> topicTextList = new List<TextMeshProUGUI>();

        foreach (Transform go in gameObjects)
        {
            // Each transform needs a TextMeshProUGUI below it, because the list overload reads
            // every entry's fontSize without a null check.
            topicTextList.Add(go.GetComponentInChildren<TextMeshProUGUI>());
        }
        Minimimize(topicTextList);
    }
    
    public static void Minimimize(List<TextMeshProUGUI> topicTextList, float maxSize = 0)
    {
        // Starting at infinity lets the first label set the minimum; sizes 24, 18 and 30 give 18.
        // An empty list leaves it at infinity, but then no label is written.
        float fontSize = Mathf.Infinity;
        for (int i = 0; i < topicTextList.Count; i++)
        {
            if (topicTextList[i].fontSize < fontSize)
            {
                fontSize = topicTextList[i].fontSize;
            }
        }

        // A non-zero maxSize replaces the computed minimum outright, even when it is larger; 0
        // means keep the minimum.
        if (maxSize != 0)
        {
            fontSize = maxSize;
        }

        for (int i = 0; i < topicTextList.Count; i++)
        {
            // Auto-sizing is turned off first so TextMeshPro does not recompute the size that is
            // about to be set.
            topicTextList[i].enableAutoSizing = false;
            topicTextList[i].fontSize = fontSize;
        }
    }

    public static void Autosize(List<Transform> gameObjects)
    {
        List<TextMeshProUGUI> topicTextList = new List<TextMeshProUGUI>();

        foreach (Transform go in gameObjects)
        {
            topicTextList.Add(go.GetComponentInChildren<TextMeshProUGUI>());
        }
        Autosize(topicTextList);
    }

    public static void Autosize(List<TextMeshProUGUI> topicTextList)
    {
        for (int i = 0; i < topicTextList.Count; i++)
        {
            topicTextList[i].enableAutoSizing = true;
            topicTextList[i].RecalculateClipping();
        }
    }

    public static void HighlightButtons(List<Transform> gameObjects, Color highlightColor)
    {
        // With a single button, its highlight colour becomes its normal colour so hovering shows
        // no change; with several buttons, each one gets highlightColor.
        if (gameObjects.Count == 1)
        {
            Selectable selectable = gameObjects[0].gameObject.GetComponentInChildren<Selectable>();
            if (selectable)
            {
                ColorBlock cb = selectable.colors;
                cb.highlightedColor = cb.normalColor;
                selectable.colors = cb;
            }
        }
        else 
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                Selectable selectable = gameObjects[i].gameObject.GetComponentInChildren<Selectable>();
                if (selectable)
                {
                    ColorBlock cb = selectable.colors;
                    cb.highlightedColor = highlightColor;
                    selectable.colors = cb;
                }
            }
        }
    }

    public static ColorBlock colorBlock = ColorBlock.defaultColorBlock;
}
