/*
 * Runs a clickable map object that alternates between a hidden phase and a visible phase on a
 * timer. LoadConfig reads the timings and points, then calls HideGoldFish, which resets the shared
 * timer and draws a random hidden duration. Update advances that timer once the kernel is loaded,
 * and switches to ShowGoldFish when the hidden duration is over or back to HideGoldFish when the
 * visible time is over. A click during the visible phase hides the object and, if a trail is
 * assigned, flies the trail to the spell bar and publishes the points. Both transitions publish
 * the same effect command, and only hiding plays the splash sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using uFrame.Kernel;

using GartaLin.Classes;
using GartaLin.Services;

namespace Assets.Game.Classes
{
    public class GoldFishEntity : ResourceMapEntity
    {
        public GameObject openState;
        public GameObject closeState;
        /// <summary>
        /// Starts at float.MaxValue so Update cannot switch to the visible phase before LoadConfig
        /// has drawn a real hidden duration.
        /// </summary>
        private float inactiveTimeout = float.MaxValue;
        private bool isActive = false;
        /// <summary>
        /// Counts seconds since the last show or hide. Both HideGoldFish and ShowGoldFish reset it,
        /// so it measures only the current phase.
        /// </summary>
        private float timer = 0f;
        private float minHiddentime;
        private float maxHiddentime;
        private float visibletime;
        private float points;

        public FXEntity trail;

        public override void Awake()
        {
            base.Awake();
            this.isActive = false;
            this.timer = 0f;
            // Both state objects stay off until LoadConfig calls HideGoldFish, which turns the
            // closed state on.
            this.openState.SetActive(false);
            this.closeState.SetActive(false);
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            // Missing keys default to 0. With both hidden times at 0, the drawn duration is 0, so
            // the object becomes visible again on the next Update after hiding.
            this.minHiddentime = this.config.GetFloat("minhiddentime", 0f);
            this.maxHiddentime = this.config.GetFloat("maxhiddentime", 0f);
            this.visibletime = this.config.GetFloat("visibletime", 0f);
            this.points = this.config.GetFloat("points", 0f);

            // Hiding here draws the first random wait. It also publishes the effect and plays the
            // splash sound at load time.
            this.HideGoldFish();
        }

        public override string GetTableKey()
        {
            return "clickobjects";
        }

        public override void OnInputDown()
        {
            // Clicks during the hidden phase do nothing.
            if (this.isActive)
            {
                this.HideGoldFish();
                if (this.trail != null)
                {
                    // PushPointsEvent is only published inside this coroutine, so without a trail
                    // a click hides the object but awards no points.
                    StartCoroutine(this.Moving());
                }
            }
        }

        IEnumerator Moving()
        {
            this.trail.StartEmission();

            // Targets the right-hand end of the filled part of the bar image. GetWorldCorners
            // returns bottom-left, top-left, top-right, bottom-right, so corners 0 and 3 span the
            // bottom edge.
            UnityEngine.UI.Image image = GameObject.Find("Kernel/UICanvas/ui-spell-panel/spell-bar/fill-bar").GetComponent<UnityEngine.UI.Image>();
            Vector3[] corners = new Vector3[4];
            image.rectTransform.GetWorldCorners(corners);
            for(int i=0; i<corners.Length; i++)
            {
                corners[i].z = 1f;
            }
            var distance = Vector2.Distance(corners[0],corners[3]);
            // Example: a bar 4 units wide with fillAmount 0.25 gives w = 1, so the target is 1
            // unit right of the left edge, at the vertical middle of the bar.
            var w = Mathf.Lerp(0, distance, image.fillAmount);
            Vector3 position = new Vector3(corners[0].x + w, (corners[0].y + corners[1].y) / 2f, 0);
            Vector3 beginPosition = this.trail.transform.position;

            bool moving = true;
            float timeout = 0f;

            while (moving)
            {
                timeout += Time.deltaTime;
                // The elapsed time doubles as the interpolation factor, so the trail arrives after
                // about one second; Lerp clamps any factor above 1.
                this.trail.transform.position = Vector3.Lerp(beginPosition, position, timeout);
                yield return null;
                // Checked after each frame's yield. Once the trail is within about 0.22 units
                // (squared distance 0.05), the points are published once, emission stops and the
                // loop ends.
                if ((this.trail.transform.position - position).sqrMagnitude < 0.05f)
                {
                    this.Publish(new PushPointsEvent()
                    {
                        points = this.points
                    });
                    moving = false;
                    this.trail.StopEmission();
                    this.Publish(new PlayFXCmd(){
                        fxName = "fx-gold-fish-ui",
                        owner = this,
                        timeout = 0f,
                        position = this.trail.transform.position
                    });

                    // After a one-second pause the trail snaps back to this object, so the next
                    // flight starts from here.
                    yield return new WaitForSeconds(1.0f);
                    this.trail.transform.position = this.transform.position;
                }
            }
        }

        public override void Update()
        {
            base.Update();
            // Until the kernel is loaded the timer does not advance, so neither phase can end.
            if (!uFrameKernel.IsKernelLoaded)
                return;

            this.timer += Time.deltaTime;
            if (this.isActive)
            {
                if (this.visibletime <= this.timer)
                {
                    this.HideGoldFish();
                }
            }
            else
            {
                if (this.inactiveTimeout <= this.timer)
                {
                    this.ShowGoldFish();
                    if (this.fsm != null)
                    {
                        this.fsm.SendEvent("GOLDFISH_SHOW");
                    }
                }
            }
        }

        private void HideGoldFish()
        {
            this.timer = 0f;
            // Float Random.Range picks a value between the two bounds. For example, min 5 and max
            // 10 gives a hidden phase of 5 to 10 seconds.
            this.inactiveTimeout = UnityEngine.Random.Range(this.minHiddentime, this.maxHiddentime);
            this.openState.SetActive(false);
            this.closeState.SetActive(true);
            this.isActive = false;

            this.Publish(new PlayFXCmd()
            {
                fxName = "fx-gold-fish",
                owner = this,
                position = this.transform.position,
                timeout = 0f
            });
            SoundManager.GetInstance().PlaySound(this.transform.position, "fish_splash");
        }

        private void ShowGoldFish()
        {
            this.timer = 0f;
            this.openState.SetActive(true);
            this.closeState.SetActive(false);
            this.isActive = true;

            this.Publish(new PlayFXCmd()
            {
                fxName = "fx-gold-fish",
                owner = this,
                position = this.transform.position,
                timeout = 0f
            });
        }
    }
}
