/*
 * Fires the Animator's "play" trigger again and again, waiting a random number of seconds between
 * minTime and maxTime before each one.
 */
using UnityEngine;

namespace GartaLin.Components
{
    public class UIAnimal : MonoBehaviour
    {
        private Animator _cachedAnimator;

        public  float    currentTime;
        public  float    minTime = 2;
        public  float    maxTime = 5;

        public void Awake()
        {
            _cachedAnimator = GetComponent<Animator>();
            ResetTime();
        }

        private void ResetTime()
        {
            currentTime = Random.Range(minTime, maxTime);
        }

        public void Update()
        {
            // Only a positive countdown is advanced, so the cycle continues only through
            // ResetTime; a value already at or below zero does nothing.
            if (currentTime > 0) {
                currentTime -= Time.deltaTime;
                if (currentTime <= 0) {
                    ResetTime();
                    // The next delay is drawn before the trigger fires, so each play is followed
                    // by a new random wait.
                    _cachedAnimator.SetTrigger("play");
                }
            }
        }
    }
}
