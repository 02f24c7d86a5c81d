/*
 * Wobbles the object with a 10-degree iTween rotation punch about Z at random intervals between
 * minTime and maxTime seconds, drawing a new interval each time.
 */
using UnityEngine;

namespace GartaLin.Components {
    public class ElementShaker : MonoBehaviour {

        float currentTime;

        public float minTime = 2f;
        public float maxTime = 3f;

        public void Start() {
            currentTime = UnityEngine.Random.Range(minTime, maxTime);
        }

        public void Update() {
            currentTime -= Time.deltaTime;

            if (currentTime < 0f) {
                currentTime = UnityEngine.Random.Range(minTime, maxTime);
                iTween.PunchRotation(gameObject, new Vector3(0, 0, 10), 1f);
            }

        }
    }
}
