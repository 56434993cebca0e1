/*
 * Per-frame font equalisation for every registered SizeFontGroup. Before each camera renders, it
 * asks each group, for every size tier in fontSizes, to pin that tier's labels to their smallest
 * fitted size. After rendering, it resets them to the tier's maxSize so auto-sizing can measure
 * again on the next frame. A tier's index in fontSizes is the same index used by SizeFont.fontSize
 * and SizeFontGroup.sizes.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontSizer : MonoBehaviour
{
    public static FontSizer instance;
    public List<FontSize> fontSizes;
    public List<SizeFontGroup> sizeFontGroups;

    private void Awake()
    {
        // SizeFont and SizeFontGroup read FontSizer.instance in their own Awake, so this Awake has
        // to run before theirs.
        instance = this;
        // The handlers are hooked to every camera, so with several cameras the minimise and reset
        // pair runs once per camera each frame.
        Camera.onPostRender += OnPostRenderCanvas; ;

        Camera.onPreRender += OnPreRenderCanvas;
    }

    public void Remove(SizeFont sizeFont)
    {
        foreach (SizeFontGroup sizeFontGroup in sizeFontGroups)
        {
            if (sizeFontGroup.sizes != null)
            {
                foreach (SizeFontGroup.Group group in sizeFontGroup.sizes)
                {
                    // Removal stops scanning a group at the first tier that holds the label, but
                    // every SizeFontGroup is still searched.
                    if (group.sizeFonts.Contains(sizeFont))
                    {
                        group.sizeFonts.Remove(sizeFont);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Groups register here from their Awake; individual labels join their group through
    /// SizeFontGroup.Add.
    /// </summary>
    public void Add(SizeFontGroup sizeFontGroup, List<SizeFont> sizeFonts)
    {
        sizeFontGroups.Add(sizeFontGroup);
    }

    [System.Serializable]
    public class FontSize
    {
        public string name;
        /// <summary>
        /// Upper bound of the tier; SizeFont sets the auto-size range from half of this up to this.
        /// </summary>
        public float maxSize = 40;
        public bool EnableAutoSizing { get; set; } 
    }
    public void OnPreRenderCanvas (Camera cam)
    {
        for (int i = 0; i < fontSizes.Count; i++)
        {
            Minimimize(i);
        }
    }
    private void OnPostRenderCanvas(Camera cam)
    {
        for (int i = 0; i < fontSizes.Count; i++)
        {
            SizeReset(i);
        }
    }

    private void SizeReset(int size)
    {
        foreach (SizeFontGroup sizeFontGroup in sizeFontGroups)
        {
            if (sizeFontGroup != null)
            {
                sizeFontGroup.SizeReset(size, fontSizes[size].maxSize);
            }
        }
    }

    public void Minimimize(int size)
    {
        foreach (SizeFontGroup sizeFontGroup in sizeFontGroups)
        {
            if (sizeFontGroup != null)
            {
                sizeFontGroup.Minimimize(size, fontSizes[size]);
            }
        }
    }
}
