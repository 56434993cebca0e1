/*
 * A singleton that persists across scenes and maps lower-cased avatar names to sprites. Awake
 * keeps only the first instance, fills the table from iconMapping, and then handles remaps. If
 * remap entries are configured, it adds them to the table. If none are, it creates remap entries
 * named after the oldIconMapping sprites, with no target. Name lookups fall back to
 * iconMapping[0], which Awake also uses as the default global avatar, so the code relies on
 * iconMapping having a first element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarNameMapping : MonoBehaviour
{
    [Serializable]
    public class Remap
    {
        public string from;
        public Sprite to;
    }
    public List<Sprite> iconMapping = new List<Sprite>();
    public List<Sprite> oldIconMapping = new List<Sprite>();
    public Dictionary<string, Sprite> mappingTable = new Dictionary<string, Sprite>();
    public List<Remap> reMapping = new List<Remap>();


    public static AvatarNameMapping Instance { get; private set; }
    void Awake()
    {
        // A later instance destroys its whole game object at once, so only the first instance ever
        // builds and serves the table.
        if (Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        foreach ( Sprite sprite in iconMapping)
        {
            if ( sprite == null )
            {
                continue;
            }

            // Dictionary.Add throws on a duplicate key, so two icon sprites whose names differ
            // only by case would stop Awake here.
            mappingTable.Add(sprite.name.ToLower(), sprite);
        }
        // The entries built in this branch only record old names with a null target and are not
        // added to the lookup table.
        if ( reMapping.Count == 0 )
        {
            foreach (Sprite sprite in oldIconMapping)
            {
                if (sprite == null)
                {
                    continue;
                }

                Remap re = new Remap();
                re.from = sprite.name;
                reMapping.Add(re);
            }
        }
        else
        {
            foreach (Remap re in reMapping)
            {
                // A missing target is logged, but the key is still added, so looking up that name
                // returns null rather than the first icon.
                if (re.to == null)
                {
                    Debug.LogError(re.from + " has no associated sprite.");
                }

                // Remap keys are added in lower case, as lookups use lower case.
                mappingTable.Add(re.from.ToLower(), re.to);
            }
        }

        if (GeneralData.AvatarSprite_global == null)
        {
            GeneralData.AvatarSprite_global = iconMapping[0];
        }
    }

    /// <summary>
    /// Lower-cases the name before the lookup, so matching ignores case. A null, empty or unknown
    /// name returns the first icon, and an unknown name is also logged.
    /// </summary>
    public Sprite FindSpriteFromName(string iconName)
    {
        if (iconName != null && iconName != string.Empty)
        {
            Sprite sprite;
            if (mappingTable.TryGetValue(iconName.ToLower(), out sprite))
            {
                return sprite;
            }

            Debug.Log("Failed to find sprite :" + iconName);
        }

        return iconMapping[0];
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so every index of iconMapping can be
    /// picked. A null slot yields a null name.
    /// </summary>
    public string ReturnRandomSpriteName()
    {
        if (mappingTable != null)
        {
            int value = UnityEngine.Random.Range(0, iconMapping.Count);
            if (iconMapping[value] != null)
            {
                return iconMapping[value].name;
            }
            return null;
        }
        else
        {
            return iconMapping[0].name;
        }
    }

    public string ReturnFirstSpriteName()
    {
        if (iconMapping[0] != null)
        {
            return iconMapping[0].name;
        }
        return null;
    }

    /// <summary>
    /// Linear search by exact, case-sensitive sprite name. On a miss it sets scrollIndex to -1 and
    /// returns false.
    /// </summary>
    public bool FindSpriteInIconMapping(string name, ref int scrollIndex)
    {
        for (int i=0; i<Instance.iconMapping.Count; ++i )
        {
            if (iconMapping[i] != null && iconMapping[i].name == name)
            {
                scrollIndex = i;
                return true;
            }
        }

        scrollIndex = -1;
        return false;
    }
}
