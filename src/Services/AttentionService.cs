/*
 * Keeps at most one pooled marker per hintable target, driven by show, hide and clear commands
 * received on the event bus. The entities list records the active markers and their targets, and
 * each marker is fetched from and released back to the pool. On scene unload the list is emptied
 * without releasing its markers.
 */
using GartaLin.Components;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using System.Linq;
using System;
using GartaLin.Classes;
using System.Collections.Generic;

namespace GartaLin.Services {
    public class ShowAttentionCmd {
        public IHintable target;
    }
    public class ClearAttentionCmd {
    }
    public class HideAttentionCmd {
        public IHintable target;
    }

    public class AttentionService : SystemServiceMonoBehavior {

        [Inject] public PoolService poolService;
        public AttentionEntity original;
        
        List<AttentionEntity> entities = new List<AttentionEntity>();
        List<AttentionEntity> tmp = new List<AttentionEntity>();

        public override void Setup() {
            base.Setup();
            // Fetch later asks the pool by original.name, so this registration must come before
            // any Show.
            poolService.Register(original, 1);

            this.OnEvent<ShowAttentionCmd>().Subscribe(x=>{
                Show(x.target);
            });

            this.OnEvent<HideAttentionCmd>().Subscribe(x=>{
                Hide(x.target);
            });

            this.OnEvent<ClearAttentionCmd>().Subscribe(x=>{
                HideAll();
            });

            this.OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x=>{
                entities.Clear();            
            });

            // The template itself stays hidden and only pooled copies appear.
            original.gameObject.SetActive(false);
        }

        /// <summary>
        /// Syncs the markers to showList: for targets A,B shown and showList B,C, A is hidden, B is
        /// kept and C is added. Markers to drop are gathered into tmp first because Hide removes
        /// from entities.
        /// </summary>
        public void Show(List<IHintable> showList) {

            tmp.Clear();

            for (int i = 0; i < entities.Count; i++) {

                if(showList.IndexOf(entities[i].target) < 0) {
                    tmp.Add(entities[i]);
                }
            }

            for (int i = 0; i < tmp.Count; i++) {
                Hide(tmp[i].target);
            }

            for (int i = 0; i < showList.Count; i++) {
                Show(showList[i]);
            }
        }

        void Show(IHintable target) {

            // An existing marker for the target means no second one is fetched.
            for (int i = 0; i < entities.Count; i++) {
                if (entities[i].target == target) {
                    return;
                }
            }

            AttentionEntity attention = poolService.Fetch(original.name) as AttentionEntity;
            // The position is taken once from the target's progress bar position at fetch time.
            attention.transform.position = target.GetProgressBarPosition();
            attention.SetTarget(target);
            entities.Add(attention);
        }

        void HideAll() {

            while (entities.Count > 0){
                poolService.Release(entities[0]);
                entities.RemoveAt(0);
            }
        }

        void Hide(IHintable target) {

            for (int i = 0; i < entities.Count; i++) {

                if (entities[i].target == target) {
                    poolService.Release(entities[i]);
                    entities.RemoveAt(i);
                    // Only the first marker for the target is released; break also avoids skipping
                    // after RemoveAt.
                    break;
                }
            }
        }
    }
}
