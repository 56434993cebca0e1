using System.Diagnostics;

using UnityEngine;

public class LauncherTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnButtonClicked()
    {
        // Launches a program at a fixed absolute path, so it only works on a machine with that
        // exact folder layout.
        Process.Start("C:\\Users\\sampleuser\\OneDrive\\Documents\\solrolor\\trunk\\aml_game\\Builds\\PC\\LANVITOR Hub\\AML\\aml.exe");
    }
}
