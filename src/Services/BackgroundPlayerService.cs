/*
 * Plays ambient sounds forever, one at a time: after a random pause it picks a random
 * BackgroundAudio in the scene, plays it by name and waits until it stops.
 */
using System.Collections;
using UnityEngine;
using GartaLin.Components;

namespace GartaLin.Services {

    public class BackgroundPlayerService : uFrame.Kernel.SystemServiceMonoBehavior {

        public override void Setup() {
            base.Setup();
            StartCoroutine(PlayBackgroundLoop());
        }

        public IEnumerator PlayBackgroundLoop() {

            while(true){

                // The integer Random.Range excludes its maximum, so the pause is a whole 10 to 19
                // seconds.
                yield return new WaitForSeconds(Random.Range(10,20));

                var clips = FindObjectsOfType<BackgroundAudio>();

                if(clips.Length > 0){

                    var clip = clips[Random.Range(0,clips.Length)];
                    var audio = SoundManager.GetInstance().PlaySound(clip.audioName, false);

                    // Polls every half second, so the next pause starts only after the clip
                    // finishes.
                    while(audio.GetComponent<AudioSource>().isPlaying){
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
        }
    }
}
