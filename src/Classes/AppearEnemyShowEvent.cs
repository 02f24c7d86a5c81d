/*
 * An event whose only data is a float delay.
 */
namespace GartaLin.Classes {
	public class AppearEnemyShowEvent {
		
		public float delay;
	}
}
