using TMPro;
using UnityEngine;

/// <summary>
/// Shows the exhibitor the player tapped; its parent panel is opened by Continue_Welcome.
/// </summary>
public class ExhibitorSelect : MonoBehaviour
{
    public TextMeshProUGUI company;
    public TextMeshProUGUI info;
    public TextMeshProUGUI representative;
    public TextMeshProUGUI location;
    public TextMeshProUGUI codewordText;

    public void Set(ExhibitorItem exhibitorItem)
    {
        Exhibitor exhibitor = exhibitorItem.exhibitor;
        company.text = exhibitor.company;
        info.text = exhibitor.info;
        representative.text = exhibitor.representative;
        location.text = exhibitor.location;
        codewordText.text = exhibitor.codewordText;
    }
}
