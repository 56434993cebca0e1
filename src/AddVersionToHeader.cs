/*
 * Shows the application version without its last dot-separated part in the header text, once at
 * start.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddVersionToHeader : MonoBehaviour
{
    public TextMeshProUGUI versionHeaderText;

	void Start()
	{
        // Extract and add the major/dot version part
        //
        var FullVersion = Application.version;
        string[] SplitFullVersion = FullVersion.Split('.');
        string ExtractedVersion = string.Empty;
        int NumberOfDots = SplitFullVersion.Length - 1;

        int i = 0;
        // Joins every part except the last two, each with a trailing dot, then adds the
        // second-to-last part. For example, "1.2.3" gives "1.2", and "1" with no dot stays "1".
        for ( ; i < NumberOfDots - 1; i++ )
        {
            ExtractedVersion += SplitFullVersion[i] + ".";
        }
        ExtractedVersion += SplitFullVersion[i];

        if(versionHeaderText != null)
        {
			versionHeaderText.text = ExtractedVersion;
        }
    }
}
