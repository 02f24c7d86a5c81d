/*
 * Plays pooled visual effects when asked and puts each one back in the pool once it has finished.
 * Setup registers every prefab in originals with the pool and subscribes to PlayFXCmd and
 * StopFxCmd. Each Play call runs its own coroutine, which fetches an effect by name, places it,
 * starts emission and lists it in currentList. ForceStopByOwner only sets stopFlag on listed
 * effects, and the coroutine reacts on a later frame. The coroutine then waits for the effect to
 * stop playing, for at most 60 seconds, before it unlists and releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    public class FXService : SystemServiceMonoBehavior
    {
        public FXEntity[] originals;

        [uFrame.IOC.Inject]
        public PoolService poolService;

        /// <summary>
        /// Holds effects from fetch until release. ForceStopByOwner only scans this list, so an
        /// effect can be stopped by owner only while it is listed here.
        /// </summary>
        private List<FXEntity> currentList = new List<FXEntity>();

        public override void Setup()
        {
            base.Setup();
            for (int i = 0; i < originals.Length; i++)
            { 
                poolService.Register(originals[i], 1);
            }

            this.OnEvent<PlayFXCmd>().Subscribe(x =>
            {
                Play(x.fxName, x.position, x.timeout, x.owner);
            });
            
            this.OnEvent<StopFxCmd>().Subscribe(x =>
            {
                ForceStopByOwner(x.owner);
            }); 

        }

        public void Play(string fxName, Vector3 position, float timeout = -1, Entity owner = null)
        {
            StartCoroutine(_Play(fxName, position, timeout, owner));
        }

        public void ForceStopByOwner(Entity owner)
        {
            for (int i = 0; i < currentList.Count; i++)
            {
                if (currentList[i].owner == owner)
                {
                    currentList[i].stopFlag = true;
                }
            }
        }

        public IEnumerator _Play(string fxName, Vector3 position, float timeout, Entity owner)
        {

            FXEntity fx = poolService.Fetch(fxName) as FXEntity;
            fx.owner = owner;
            fx.transform.position = position;
            fx.StartEmission();
            currentList.Add(fx);

            // A timeout of zero or less, including the default -1, skips the countdown and leaves
            // emission running. With a timeout of 2, deltaTime is subtracted each frame until 2
            // seconds pass or stopFlag is set.
            if (timeout > 0)
            {
                
                while (timeout > 0 && !fx.stopFlag)
                {
                    timeout -= Time.deltaTime;
                    yield return null;
                }
          
                fx.StopEmission();
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
            }

            float warnTime = 0;
            while (fx.IsPlaying())
            {
                // A stop requested after the countdown ends emission here, but the loop keeps
                // going until IsPlaying turns false.
                if (fx.stopFlag)
                {
                    fx.StopEmission();
                }

                warnTime += Time.deltaTime;
                // The 60-second cap makes sure an effect that never finishes is still released.
                if (warnTime > 60.0f)
                {
                    Debug.Log("Force stop: " + fxName);
                    break;
                }
                yield return null;
            }

            currentList.Remove(fx);
            
            poolService.Release(fx);
        }

        
    }
}
