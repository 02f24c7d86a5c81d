/*
 * Payload classes for spell-panel UI signals. Each holds only public data fields, such as a slot
 * index, an active flag or a spell type, with no behavior.
 */
namespace GartaLin.Components {
	using UnityEngine;
	using GartaLin.Services;


	public class UISpellSlotClickedEvent {
		public int slotIdx;
	}

	public class UISpellPanelHideEvent {
		public bool hide = false;
	}

	public class UISpellSlotPositionChange {
		public int index;
		public float points;
		public Services.eSpellType type;
	}

	public class UISpellSlotSetActiveEvent {
		public int index;
		public bool isActive;
	}

    public class UISpellSloDisableEvent
    {
        public int index;
        public bool isActive;
    }
}
