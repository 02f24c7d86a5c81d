/*
 * Runs the HUD spell bar: a fill image for spell points and a row of slot buttons, one per spell.
 * Almost all behaviour is set up in Awake as kernel event subscriptions. Slot clicks become
 * StartSpellCmd requests, spell start and stop events switch slot states and effects, and point or
 * position events move and re-skin slots. Once the kernel is loaded, Update fades the fill image's
 * highlight after a Punch and shows each running spell's percent as the slot's active fill.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UISpellPanel : uFrameComponent {

        public enum eSpellPanelMode{
            VERTICAL,
            HORIZONTAL,
        }

        public eSpellPanelMode workingMode = eSpellPanelMode.HORIZONTAL;
        public static UISpellPanel instance;

        public Image fillImage;
        public UISpellSlot[] slots;

        public Sprite[] OnSprites;
        public Sprite[] OffSprites;

        SpellService _spellService;
		
        /// <summary>
        /// Resolved from the kernel container on first read, so it must not be read before the
        /// kernel is loaded; Update checks IsKernelLoaded first.
        /// </summary>
        public SpellService spellService {
			get {
				if (_spellService == null) {
					_spellService = uFrameKernel.Container.Resolve<SpellService>();
				}
				return _spellService;
			}
		}

        public Sprite GetSpellSprite(eSpellType spellType)
        {
            return OnSprites.Where(x => x.name == spellType.ToString().ToLower() + "_on").FirstOrDefault();
        }

        Material _highlightMaterial;

        public void Awake()
        {
            _highlightMaterial = fillImage.material;
            _highlightMaterial.SetFloat("_Highlight", 0);

            _highlightValue = 0;

            instance = this;

            this.OnEvent<UISpellSlotClickedEvent>().Subscribe(x => {
                // Clicks on UNAVAILABLE or RUNNING slots are dropped; only AVAILABLE slots request
                // a spell start.
                if (slots[x.slotIdx].state == UISpellSlot.eState.AVAILABLE){
                    TryClick(x.slotIdx);
                }
            });

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x => {
                for (int i = 0; i < slots.Length; i++) {
                    // Every slot bound to the started spell switches to RUNNING. Both effects are
                    // owned by that slot, which lets the StopFxCmd sent on stop find them.
                    if (slots[i].spellType == x.spellType) {
                        slots[i].SetState(UISpellSlot.eState.RUNNING);

                        Publish<PlayFXCmd>(new PlayFXCmd() {fxName = "fx-icon", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0});
                        Publish<PlayFXCmd>(new PlayFXCmd() {fxName = "fx-icon-loop", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0});
                    }
                }
            });

            this.OnEvent<PushPointsEvent>().Subscribe(x => {
                Punch();
                Publish<PlayFXCmd>(new PlayFXCmd() {fxName = "fx-spell-punch", position = fillImage.transform.position, timeout = 0});
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x => {
                for (int i = 0; i < slots.Length; i++) {
                    // If the service still reports the spell usable, the slot goes back to
                    // AVAILABLE with a full fill; otherwise it goes UNAVAILABLE with an empty
                    // fill. Its effects are stopped in both cases.
                    if (slots[i].spellType == x.spellType && spellService.IsAvalible(x.spellType)) {
                        slots[i].SetState(UISpellSlot.eState.AVAILABLE);
                        slots[i].active.fillAmount = 1f;

                        Publish<StopFxCmd>(new StopFxCmd() {owner = slots[i]});
                    }
                    else if (slots[i].spellType == x.spellType && !spellService.IsAvalible(x.spellType)) {
                        slots[i].SetState(UISpellSlot.eState.UNAVAILABLE);
                        slots[i].active.fillAmount = 0f;

                        Publish<StopFxCmd>(new StopFxCmd() {owner = slots[i]});
                    }
                }
            });

            this.OnEvent<GetUIPositionCmd>().Subscribe(x => {
                if(x.elementType == GetUIPositionCmd.eElementType.SPELL){
                    // The position is written back into the command object, and only for SPELL
                    // requests.
                    x.result = fillImage.transform.position;
                }
            });

            this.OnEvent<SpellPointsChanged>().Subscribe(changed => {
                fillImage.fillAmount = changed.points/SpellService.pointsMax;
            });
            
            this.OnEvent<UISpellSlotSetActiveEvent>().Subscribe(mEvent => {
                // Indices at or past the array end are ignored. isActive true locks the slot: fill
                // 0 and UNAVAILABLE. False gives full fill, AVAILABLE and the ready sound. A
                // RUNNING slot only has its fill changed.
                if(slots.Length > mEvent.index){
                    slots[mEvent.index].active.fillAmount = mEvent.isActive ? 0 : 1;
                    if(slots[mEvent.index].state != UISpellSlot.eState.RUNNING){
                        slots[mEvent.index].SetState(mEvent.isActive ? UISpellSlot.eState.UNAVAILABLE : UISpellSlot.eState.AVAILABLE);
                        if(!mEvent.isActive){
                            SoundManager.GetInstance().PlaySound("bonus_ready");
                        }
                    }
                }
            });

            this.OnEvent<UISpellSlotPositionChange>().Subscribe(change => {
                if(slots.Length > change.index){       
                    // Moves the slot along the fill bar to the point matching change.points, then
                    // rebinds it to the new spell with that type's _off and _on sprites.
                    // ToArray()[0] throws if no sprite has that name.
                    var progress = change.points / SpellService.pointsMax;
                    AlignMedal(slots[change.index].GetComponent<RectTransform>(), fillImage.rectTransform.anchoredPosition, fillImage.rectTransform.sizeDelta, progress);
                    slots[change.index].spellType = change.type;
                    slots[change.index].inactive.sprite = OffSprites.Where(x => x.name == change.type.ToString().ToLower() + "_off").ToArray()[0];
                    slots[change.index].active.sprite = OnSprites.Where(x => x.name == change.type.ToString().ToLower() + "_on").ToArray()[0];
                    slots[change.index].active.fillAmount = 0f;
                }
            });

            this.OnEvent<UISpellSloDisableEvent>().Subscribe(mEvent => {
                slots[mEvent.index].gameObject.SetActive(mEvent.isActive);
            });

            this.OnEvent<UISpellPanelHideEvent>().Subscribe(x => {
                slots[0].transform.parent.gameObject.SetActive(!x.hide);
            });

            fillImage.fillAmount = 0f;
        }

        float _highlightValue;

        public void Punch(){
            _highlightValue = 0.3f;
        }

        private void AlignMedal(RectTransform medal, Vector2 anchoredPosition, Vector2 sizeDelta, float progress){
            Vector2 newPosition = medal.anchoredPosition;
            // Horizontal sets x = -(anchored x - width * progress); anchored x 200, width 400 and
            // progress 0.25 give -(200 - 100) = -100. Vertical sets y = height * progress +
            // anchored y. The other axis is kept.
            if (workingMode == eSpellPanelMode.HORIZONTAL){
                newPosition.x = -(anchoredPosition.x - sizeDelta.x * progress);
                medal.anchoredPosition = newPosition;
            }
            else{
                newPosition = medal.anchoredPosition;
                newPosition.y = sizeDelta.y * progress + anchoredPosition.y;
                medal.anchoredPosition = newPosition;
            }
        }

        public void TryClick(int slotIdx)
        {
            Publish(new StartSpellCmd() { spellType = slots[slotIdx].spellType, index = slotIdx });
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                if (_highlightValue > 0)
                {
                    // Lerping by deltaTime cuts the value by that fraction each frame, about 0.3 *
                    // e^-t. It drops under 0.01 after roughly 3.4 seconds, then snaps to 0 so the
                    // material stops being set.
                    _highlightValue = Mathf.Lerp(_highlightValue, 0f, Time.deltaTime);
                    if (_highlightValue < 0.01f)
                    {
                        _highlightValue = 0f;
                    }

                    _highlightMaterial.SetFloat("_Highlight", _highlightValue);
                }

                for (int i = 0; i < slots.Length; i++) {
                    // A negative percent leaves the fill as the events set it; 0.05 or less shows
                    // as empty.
                    float t = spellService.GetRunningSpellPercent(slots[i].spellType);
                    if(t < 0)
                        continue;

                    if (t > 0.05f) {
                        slots[i].active.fillAmount = t;
                    } else {
                        slots[i].active.fillAmount = 0;
                    }
                }
            }
        }
    }
}
