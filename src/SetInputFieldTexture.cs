/*
 * Waits one frame after starting, then finds the InputField's caret child, named after the field
 * plus " Input Caret", and gives its CanvasRenderer the default UI material with a white texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class SetInputFieldTexture : UIBehaviour
{
    InputField inputField;

    IEnumerator Start()
    {
        yield return null;
        if (inputField == null)
        {
            inputField = GetComponent<InputField>();
        }
        if (inputField != null)
        {
            var caret = inputField.transform.Find(inputField.transform.name + " Input Caret");
            caret.GetComponent<CanvasRenderer>().SetMaterial(Graphic.defaultGraphicMaterial, Texture2D.whiteTexture);
        }
    }
}
