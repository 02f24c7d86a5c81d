/*
 * A UI marker for a castle decoration that can be bought with stars. In Start it gathers every
 * sprite renderer and particle system under its target objects and asks CastleController whether
 * the item is already unlocked. An unlocked item is shown at full alpha and the marker deactivates
 * itself. A locked item starts transparent; hovering fades in a preview with a hint, and the buy
 * button is only enabled while the remaining stars, sent through UpdateStarRestEvent, cover the
 * price. After a confirmed purchase the item is shown, an effect plays and the marker disappears.
 * The marker stays over its target on screen by realigning at kernel load and whenever its timer
 * ticks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Services;
using GartaLin.Utils;
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uFrame.Kernel;
using UnityEngine.Events;
using GartaLin.Interfaces;
using UniRx;

using GartaLin.Components;
public class UpdateStarRestEvent
{
    /// <summary>
    /// Remaining star count, compared against each item's price.
    /// </summary>
    public int rest;
}
public class UICastleItemController : uFrameComponent, IPointerEnterHandler, IPointerExitHandler
{
    private SpriteRenderer[]           renderers;
    private ParticleSystem[]           particleSystems;
    /// <summary>
    /// Cached emission modules; setting enabled on one writes through to its particle system, so
    /// the system can be started and stopped from SetAlpha.
    /// </summary>
    private ParticleSystem.EmissionModule[] emissionModules;
    public  GameObject[]               targetObjects;

    public  int                        price;

    public  Text                       text;
    public  Button                     button;

    private bool                       isUnlocked;

    /// <summary>
    /// Align runs only when Tick returns true, not every frame.
    /// </summary>
    private Timer                      timer = new Timer(1);

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isUnlocked) {
            // Preview on hover: the locked item fades to full visibility until the pointer leaves.
            SetAlpha(1, true);
            UIMapHint.instance.ShowHint(transform.position + Vector3.up * 0.15f, TR._("castle."+name.ToLower()), string.Empty);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isUnlocked) {
            SetAlpha(0, true);
            UIMapHint.instance.HideHint();
        }
    }

    protected override IEnumerator Start()
    {
        List<SpriteRenderer> sprs = new List<SpriteRenderer>();
        for (int i = 0; i < targetObjects.Length; i++) {
            sprs.AddRange(targetObjects[i].GetComponentsInChildren<SpriteRenderer>());
        }
        renderers = sprs.ToArray();

        List<ParticleSystem> systems = new List<ParticleSystem>();
        for (int i = 0; i < targetObjects.Length; i++) {
            systems.AddRange(targetObjects[i].GetComponentsInChildren<ParticleSystem>());
        }
        particleSystems = systems.ToArray();

        List<ParticleSystem.EmissionModule> modules = new List<ParticleSystem.EmissionModule>();
        for (int i = 0; i < particleSystems.Length; i++) {
            modules.Add(particleSystems[i].emission);
        }

        emissionModules = modules.ToArray();

        // The GameObject's name is the key for unlock state, purchase and hint text, so it must
        // match the names CastleController uses.
        isUnlocked = CastleController.instance.IsUnlocked(this.name);

        if (isUnlocked) {
            SetAlpha(1);
            // An owned item needs no marker, so the controller's own object is deactivated.
            gameObject.SetActive(false);
        } else {
            for (int i = 0; i < renderers.Length; i++) {
                // The faders are added only on locked items, because only they use SetAlpha with a
                // transition, which sends a Fade message to each renderer.
                renderers[i].gameObject.AddComponent<SpriteFader>();
            }
            SetAlpha(0);
            this.OnEvent<UpdateStarRestEvent>().Subscribe(x => { this.UpdateInteractable(x.rest); });
            // Sets the initial button state from the current count, since the event only reports
            // later changes.
            UpdateInteractable(CastleController.instance.Rest);
            button.onClick.AddListener(OnButtonClick);
        }
        text.text = this.price.ToString();
        Align();

        return base.Start();
    }

    public override void KernelLoaded()
    {
        base.KernelLoaded();
        Align();
    }

    private void Update()
    {
        if (timer.Tick()) {
            Align();
        }
    }

    private void Align()
    {
        // The screen anchor is the first child of the first target object if it has one, otherwise
        // that object itself; GetPivot uses the same rule.
        Vector2 pos = Camera.main.WorldToScreenPoint(targetObjects[0].transform.position);
        if (targetObjects[0].transform.childCount > 0) {
            pos = Camera.main.WorldToScreenPoint(targetObjects[0].transform.GetChild(0).position);
        }
        Vector3 worldPosition = Vector3.zero;
        // Turns the screen point into a world position on the parent RectTransform's plane, as
        // seen by the object named "UI Camera".
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.transform.parent.GetComponent<RectTransform>(), pos, GameObject.Find("UI Camera").GetComponent<Camera>(), out worldPosition);
        GetComponent<RectTransform>().position = worldPosition;
    }

    private void UpdateInteractable(int rest)
    {
        // With 5 stars remaining and a price of 3 the button is enabled; with 2 stars it is
        // disabled.
        this.button.interactable = (rest >= this.price);
    }

    private void OnButtonClick()
    {
        // The confirm callback tries the purchase; the cancel callback does nothing.
        UIPromptWindow.instance.ShowPromptInShop(TR._("castle." + this.name.ToLower()), this.price.ToString(), () =>
        {
            if (CastleController.instance.TryBuy(this.name, this.price))
            {
                SetAlpha(1, true);
                CastleController.instance.ShowFX(GetPivot());
                this.gameObject.SetActive(false);
            }
        }, () => {

        });
    }

    private Vector3 GetPivot()
    {
        Vector3 pos = targetObjects[0].transform.position;
        if (targetObjects[0].transform.childCount > 0) {
            pos = targetObjects[0].transform.GetChild(0).position;
        }
        return pos;
    }

    private void SetAlpha(float alpha, bool transition = false)
    {
        for (int i = 0; i < renderers.Length; i++) {
            bool invert = false;
            // Renderers whose names start with an underscore get the inverse alpha, so an alpha of
            // 0.3 shows them at 0.7; they are fully visible while the item is hidden.
            if (renderers[i].name.StartsWith("_")) {
                invert = true;
            }
            if (transition) {
                renderers[i].gameObject.SendMessage("Fade", invert ? 1 - alpha : alpha);
            } else {
                renderers[i].color = new Color(1, 1, 1, invert ? 1 - alpha : alpha);
            }
        }
        for (int i = 0; i < emissionModules.Length; i++) {
            // Particles emit only at full alpha, so a hidden or fading item shows no effects.
            emissionModules[i].enabled = alpha < 1 ? false : true;
        }
    }
}
