using UnityEngine;

//Workaround for GUI problem with Unity : https://issuetracker.unity3d.com/issues/editorguiutility-begindisabledgroup-applies-to-text-fields-long-after-it-is-supposed-to
public class GuiFix : MonoBehaviour {
    void OnGUI()
    {
        // An empty-looking label drawn every GUI pass is enough for the workaround.
        GUILayout.Label(" ");
    }
}
