/*
 * Shows the subscription object in Awake, then hides it in OnEnable, which also runs right after
 * Awake on first activation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UnityEngine.Purchasing
{
    public class IAP : MonoBehaviour
    {
        public GameObject subscription;
        public TextMeshProUGUI messageText;
        public TextMeshProUGUI errorText;

        void Awake()
        {
            subscription.SetActive(true);
        }

        void OnEnable()
        {
            subscription.SetActive(false);
        }

    }
}
