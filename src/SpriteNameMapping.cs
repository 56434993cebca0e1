/*
 * Keeps a case-insensitive table from name to sprite, built at Awake from the inspector list and
 * extended with sprites downloaded as PNGs. AddSprite stores each download under its texture's
 * lower-cased name, replacing any entry already there.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteNameMapping : MonoBehaviour
{
    public List<Sprite> iconMapping = new List<Sprite>();
    private Dictionary<string, Sprite> mappingTable = new Dictionary<string, Sprite>();

    void Awake()
    {
        foreach (var entry in iconMapping)
        {
            if (entry == null)
                continue;

            // Keys are lower-cased, and the first sprite with a given name wins.
            if (!mappingTable.ContainsKey(entry.name.ToLower()))
                mappingTable.Add(entry.name.ToLower(), entry);
        }

        if (GeneralData.AvatarSprite_global == null )
        {
            // Needs at least one entry in iconMapping when no global avatar is set yet.
            GeneralData.AvatarSprite_global = iconMapping[0];
        }
    }

    public void Load(string textureSource, string textureName)
    {
        if (!Contains(textureName))
        {
            // not there ? lets get it
            TextureFromWeb texFromWeb = new TextureFromWeb();
            texFromWeb.LoadTexture(textureSource+"/" + textureName + ".png", new TextureFromWeb.OnCompleted(AddSprite));
        }
    }

    public void AddSprite(bool bOk, Texture2D texture)
    {
        if (bOk)
        {
            Sprite spriteTemp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            spriteTemp.name = texture.name.ToLower();
            // remove it first, just incase
            mappingTable.Remove(spriteTemp.name);
            mappingTable.Add(spriteTemp.name, spriteTemp);
            iconMapping.Add(spriteTemp);
        }
    }

    public bool Contains(string texture)
    {
        if (!mappingTable.ContainsKey(texture.ToLower()))
        {
            // The first lookup reserves the name with a null sprite, so Contains returns false
            // once and true afterwards; Load relies on this to request each name only once, and
            // FindSpriteFromName returns null for a reserved name until its sprite arrives.
            mappingTable.Add(texture.ToLower(), null); ;
            return false;
        }

        return true;
    }

    public Sprite FindSpriteFromName(string iconName)
    {
        Sprite sprite;

        if (mappingTable.TryGetValue(iconName.ToLower(), out sprite))
        {
            return sprite;
        }

        Debug.LogError("Failed to find sprite :" +iconName );

        return null;
    }

    public string ReturnRandomSpriteName()
    {
        int iconIndex = Random.Range(0, iconMapping.Count);
        return iconMapping[iconIndex].name;
    }
}
