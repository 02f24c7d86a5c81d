/*
 * Runs the castle screen, where stars earned on levels are spent to unlock items. Awake sums stars
 * over level indices 0 to 59, subtracts the spent total kept in profile storage and shows the
 * remainder; TryBuy deducts a price, stores the unlock flag and new spent total, publishes the
 * remainder and saves the profile. It also shows the welcome panel on the first visit, spawns
 * short-lived fx copies, and reveals a list of objects one by one with fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Components {
    public class CastleController : uFrameComponent {
        /// <summary>
        /// Set in Awake; the last CastleController to wake overwrites it.
        /// </summary>
        public static CastleController instance;

        public GameObject fxObject;

        public GameObject welcome;

        public Text restPanel;

        /// <summary>
        /// Total stars across levels 0 to 59, computed in Awake; Rest is this minus spendCount.
        /// </summary>
        private int starCount;
        private int spendCount;

        public int Rest {
            get { return starCount - spendCount; }
        }

        public void HideWelcome() {
            welcome.gameObject.SetActive(false);
        }

        public void Awake() {
            instance = this;
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            // Presence of the key, not its value, marks the help as shown, so the welcome panel
            // appears only on the first visit for each profile.
            var helpShown = profile.storage.ContainsKey("show_castle_help");

            if (!helpShown) {
                welcome.gameObject.SetActive(true);
                profile.storage["show_castle_help"] = true;
                UserProfileManager.GetInstance().Save();
            } else {
                welcome.gameObject.SetActive(false);
            }

            starCount = 0;
            // Only level indices 0 to 59 are summed; stars on any later index are not counted.
            for (int i = 0; i < 60; ++i) {
                starCount += profile.GetStars(i);
            }
            spendCount = profile.GetStorageInt("castle_spend");

            UpdateRest();
        }

        public bool IsUnlocked(string name) {
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            return profile.GetStorageBool("is_unlocked_" + name);
        }

        public bool TryBuy(string name, int price) {
            // Example: with 30 stars and 12 spent, Rest is 18, so a price of 20 returns false with
            // nothing changed, while a price of 18 succeeds and leaves Rest at 0.
            if (Rest >= price) {
                spendCount += price;

                var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                profile.storage["is_unlocked_" + name] = true;
                profile.storage["castle_spend"] = spendCount;
                // Subscribers receive the new remainder before the on-screen text is refreshed and
                // the profile is saved.
                Publish(new UpdateStarRestEvent() {
                    rest = Rest
                });
                UpdateRest();
                UserProfileManager.GetInstance().Save();

                SoundManager.GetInstance().PlaySound("take_puzzle", false, -1);

                return true;
            }
            return false;
        }

        public void UpdateRest() {
            restPanel.text = Rest.ToString();
        }

        public void Map() {
            if (PreloaderService.instance != null) {
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
            }
        }

        /// <summary>
        /// Objects whose name starts with an underscore are treated inversely: hidden when flag is
        /// true, shown when false. The name must not be empty.
        /// </summary>
        void ToggleChildren(Transform children, bool flag) {
            if (children.name[0] == '_') {
                children.gameObject.SetActive(!flag);
            } else {
                children.gameObject.SetActive(flag);
            }
        }

        internal void ShowFX(Vector3 position) {
            StartCoroutine(_ShowFX(position));
        }

        /// <summary>
        /// Spawns a copy of the fx template at the position, activates it, and destroys it after
        /// two seconds.
        /// </summary>
        IEnumerator _ShowFX(Vector3 position) {
            var fx = (GameObject) Instantiate(fxObject);
            fx.transform.position = position;
            fx.SetActive(true);
            yield return new WaitForSeconds(2f);

            Destroy(fx.gameObject);
        }

        public void Start() {
            StartCoroutine(_Debug());
        }

        /// <summary>
        /// Logs the summed price of all castle items in the scene two seconds after start.
        /// </summary>
        IEnumerator _Debug() {
            yield return new WaitForSeconds(2f);
            Debug.Log("Sum price: " + FindObjectsOfType<UICastleItemController>().Sum(x => x.price));
        }

        public override void KernelLoaded() {
            base.KernelLoaded();
        }

        private List<GameObject> showList = new List<GameObject>();

        /// <summary>
        /// Coroutine: after one second, each object in showList is activated in order; if it has a
        /// SpriteRenderer, an fx copy plays at its position while alpha ramps over about a second,
        /// 0 to 1 for normal names or 1 to 0 for underscore names, then holds one second before the
        /// fx is hidden. ToggleChildren then sets the final active state, which deactivates
        /// underscore objects.
        /// </summary>
        public IEnumerator ShowList() {
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < showList.Count; ++i) {
                var invert = false;
                GameObject target = showList[i];
                if (target.name[0] == '_') {
                    invert = true;
                }
                target.SetActive(true);
                var renderer = target.GetComponent<SpriteRenderer>();
                if (renderer != null) {
                    renderer.color = new Color(1,1,1,0);

                    var fx = (GameObject) Instantiate(fxObject);
                    fx.transform.position = renderer.transform.position;
                    fx.gameObject.SetActive(true);
                    float t = 0;
                    // t grows by frame time, so the ramp lasts about one second at any frame rate;
                    // the final colour is set after the loop because t usually overshoots 1.
                    while (t< 1f) {
                        t += Time.deltaTime;

                        if (!invert) {
                            renderer.color = new Color(1, 1, 1, t);
                        } else {
                            renderer.color = new Color(1, 1, 1, 1 - t);
                        }

                        yield return null;
                    }

                    if (!invert) {
                        renderer.color = Color.white;
                    } else {
                        renderer.color = new Color(1, 1, 1, 0);
                    }

                    yield return new WaitForSeconds(1f);
                    fx.gameObject.SetActive(false);
                }
                ToggleChildren(target.transform, true);
                yield return null;
            }
        }
    }
}
