// Stand-in for UnityEngine.UI's ToggleGroup (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour { }
}
