/*
 * Whenever a BigFireStartEvent arrives after kernel load, finishes the task of the
 * ResourceMapEntity on this same object.
 */
namespace GartaLin.Classes {
	using UniRx;

	public class BigFireAutoComplete : MapEntity {
		
		public BigFireAutoComplete () {}
		
		public override void KernelLoaded () {
			base.KernelLoaded();
			this.OnEvent<BigFireStartEvent>().Subscribe(x => {
				GetComponent<ResourceMapEntity>().OnTaskFinished();
			});
		}
	}
}
