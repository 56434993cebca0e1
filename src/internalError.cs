using UnityEngine;
using TMPro;

/// <summary>
/// Appends error messages to a TextMeshPro box, one per line.
/// </summary>
public class internalError : MonoBehaviour
{
    public TextMeshProUGUI errorMessageBox;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void AddText(string errorMessage)
    {
        string tmp = errorMessageBox.text;
        // Each message goes on a new line, so an empty box starts with a blank line.
        tmp = tmp + "\n" + errorMessage;

        errorMessageBox.text = tmp;
    }
}
