/*
 * Fires the named Animator trigger repeatedly, each time after a random wait between minTime and
 * maxTime; the Timer is created in Awake and restarted with a fresh interval after every trigger.
 */
using UnityEngine;

namespace GartaLin.Components {
    public class AnimatorTriggerByTime : MonoBehaviour {
        private Timer timer;

        public string triggerName = "action_idle";

        public float minTime = 5;
        public float maxTime = 10;

        public void Awake() {
            InitTimer();
        }

        void InitTimer() {
            timer = new Timer(Random.Range(minTime, maxTime));
        }

        public void Update() {
            if (timer.Tick()) {
                GetComponent<Animator>().SetTrigger(triggerName);
                timer.Restart(Random.Range(minTime, maxTime));
            }
        }
    }
}
