// Stands in for Coffee.UIExtensions' UIShiny: a looping shine effect, with nothing drawn here; its timing settings only.
namespace Coffee.UIExtensions
{
	public class UIShiny : UnityEngine.MonoBehaviour
	{
		public float offset;
		public float loopDelay;
	}
}
