/*
 * A display of the currently equipped item. It stays hidden and non-interactive while nothing is
 * equipped. Each ChangeEquipmentEvent records the new equipment, then shows the button with the
 * current sprite from EquipmentService, or hides it again for NONE.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using GartaLin.Classes;
using UniRx;
using GartaLin.Utils;
using uFrame.Kernel;

public class UIEquipmentDisplayButton : uFrameComponent
{
    public Image icon;
    public Button button;

    /// <summary>
    /// Taken from the CanvasGroup on this object in Awake, which requires that component to exist.
    /// </summary>
    [HideInInspector]
    public CanvasGroup group;

    public EquipmentService.eEquipmentType selectedEquipment = EquipmentService.eEquipmentType.NONE;

    void Awake()
    {
        button.onClick.AddListener(OnButtonClick);

        group = GetComponent<CanvasGroup>();
        // Starts hidden until the first event arrives.
        group.interactable = false;
        group.blocksRaycasts = false;
        group.alpha = 0.0f;

        OnEvent<ChangeEquipmentEvent>().Subscribe(
            x =>
            {
                selectedEquipment = x.equipment;
                UpdateState();
            });
    }

    void OnButtonClick()
    {
    }

    public void UpdateState()
    {
        if (selectedEquipment == EquipmentService.eEquipmentType.NONE)
        {
            group.interactable = false;
            group.blocksRaycasts = false;
            group.alpha = 0.0f;
        }
        else
        {
            group.interactable = true;
            group.blocksRaycasts = true;
            group.alpha = 1.0f;
            // The sprite comes from the service's current equipment, not from selectedEquipment.
            icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentSprite();
        }
    }
}
