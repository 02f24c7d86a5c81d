/*
 * Shows the player's resource counts as a row of slots, one per child object. Awake turns each
 * child into a UIResourceSlot typed by its index, hides the last two slots and subscribes to
 * events. Loaded level settings may retype and reveal those two slots for extra resources, count
 * changes update slot text, and push, pop and max-reached events flash a slot's color. ShowFx runs
 * a timed emission on every slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using System.Linq;
using UniRx;
using GartaLin.Utils;
using UnityEngine.UI;

namespace GartaLin
{
    public class UIResourceManager : UIEntity
    {
        public GameObject normal;
        public GameObject plus1;
        public GameObject plus2;


        UIResourceSlot[] uiSlots;

        /// <summary>
        /// Child order must follow Resource.eType values, since child i becomes eType i; the last
        /// two children are reserved for level-specific extra resources and start hidden.
        /// </summary>
        public override void Awake()
        {
            plus1.gameObject.SetActive(false);
            plus2.gameObject.SetActive(false);

            // Needs at least two children, because the last two slots are indexed directly.
            uiSlots = new UIResourceSlot[transform.childCount];
            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i] = transform.GetChild(i).gameObject.AddComponent<UIResourceSlot>();
                uiSlots[i].rType = (Resource.eType)i;
            }
            uiSlots[uiSlots.Length - 1].gameObject.SetActive(false);
            uiSlots[uiSlots.Length - 2].gameObject.SetActive(false);

            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(OnLevelSettingsLoaded);
            OnEvent<EventResourcesChanged>().Subscribe(OnResourceChanged);
            OnEvent<EventMaxResourcesReached>().Subscribe(OnResourcesMaxReached);
            OnEvent<UIResourceManagerShowFXEvent>().Subscribe(mevent =>
            {
                ShowFx();
            });
            OnEvent<PushResourcesCmd>().Subscribe(x =>
            {
                foreach (var item in x.resources)
                {
                    // FindIndex gives -1 for a type with no slot, which the range check skips;
                    // only positive counts flash.
                    var id = Array.FindIndex(uiSlots, slot => slot.rType == item.Type);
                    if (id > -1 && id < uiSlots.Length)
                    {
                        if (item.Count > 0)
                            uiSlots[id].PunchColor(uiSlots[id].defaultColor);
                    }
                }
            });

            // Same lookup as for pushes, but removals flash red.
            OnEvent<PopResourcesCmd>().Subscribe(x =>
            {
                foreach (var item in x.resources)
                {
                    var id = Array.FindIndex(uiSlots, slot => slot.rType == item.Type);
                    if (id > -1 && id < uiSlots.Length)
                    {
                        if (item.Count > 0)
                            uiSlots[id].PunchColor(Color.red);
                    }
                }
            });
        }

        /// <summary>
        /// Reads the level config's comma-separated "additionalresource" value, trimming and
        /// dropping blank entries, e.g. " A, ,B" gives [A, B]. One entry shows the plus1 layout and
        /// retypes the second-to-last slot; two show plus2 and retype both last slots; none or more
        /// than two keep the normal layout.
        /// </summary>
        public void OnLevelSettingsLoaded(LevelSettingsServiceLoadedEvent e)
        {
            var list =
           uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().levelConfig.GetString("additionalresource", string.Empty)
               .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x=>x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (list.Count == 1)
            {
                normal.SetActive(false);
                plus1.SetActive(true);
                // Enum.Parse ignores case but throws on a name that isn't an eType; the icon path
                // uses the raw config text.
                uiSlots[uiSlots.Length - 2].rType  = (Resource.eType) Enum.Parse(typeof(Resource.eType), list[0], true);
                uiSlots[uiSlots.Length - 2].transform.Find("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + list[0]);
                uiSlots[uiSlots.Length - 2].gameObject.SetActive(true);
            }
            else if (list.Count == 2)
            {
                normal.SetActive(false);
                plus2.SetActive(true);
                uiSlots[uiSlots.Length - 2].rType  = (Resource.eType) Enum.Parse(typeof(Resource.eType), list[0], true);
                uiSlots[uiSlots.Length - 2].transform.Find("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + list[0]);
                uiSlots[uiSlots.Length - 2].gameObject.SetActive(true);
                uiSlots[uiSlots.Length - 1].rType  = (Resource.eType) Enum.Parse(typeof(Resource.eType), list[1], true);
                uiSlots[uiSlots.Length - 1].transform.Find("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + list[1]);
                uiSlots[uiSlots.Length - 1].gameObject.SetActive(true);
            }
        }

        public void OnResourcesMaxReached(EventMaxResourcesReached e)
        {
            for (var i = 0; i < uiSlots.Length; i++)
            {
                // Only the first slot with this type flashes, so a retyped extra slot sharing a
                // type with an earlier slot is skipped.
                if (uiSlots[i].rType == e.type)
                {
                    uiSlots[i].PunchColor(Color.red); 
                    break;
                }
            }
        }
        public void OnResourceChanged(EventResourcesChanged e)
        {
            for (var i = 0; i < uiSlots.Length; i++)
            {
                if (uiSlots[i].rType == e.Type)
                {
                    // Only the first slot whose type matches shows the new count.
                    uiSlots[i].SetText(e.Count.ToString());
                    break;
                }
            }
        }

        public void ShowFx()
        {
            StartCoroutine(FXPlaying());
        }

        IEnumerator FXPlaying()
        {
            // Emission starts on every slot, hidden ones included, and stops after three seconds.
            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StartEmission();
            }

            yield return new WaitForSeconds(3f);

            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StopEmission();
            }
        }
    }
}
