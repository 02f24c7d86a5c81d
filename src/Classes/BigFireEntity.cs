/*
 * A repairable whose finished task also publishes BigFireStartEvent after the base completion
 * work.
 */
namespace GartaLin.Classes {
	public class BigFireEntity : ResourceRepairable {
		
		public BigFireEntity () {}
		
		public override void OnTaskFinished () {
			base.OnTaskFinished();
			Publish(new BigFireStartEvent());
		}
	}
}
