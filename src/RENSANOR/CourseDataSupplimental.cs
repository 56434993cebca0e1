using System.Diagnostics;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace RENSANOR
{
  /// <summary>
  /// Holds run-time editable copies of assets, since ScriptableObjects can't be changed at run
  /// time.
  /// </summary>
  public class CourseDataSupplimental : MonoBehaviour
  {
    public Sprite timerIcon;
    public Sprite backgroundImage;
    // scriptable objects can't be changed at run time
    public TextAsset json;
    public TextAsset minigameJson;
    public TextAsset surveyJson;
  }
}
