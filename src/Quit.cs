/*
 * Each time the quit panel is enabled, it hides the sign-out object and shows a translated
 * confirmation prompt.
 */
using UnityEngine;
using TMPro;

public class Quit : MonoBehaviour
{
    public static Quit instance;

    public GameObject signout;
    public TextMeshProUGUI standaloneMessage;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        if (signout)
            signout.SetActive(false); 

        if(standaloneMessage)
            standaloneMessage.text = translate.instance.ConvertString("Are you sure?");
    }
}
