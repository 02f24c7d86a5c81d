/*
 * Connects three resource buttons to a radio tower: each click sends that button's resource type
 * to the current target through OnCommand. Clicks do nothing while no target is set. The entity is
 * pooled: release clears the target and fetch resets its scale before reuse.
 */
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class UIRadioEntity : Entity
    {
        public RadioTower target;

        public Button foodButton;

        public Button woodButton;

        public Button goldButton;

        public override void Awake()
        {
            base.Awake();

            // Listeners are added once in Awake, so a pooled instance keeps the same handlers
            // across fetch and release cycles.
            foodButton.onClick.AddListener(onFoodButtonClick);
            woodButton.onClick.AddListener(onWoodButtonClick);
            goldButton.onClick.AddListener(onGoldButtonClick);
        }

        private void onFoodButtonClick()
        {
            if (target != null) {
                target.OnCommand(Resource.eType.FOOD);
            }
        }

        private void onWoodButtonClick()
        {
            if (target != null)
            {
                // The wood button sends the MATERIALS type, not a separate wood type.
                target.OnCommand(Resource.eType.MATERIALS);
            }
        }

        private void onGoldButtonClick()
        {
            if (target != null)
            {
                target.OnCommand(Resource.eType.GOLD);
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();

            // Clearing the target on release means a reused instance cannot send commands to the
            // tower it served before.
            target = null;
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();

            // Fetching resets the scale to one, whatever scale it had when it was released.
            GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
}
