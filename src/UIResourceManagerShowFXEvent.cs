/*
 * An event type with no data, so only its type carries meaning when published.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin
{
	public class UIResourceManagerShowFXEvent
	{
		public UIResourceManagerShowFXEvent()
		{
		}
	}
}
