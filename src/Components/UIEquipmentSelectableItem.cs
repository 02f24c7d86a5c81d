/*
 * A selectable slot for one equipment type that redraws itself whenever a ChangeEquipmentEvent
 * arrives. It also asks EquipmentService to equip its type when clicked or pressed. Each redraw
 * puts the slot into one of three states: currently equipped, unlocked but not equipped, or
 * locked. The icon, hint text, equip button and lock decorations are switched to match that state.
 */
using UnityEngine;
using GartaLin.Services;
using GartaLin.Classes;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class UIEquipmentSelectableItem : uFrameComponent, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        /// <summary>
        /// Set per slot in the Inspector. It is compared against the equipment carried by each
        /// ChangeEquipmentEvent, so with the NONE default the slot counts as selected only when the
        /// event itself carries NONE.
        /// </summary>
        public EquipmentService.eEquipmentType equipmentType = EquipmentService.eEquipmentType.NONE;
        public Image icon;
        /// <summary>
        /// All of these are shown in the locked state and hidden in the other two.
        /// </summary>
        public GameObject[] lockObjects;
        public GameObject selectedObject;
        public Button equipButton;
        public Text description;

        void Awake()
        {
            // The slot only redraws when this event arrives, so until the first event it keeps
            // whatever state the prefab was saved in.
            OnEvent<ChangeEquipmentEvent>().Subscribe(
                x =>
                    {
                        UpdateState(x.equipment);
                    });

            equipButton.onClick.AddListener(OnEquipClick);
        }

        void OnEquipClick()
        {
            // Locked slots ignore clicks, so SetEquipment is only ever called for an unlocked
            // type.
            if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType))
            {
                uFrameKernel.Container.Resolve<EquipmentService>().SetEquipment(equipmentType);
            }
        }

        /// <summary>
        /// Chooses one of the three visual states. In the equipped state the button stays visible
        /// but is disabled, which marks the slot as the one already in use.
        /// </summary>
        void UpdateState(EquipmentService.eEquipmentType currentEquipment)
        {
            // The equipped branch does not check the unlock state; it trusts that only an unlocked
            // type could have been equipped.
            if (currentEquipment == equipmentType)
            {
                equipButton.gameObject.SetActive(true);
                equipButton.interactable = false;
                foreach (GameObject go in lockObjects)
                {
                    go.SetActive(false);
                }
                selectedObject.SetActive(true);
                icon.gameObject.SetActive(true);
                icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetSpriteFor(equipmentType);
                description.text = uFrameKernel.Container.Resolve<EquipmentService>().GetHintFor(equipmentType);
            }
            else
            {
                selectedObject.SetActive(false);

                if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType))
                {
                    equipButton.gameObject.SetActive(true);
                    equipButton.interactable = true;

                    icon.gameObject.SetActive(true);
                    icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetSpriteFor(equipmentType);
                    description.text = uFrameKernel.Container.Resolve<EquipmentService>().GetHintFor(equipmentType);

                    foreach (GameObject go in lockObjects)
                    {
                        go.SetActive(false);
                    }
                }
                else
                {
                    // Locked state: the real hint is replaced by a generic localized "locked" text
                    // and the icon is hidden.
                    equipButton.gameObject.SetActive(false);
                    icon.gameObject.SetActive(false);
                    description.text = TR._("ui.equipment.locked");

                    foreach (GameObject go in lockObjects)
                    {
                        go.SetActive(true);
                    }
                }
            }
        }


        public override void KernelLoaded()
        {
            base.KernelLoaded();

            if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType))
            {
            }
        }

        /// <summary>
        /// A press anywhere on the slot behaves like a click on its equip button.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            OnEquipClick();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
