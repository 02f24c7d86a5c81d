/*
 * Plays intro comics in two ways. ComicsPlayer steps through parallel arrays of sprites, delays,
 * translated texts and zoom flags, lets a click skip ahead, then loads nextScene. ComicsSwitcher
 * plays each child Animator in turn behind a black fader, waits for its animation and audio unless
 * clicked, then picks the next scene by whether the comic was seen before. Both record a
 * scene-name "_open" flag in the current profile, and ComicsAnimation lets animation events push
 * caption text to the switcher.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
	public class ComicsAnimation : MonoBehaviour {

		public ComicsAnimation () {

		}

		/// <summary>
		/// Looks up the ComicsSwitcher in the scene on each call and passes the text key to it for
		/// translation.
		/// </summary>
		public void UpdateText (string text) {
			FindObjectOfType<ComicsSwitcher>().SetText(text);
		}
	}

	public class ComicsPlayer : MonoBehaviour {

		public string 		nextScene;

		/// <summary>
		/// sprites, delays, texts and useScaleAnimation are indexed together, so each needs at
		/// least sprites.Length entries.
		/// </summary>
		public Sprite[] 	sprites;
		public float[] 		delays;
		public string[] 	texts;
		public bool[]		useScaleAnimation;

		public Image 		container;
		public Text 		text;

		public float 		timeout;
		public int 			currentIndex;

		private bool 		isPlaying = true;

		public void Awake () {
			container.sprite = sprites[0];
			text.text = TR._(texts[0]);
			timeout = 0;
		}

		public void Start () {
			var manager = UserProfileManager.GetInstance();
			if (manager != null) {
				var profile = manager.GetCurrentProfile(false);
				if (profile != null) {
					profile.storage[Application.loadedLevelName + "_open"] = true;
					manager.Save();
				}
			}
		}

		public void Update () {
			if (!isPlaying) return;
			// A click after the frame has shown for half a second sets timeout to 10, which
			// advances this frame whenever the delay is under 10 s; the 0.5 s guard stops one
			// click from skipping several frames.
			if (Input.GetMouseButtonDown(0) && timeout > 0.5f) {
				timeout = 10;
			}
			if (timeout > delays[currentIndex]) {
				Next();
			}

			if (useScaleAnimation[currentIndex]) {
				// Lerping toward 1.02 with factor deltaTime / 5 gives a slow, easing zoom; Next
				// resets the scale to 1.
				container.transform.localScale = Vector3.Lerp(container.transform.localScale, Vector3.one * 1.02f, Time.deltaTime / 5f);
			}

			timeout += Time.deltaTime;
		}

		public void Next () {
			// On the last frame playback stops, and nextScene loads only if the preloader exists;
			// otherwise the final frame stays on screen.
			if (currentIndex < sprites.Length - 1) {
				currentIndex ++;
				container.sprite = sprites[currentIndex];
				text.text = TR._(texts[currentIndex]);
				container.transform.localScale = Vector3.one;
				timeout = 0;
			} else {
                isPlaying = false;
                if (PreloaderService.instance != null) {
                    PreloaderService.instance.LoadScene(nextScene);
                }
            }
		}
	}

	public class ComicsSwitcher : MonoBehaviour {

		public 		string 		nextScene = "level0";

		public 		Animator[]	animators;

		public		int			currentIndex = 0;

		public		Image		fader;

		public 		bool[] 		isNeedFade;

		public 		Text		text;
		public 		string[]	texts;

		private 	bool		alreadyViewed = false;

		public void Awake () {
			// Each animator's speed is set to animation length over clip length so the animation
			// ends with its audio: a 2 s animation with a 4 s clip plays at 0.5. All are hidden
			// until _Show activates them in child order.
			animators = GetComponentsInChildren<Animator> ();
			foreach (var item in animators) {
				var source = item.gameObject.GetComponent<AudioSource>();
				if (source != null && source.clip != null) {
					float clipLength = source.clip.length;
					float animLength = item.GetCurrentAnimatorStateInfo(0).length;
					item.speed = animLength / clipLength;
				}
				item.gameObject.SetActive (false);
			}
			fader.color = new Color (0, 0, 0, 1);
			StartCoroutine (_Show ());
		}

		public void Start () {
			var manager = UserProfileManager.GetInstance();
			if (manager != null) {
				var profile = manager.GetCurrentProfile(false);
				if (profile != null) {
					// alreadyViewed is read before the flag is written, so it reflects earlier
					// visits only.
					if (profile.storage.ContainsKey(Application.loadedLevelName + "_open")) {
						alreadyViewed = true;
					}
					profile.storage[Application.loadedLevelName + "_open"] = true;
					manager.Save();
				}
			}
		}

		public IEnumerator _Show () {
			fader.color = new Color (0, 0, 0, 1);
			for (int i = 0; i < animators.Length; ++i) {
				animators[i].gameObject.SetActive (true);

				if (IsNeedToFadeIn(i)) {
					fader.CrossFadeAlpha(0, 0.5f, true);
				}

				EnableText (i);
				bool isNeedToSkip = false;
				// Waits until the animation is 95% through or a click arrives; a click also skips
				// waiting for the audio to finish.
				while (animators[i].GetCurrentAnimatorStateInfo (0).normalizedTime < 0.95f && !isNeedToSkip) {
					if (Input.GetMouseButtonDown(0)) {
						isNeedToSkip = true;
					}
					yield return null;
				}

				var source = animators[i].GetComponent<AudioSource>();
				if (source != null && !isNeedToSkip) {
					while (source.isPlaying) {
						yield return null;
					}
				}

				if (IsNeedToFadeOut(i)) {
					fader.CrossFadeAlpha(1, 0.5f, true);
					yield return new WaitForSeconds(0.5f);
				}

				animators[i].gameObject.SetActive (false);
			}
            if (PreloaderService.instance != null) {
                // First-time viewers of a comic leading to level0 or level44 go straight to that
                // level; repeat viewers and other comics go to the castle when the profile asks
                // for it, else to the map scene.
                if (nextScene == "level0" && !alreadyViewed) {
                    PreloaderService.instance.LoadScene(nextScene);
                } else if (nextScene == "level44" && !alreadyViewed) {
                    PreloaderService.instance.LoadScene(nextScene);
                } else if (UserProfileManager.GetInstance().GetCurrentProfile(true).IsNeedOpenCastle()) {
                    PreloaderService.instance.LoadScene("castle");
                } else {
                    PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
                }
            }
			gameObject.SetActive (false);
		}

		/// <summary>
		/// A missing or short isNeedFade array means fade out.
		/// </summary>
		private bool IsNeedToFadeOut (int index) {
			if (isNeedFade != null) {
				return (isNeedFade.Length > index) ? isNeedFade[index] : true;
			}
			return true;
		}

		/// <summary>
		/// Fade-in for index i uses entry i - 1, so a panel fades in only if the one before faded
		/// out; index 0 always fades in.
		/// </summary>
		private bool IsNeedToFadeIn (int index) {
			if (index > 0 && isNeedFade != null) {
				return (isNeedFade.Length > index) ? isNeedFade[index - 1] : true;
			}
			return true;
		}

		private void EnableText (int idx) {
			text.text = TR._(texts[idx]);
		}

		public void SetText (string s) {
			text.text = TR._(s);
		}
	}
}
