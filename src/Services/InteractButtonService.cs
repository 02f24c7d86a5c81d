/*
 * Makes per-target interaction buttons from a hidden template: GetButtonInstance clones it under
 * the same parent, shows the clone at the target's hint position and binds it to that target.
 */
namespace GartaLin.Services
{
    using Classes;
    using Components;
    using UnityEngine;    
    using uFrame.Kernel;

    public class InteractButtonService : SystemServiceMonoBehavior
    {
        public UIInteractButton original;  
		
		public override void Setup ()
		{
			base.Setup ();
            original.gameObject.SetActive(false);

        }

        public UIInteractButton GetButtonInstance(CatcherEntity target)
        {
            GameObject button = Instantiate(original.gameObject);
            button.transform.parent = original.transform.parent;
            button.SetActive(true);
            // Scale is reset after reparenting, because assigning parent keeps world scale rather
            // than local scale.
            button.transform.localScale = Vector3.one;
            button.transform.position = target.GetHintPosition();

            UIInteractButton uiButton = button.GetComponent<UIInteractButton>();
            uiButton.target = target;

            return uiButton;
        }

    }
}
