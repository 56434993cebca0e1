/*
 * Keeps the SizeFont labels under one parent grouped by tier, so the visible labels in a tier
 * share the smallest size that any of them auto-fitted to. sizes holds one Group per FontSizer
 * tier and is created on the first Add. Minimimize runs before rendering: it finds the smallest
 * fitted size and pins every active label in the tier to it. SizeReset runs after rendering: it
 * restores the maximum and auto-sizing so the labels can refit on the next frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SizeFontGroup : MonoBehaviour
{
    public List<Group> sizes;
    public class Group
    {
        public List<SizeFont> sizeFonts = new List<SizeFont>();
        /// <summary>
        /// The minimum from the last pass, used to skip work when it has not changed.
        /// </summary>
        public float MinFontSize { get; set; }
        public SizeFont MinimumObject { get; set; }
    }
    private void Awake()
    {
        // FontSizer.instance must already exist when this runs.
        FontSizer.instance.Add(this, GetComponentsInChildren<SizeFont>(true).ToList());
    }

    public void Add(SizeFont sizeFont)
    {
        // Built on the first Add, with one Group per FontSizer tier; the label's fontSize index
        // then selects its Group.
        if (sizes == null)
        {
            sizes = new List<Group>();
            foreach (var size in FontSizer.instance.fontSizes)
            {
                sizes.Add(new Group());
            }
        }
        sizes[sizeFont.fontSize].sizeFonts.Add(sizeFont);
    }

    public void Remove(SizeFont sizeFont)
    {
        foreach (Group group in sizes)
        {
            if (group.sizeFonts.Contains(sizeFont))
            {
                group.sizeFonts.Remove(sizeFont);
                break;
            }
        }
    }

    public void SizeReset(int size, float maxSize)
    {
        // Returns early for an inactive group, a group with no members, or a tier beyond the
        // groups that were built.
        if (isActiveAndEnabled == false)
        {
            return;
        }
        if (sizes == null)
        {
            return;
        }
        if (size >= sizes.Count)
        {
            return;
        }
        if (sizes[size] == null)
        {
            return;
        }

        foreach (var sizeFont in sizes[size].sizeFonts)
        {
            if (sizeFont && sizeFont.isActiveAndEnabled)
            {
                if (sizeFont.Text)
                {
                    // Only labels that are still auto-sizing or are overflowing get reset; a
                    // pinned label that fits keeps its current size.
                    if (sizeFont.Text.enableAutoSizing || sizeFont.Text.isTextOverflowing)
                    {
                        sizeFont.Text.enableAutoSizing = true;
                        sizeFont.Text.fontSize = maxSize;
                        sizeFont.Text.fontSizeMax = maxSize;
                    }
                }
                else if (sizeFont.TextOld.resizeTextForBestFit)
                {
                    sizeFont.TextOld.fontSize = Mathf.RoundToInt(maxSize);
                }
            }
        }
    }

    public void Minimimize(int size, FontSizer.FontSize fontSize)
    {
        if (isActiveAndEnabled == false)
        {
            return;
        }
        if (sizes == null)
        {
            return;
        }
        if (size >= sizes.Count)
        {
            return;
        }
        if (sizes[size] == null)
        {
            return;
        }
        Group group = sizes[size];
        float preFontSize = group.MinFontSize;
        group.MinFontSize = Mathf.Infinity;
        group.MinimumObject = null;

        foreach (var sizeFont in group.sizeFonts)
        {
            if (sizeFont && sizeFont.isActiveAndEnabled)
            {
                if (sizeFont.Text && sizeFont.Text.text != string.Empty)
                {
                    // Only sizes strictly above the label's minimum count, so labels shrunk to
                    // their floor are ignored. Sizes of 36, 28 and 20 with a minimum of 20 choose
                    // 28.
                    if (sizeFont.Text.fontSize < group.MinFontSize && sizeFont.Text.fontSize > sizeFont.Text.fontSizeMin)
                    {
                        group.MinFontSize = sizeFont.Text.fontSize;
                        group.MinimumObject = sizeFont;
                    }
                }
                else if (sizeFont.TextOld && sizeFont.TextOld.text != string.Empty && sizeFont.TextOld.fontSize < group.MinFontSize && sizeFont.TextOld.fontSize > sizeFont.TextOld.resizeTextMinSize)
                {
                    group.MinFontSize = sizeFont.TextOld.fontSize;
                    group.MinimumObject = sizeFont;
                }
            }
        }
        // With no candidate label, nothing is changed.
        if (group.MinimumObject == null)
        {
            return;
        }
        // If the minimum equals the one from the previous pass, the method returns without pinning
        // the labels.
        if (preFontSize == group.MinFontSize)
        {
            return;
        }
        // A non-zero tier maximum caps the result, so a minimum of 44 with a maximum of 40 becomes
        // 40.
        if (fontSize.maxSize != 0)
        {
            if (group.MinFontSize > fontSize.maxSize)
            {
                group.MinFontSize = fontSize.maxSize;
            }
        }
        // When the minimum equals the tier maximum, no label is pinned and all of them stay
        // auto-sized at the maximum.
        if (group.MinFontSize != fontSize.maxSize)
        {
            foreach (var sizeFont in group.sizeFonts)
			{
                if (sizeFont == null)
				{
                    continue;
				}
                if (sizeFont.isActiveAndEnabled)
                {
                    if (sizeFont.Text)
                    {
                        // Auto-sizing is turned off and the maximum lowered so TextMeshPro cannot
                        // grow the label back; SizeReset reverses this.
                        sizeFont.Text.enableAutoSizing = false;
                        sizeFont.Text.fontSize = group.MinFontSize;
                        sizeFont.Text.fontSizeMax = group.MinFontSize;
                    }
                    else if (sizeFont.TextOld)
                    {
                        sizeFont.TextOld.fontSize = Mathf.RoundToInt(group.MinFontSize);
                        // Best-fit is turned off so the legacy label keeps the size just set.
                        sizeFont.TextOld.resizeTextForBestFit = false;
                    }
                }
            }
        }
    }
}
