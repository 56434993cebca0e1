/*
 * Handles a click on an avatar grid item. It reports its image to ChooseAvatar, using this
 * object's own Image when no avatar image is assigned, and then has the scroller select this item
 * if one is set.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class avatarButton : MonoBehaviour
{
    public Image avatarImage;
    public UIScrollToSelectionXY uiAutoScroll;

    public void AvatarButton_OnClick()
    {
        if ( avatarImage == null )
        {
            var image = gameObject.GetComponent<Image>();
            ChooseAvatar.ButtonPressed(image, image.name);
        }
        else
        {
            ChooseAvatar.ButtonPressed(avatarImage, avatarImage.name );
        }

        if (uiAutoScroll) { uiAutoScroll.SetSelectedObject(this.gameObject); }
    }
}
