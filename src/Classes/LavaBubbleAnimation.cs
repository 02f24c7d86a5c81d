/*
 * Plays a lava bubble now and then: on each timer tick it fades the sprite in, plays the bubble
 * clip, holds for three seconds and fades out. The first delay is random between 0 and
 * idleTimeoutMax, so instances start at different times. Later delays are random between
 * idleTimeoutMin and idleTimeoutMax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes
{
    public class LavaBubbleAnimation : MonoBehaviour
    {
        public float idleTimeoutMin = 15f;
        public float idleTimeoutMax = 25f;

        private Timer timer;
        private SpriteRenderer spriteRenderer;
        private Animator animator;
        private void Awake()
        {
            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            timer = new Timer(UnityEngine.Random.Range(0f, idleTimeoutMax), 1);
        }

        private void RestartTimer()
        {
            timer.Restart(UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax));
        }

        private void Update()
        {
            if (timer.Tick())
            {
                StartCoroutine(_Animate());
                // The timer restarts when the animation starts, not when it ends, so a delay
                // shorter than about five seconds lets two animations overlap.
                RestartTimer();
            }
        }

        private IEnumerator _Animate()
        {
            float stepValue = 0f;
            while (stepValue < 1f)
            {
                // Alpha rises by deltaTime each frame, so the fade takes about one second at any
                // frame rate.
                stepValue += Time.deltaTime;
                spriteRenderer.color = new Color(1f, 1f, 1f, stepValue);
                yield return null;
            }


            animator.Play(Animator.StringToHash("Environment_Bubble_Start"));
            yield return new WaitForSeconds(3f);

            stepValue = 1f;
            while (stepValue > 0f)
            {
                stepValue -= Time.deltaTime;
                spriteRenderer.color = new Color(1f, 1f, 1f, stepValue);
                yield return null;
            }

            // The fade-out loop can stop slightly below zero; this sets alpha to exactly 0.
            spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        }
    }
}
