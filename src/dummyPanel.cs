using UnityEngine;

/// <summary>
/// Has no behaviour; its Start is empty.
/// </summary>
public class dummyPanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
}
