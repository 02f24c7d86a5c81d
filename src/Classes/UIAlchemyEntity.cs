/*
 * Binds one button to an alchemy building: a click forwards to the building's OnCommand, and every
 * resource change re-runs UpdateButtonsAviability to copy the building's header, icon and price
 * onto the button and enable it only when the player can pay. The target is cleared when the
 * entity goes back to the pool and the scale is reset when it is fetched, so a reused instance
 * starts unbound and at normal size.
 */
using System;
using GartaLin.Components;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace GartaLin.Classes
{
    public class UIAlchemyEntity : Entity
    {
        public AlchemyBuilding target;
        public Button button;

        public override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(onButtonClick);
            // Resources can change while this button is on screen, so affordability is re-checked
            // on each EventResourcesChanged instead of only when the target is assigned.
            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
                                                            {
                                                                UpdateButtonsAviability();
                                                            });
        }

        private void onButtonClick()
        {
            if (target != null) target.OnCommand();
        }

        public void UpdateButtonsAviability()
        {
            var gameMode = UserProfileManager.GetInstance().GetCurrentProfile(true).GetGameMode();
            // With no target, or a target not waiting for a command, nothing is touched and the
            // button keeps whatever header, price and interactable state it had last.
            if (target != null && target.IsWaitingCommand())
            {
                button.GetComponent<UIAlchemyButton>().SetHeader(target.buttonHeader);
                button.GetComponent<UIAlchemyButton>().SetIcon(target.icon);
                button.GetComponent<UIAlchemyButton>().SetPrice(target.GetPrice());
                // The same price array shown on the button is the one checked against the
                // ResourceManager, so the displayed cost and the enabled state always agree.
                button.interactable =
                    uFrameKernel.Container.Resolve<ResourceManager>().HasResources(target.GetPrice());
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            target = null;
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Reset on fetch because a pooled RectTransform can come back with the scale it had
            // when it was released.
            GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
}
