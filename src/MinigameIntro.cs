/*
 * On Start, fills the optional text field with the translated intro string.
 */
using UnityEngine;

public class MinigameIntro : PlaceholderPanel {
    
	public TMPro.TextMeshProUGUI text;
	
    void Start()
    {
        if (text)
            text.text = translate.instance.ConvertString("Minigame Intro Text");
    }
}
