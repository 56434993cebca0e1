/*
 * Each frame, shows the display with the user name and global avatar sprite while logged in, and
 * hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AvatarAndName : MonoBehaviour {

	public GameObject display;
	public TextMeshProUGUI playerName;
	public Image image;

	// Update is called once per frame
	void Update () {
		if(GeneralData.LoggedIn) {
			display.SetActive(true);
			playerName.text = GeneralData.UserName;
			image.sprite = GeneralData.AvatarSprite_global;
		} else display.SetActive(false);
	}
}
