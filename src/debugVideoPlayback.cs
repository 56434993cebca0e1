using UnityEngine;

public class debugVideoPlayback : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Both components must be on this object. The lookups and the warning run on every frame.
        var cg = GetComponent<CanvasGroup>();
        var emov = GetComponent<EMOpenCloseMotion>();

        Debug.LogWarning("CG Alpha=" + cg.alpha + " emov alpha=" + emov.alpha);
    }
}
