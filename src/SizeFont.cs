/*
 * Marks a label, either TextMeshPro or legacy Text, as belonging to a size tier; fontSize is an
 * index into FontSizer.fontSizes. On Awake it joins the nearest SizeFontGroup and sets auto-sizing
 * between half the tier's maxSize and the full maxSize. OnDestroy leaves the group again. SetSize
 * changes the tier, and FontSizeMatches reports a current size that differs from the tier's
 * maximum.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SizeFont : MonoBehaviour
{
    /// <summary>
    /// Must be a valid index into FontSizer.fontSizes and into the group's sizes list.
    /// </summary>
    public int fontSize;
    public TextMeshProUGUI Text { get; set; }
    public UnityEngine.UI.Text TextOld { get; set; }
    SizeFontGroup sizeFontGroup;
    private void Awake()
    {
        Text = GetComponentInChildren<TextMeshProUGUI>(true);
        TextOld = GetComponentInChildren<Text>(true);
        // GetComponentInParent also checks this object itself.
        sizeFontGroup = gameObject.GetComponentInParent<SizeFontGroup>();
        if (sizeFontGroup)
        {
            sizeFontGroup.Add(this);
        }
        if (Text)
        {
            // Needs FontSizer.instance to exist already. A maxSize of 40 gives a range of 20 to
            // 40, starting at 40.
            Text.fontSizeMax = FontSizer.instance.fontSizes[fontSize].maxSize;
            Text.fontSizeMin = Text.fontSizeMax / 2;
            Text.fontSize = Text.fontSizeMax;
            Text.enableAutoSizing = true;
            Text.ForceMeshUpdate();
        }
        else if (TextOld)
        {
            // Used only when there is no TextMeshPro child. Integer halving rounds down, so a
            // maximum of 25 gives a minimum of 12.
            TextOld.resizeTextMaxSize = Mathf.RoundToInt(FontSizer.instance.fontSizes[fontSize].maxSize);
            TextOld.resizeTextMinSize = TextOld.resizeTextMaxSize / 2;
            TextOld.fontSize = TextOld.resizeTextMaxSize;
            TextOld.resizeTextForBestFit = true;
        }
    }
    private void OnDestroy()
    {
        // Without a group, FontSizer searches every registered group for the label instead.
        if (sizeFontGroup)
        {
            sizeFontGroup.Remove(this);
        }
        else if (FontSizer.instance)
        {
            FontSizer.instance.Remove(this);
        }
    }
    private void OnEnable()
    {
        if (Text)
		{
            // SizeFontGroup.Minimimize switches auto-sizing off; turning it back on here lets the
            // next SizeReset restore the tier size.
            Text.enableAutoSizing = true;
		}
    }

    public void SetSize(int fontSize, FontSizer fontSizer)
    {
        // Components are fetched again so this works even before Awake has run.
        Text = GetComponentInChildren<TextMeshProUGUI>(true);
        TextOld = GetComponentInChildren<Text>(true);
        // Only the field changes; the group tier list that Awake added this label to is not
        // updated.
        this.fontSize = fontSize;
        if (Text)
        {
            Text.fontSize = fontSizer.fontSizes[fontSize].maxSize;
            Text.fontSizeMax = fontSizer.fontSizes[fontSize].maxSize;
            Text.fontSizeMin = fontSizer.fontSizes[fontSize].maxSize / 2;
        }
        if (TextOld)
        {
            TextOld.fontSize = Mathf.RoundToInt(fontSizer.fontSizes[fontSize].maxSize);
            TextOld.resizeTextMaxSize = TextOld.fontSize;
            TextOld.resizeTextMinSize = TextOld.fontSize / 2;
        }
    }

    /// <summary>
    /// Returns the current size when it differs from the tier maximum, otherwise 0. TextMeshPro is
    /// checked first. A legacy size is compared with the rounded maximum, so 40.4 is treated as 40.
    /// </summary>
    public float FontSizeMatches(FontSizer fontSizer)
    {
        Text = GetComponentInChildren<TextMeshProUGUI>(true);
        TextOld = GetComponentInChildren<Text>(true);
        if (Text)
        {
            if (Text.fontSize != fontSizer.fontSizes[fontSize].maxSize)
            {
                return Text.fontSize;
            }
        }
        if (TextOld)
        {
            if (TextOld.fontSize != Mathf.RoundToInt(fontSizer.fontSizes[fontSize].maxSize))
            {
                return TextOld.fontSize;
            }
        }
        return 0;
    }
}
