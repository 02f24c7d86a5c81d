/*
 * Forwards the level-start event to this object's PlayMaker FSM as ON_GAME_STARTED. The FSM is
 * looked up when the event fires, and objects without one are skipped.
 */
using UniRx;
using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;

namespace GartaLin.Classes
{
	public class FSMEntity : Entity
	{
		public FSMEntity()
		{
		}

		public override void Awake()
		{
			base.Awake();
			
			// Trigger OnGameStarted after the level starts
			OnEvent<LevelGameStart>().Subscribe(x =>
			{
				PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
				if (fsm != null)
				{
					fsm.SendEvent("ON_GAME_STARTED");
				}
			});
		}
	}
}
