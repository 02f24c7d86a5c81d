/*
 * Slides two UI bars in or out on show and hide commands by tweening a value between 0 and 1. The
 * iTween tween calls OnPositionUpdate on each step.
 */
using UnityEngine;
using GartaLin.Components;
using System;
using UniRx;

namespace GartaLin.Services {
    public class ShowCutsceneCmd {}
    public class HideCutsceneCmd {}

    public class CutsceneService : uFrame.Kernel.SystemServiceMonoBehavior {

        public GameObject top;
        public GameObject bottom;

        public override void Setup(){

            base.Setup();

            this.OnEvent<ShowCutsceneCmd>().Subscribe(x=>{
                ShowCutscene();
            });

            this.OnEvent<HideCutsceneCmd>().Subscribe(x=>{
                HideCutscene();
            });
        }

        public void ShowCutscene() {
            // The onupdate entry names the method iTween invokes on this gameObject with each
            // interpolated value.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnPositionUpdate"));
        }

        public void HideCutscene() {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnPositionUpdate"));
        }

        public void OnPositionUpdate(float value) {
            // At value 0 the top bar sits at y 100 and the bottom at -100, off screen; at value 1
            // both are at y 0.
            top.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,100-100*value,0);
            bottom.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,-100+100*value,0);
        }
    }
}
