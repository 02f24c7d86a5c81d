/*
 * Shows the icon of the equipment in use, with a hover hint. The display is transparent and
 * ignores input while the equipment is NONE. Each ChangeEquipmentEvent stores the new type and
 * refreshes the icon and hint text from EquipmentService. Hovering fades the hint in after a
 * one-second delay, and leaving stops any pending fade and hides it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;

using GartaLin.Components;
public class UIEquipmentDisplay : uFrameComponent, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Found in Awake from the child named "hint", which must carry a Text in its children and a
    /// CanvasGroup.
    /// </summary>
    [HideInInspector]
    public CanvasGroup   hintGroup;
    [HideInInspector]
    public Text          hintText;
    [HideInInspector]
    public Transform     hintTransform;

    public Image         icon;

    [HideInInspector]
    public CanvasGroup   group;

    /// <summary>
    /// NONE hides the whole display and turns off hovering.
    /// </summary>
    public EquipmentService.eEquipmentType selectedEquipment = EquipmentService.eEquipmentType.NONE;

    private void Awake()
    {
        hintTransform            = transform.Find("hint");
        this.hintText            = hintTransform.GetComponentInChildren<Text>();
        this.hintGroup           = hintTransform.GetComponent<CanvasGroup>();
        this.hintGroup.alpha     = 0;

        this.group               = GetComponent<CanvasGroup>();
        this.group.interactable  = false;
        this.group.blocksRaycasts= false;
        this.group.alpha         = 0;

        this.OnEvent<ChangeEquipmentEvent>().Subscribe(x =>
                                                            {
                                                                this.selectedEquipment = x.equipment;
                                                                UpdateState();
                                                            });
    }

    public void UpdateState()
    {
        if (this.selectedEquipment == EquipmentService.eEquipmentType.NONE) {
            this.group.interactable   = false;
            this.group.blocksRaycasts = false;
            this.group.alpha = 0;
        } else {
            this.group.interactable   = true;
            this.group.blocksRaycasts = true;
            this.group.alpha = 1;

            // The sprite and hint come from EquipmentService's current state rather than the
            // event, so the service must already reflect the change when the event arrives.
            icon.sprite           = uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentSprite();
            this.hintText.text    = uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentHint();
        }
    }

    public void HideHint()
    {
        // Stopping the coroutines cancels a hint still waiting out its delay, so a quick pass over
        // the icon never shows it.
        StopAllCoroutines();
        hintGroup.alpha = 0;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // No hint is started while nothing is equipped, even though the display is invisible then.
        if (this.selectedEquipment != EquipmentService.eEquipmentType.NONE) {
            StartCoroutine(_ShowHint());
        }
    }

    public IEnumerator _ShowHint()
    {
        // WaitForSeconds and deltaTime follow the time scale, so with Time.timeScale at zero the
        // hint never appears.
        yield return new WaitForSeconds(1);

        float t = 0;
        while (t < 1) {
            t += Time.deltaTime * 2;
            this.hintGroup.alpha = t;
            yield return null;
        }
        // The loop can end with t above 1, so the alpha is set to exactly 1 at the end.
        hintGroup.alpha = 1;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideHint();
    }
}
