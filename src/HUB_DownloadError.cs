/*
 * Shows a download error by writing the given message into a TextMeshPro label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUB_DownloadError : MonoBehaviour
{
    public TextMeshProUGUI errorText;

    void Start()
    {
    }

    public void SetErrorMessageText(string textMessage)
    {
        errorText.text = textMessage;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
