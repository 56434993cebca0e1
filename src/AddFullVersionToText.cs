/*
 * Shows the application's full version string in the assigned text field once at start, if a field
 * is assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddFullVersionToText : MonoBehaviour
{
	public TextMeshProUGUI versionText;

	void Start()
	{
        // Extract and add the full version
        //
        var FullVersion = Application.version;
        if(versionText != null)
        {
			versionText.text = FullVersion;
        }
    }
}
