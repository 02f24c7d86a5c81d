// Stand-in for UnityEngine.UI's ToggleGroup (Unity engine is not available here).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[System.NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }

		public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in toggles.ToArray())
				if (t != toggle) t.isOn = false;
		}

		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }

		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (var t in toggles.ToArray()) t.isOn = false;
			allowSwitchOff = old;
		}
	}
}
