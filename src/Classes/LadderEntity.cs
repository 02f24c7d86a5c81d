/*
 * Moves workers across a ladder between its two path points. OnPathLoaded must run first: it
 * publishes a request for this object's announced points and keeps the result. When a mover
 * finishes a path point and its next point is the other end of the ladder, OnPathCompleted pauses
 * the mover and skips that point. It then starts _MoveOnLadder, which plays a climb animation or
 * falls back to a short wait, puts the worker at the far end and unpauses the mover. While the
 * climb runs, worker.isOnLadder is true and the worker's miscShadow is turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class LadderEntity : ResourceRepairable
    {
        /// <summary>
        /// Read from the request command's result; GetOppositePoint reads indices 0 and 1, so it
        /// needs at least two entries.
        /// </summary>
        private PathPoint[] attachedPoints;
        /// <summary>
        /// Bottom of the climb: the worker starts here when going up and ends here when going down.
        /// </summary>
        public GameObject downGameObject;
        public GameObject upGameObject;

        public override void OnPathLoaded()
        {
            base.OnPathLoaded();

            var service = uFrameKernel.Container.Resolve<PathService>();
            var command = new RequestAnnouncedPointsCmd{target = gameObject};
            // command.result is read straight after Publish, so attachedPoints holds whatever the
            // handler set on the command by then.
            Publish(command);
            attachedPoints = command.result;
        }

        public PathPoint GetOppositePoint(PathPoint point)
        {
            // Returns entry 1 when the point is entry 0; any other point, including one not on
            // this ladder, gets entry 0.
            return attachedPoints[0] == point ? attachedPoints[1] : attachedPoints[0];
        }

        public void OnPathCompleted(Hashtable data)
        {
            var mover = data["mover"] as Mover;
            var point = data["point"] as PathPoint;

            // Only a mover whose next point is the far end is actually crossing the ladder; any
            // other mover just passes the point.
            if (mover.NextPointIs(GetOppositePoint(point)))
            {
                // The mover is paused and the far point skipped so that it does not walk the
                // segment itself; _MoveOnLadder unpauses it when the climb ends.
                mover.TogglePause(true);
                mover.SkipPoint();
                StartCoroutine(_MoveOnLadder(mover.GetComponent<WorkerEntity>(), GetOppositePoint(point)));
            }
        }

        private IEnumerator _MoveOnLadder(WorkerEntity worker, PathPoint point)
        {
            worker.isOnLadder = true;
            if (worker.miscShadow != null)
            {
                worker.miscShadow.enabled = false;
            }

            // Picks the animator layer with the highest weight. A layer is skipped only when it is
            // strictly lighter, so ties go to the later layer; weights 1, 0, 1 pick layer 2.
            var currentLayer = 0;
            var weight = float.MinValue;
            for (var i = 0; i < worker.mover.animator.layerCount; i++)
            {
                if (weight > worker.mover.animator.GetLayerWeight(i)) continue;

                weight = worker.mover.animator.GetLayerWeight(i);
                currentLayer = i;
            }

            // The climb animation runs only if the chosen layer has both LadderUp and LadderDown;
            // otherwise the else branch teleports the worker.
            if (worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderUp")) &&
                worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderDown")))
            {
                // A have_bag value above 0.01 selects the Bag variants of the clips.
                var haveBag = worker.mover.animator.GetFloat("have_bag") > 0.01f;

                var direction = point.transform.position - worker.GetPosition();
                direction.Normalize();

                // dot > 0 means the target is above the worker, so the climb starts at the bottom
                // and goes up; a dot of exactly 0 counts as down.
                var dot = Vector3.Dot(direction, Vector3.up);
                worker.transform.position = dot > 0 ? downGameObject.transform.position : upGameObject.transform.position;

                // A negative x scale uses the plain clips and any other scale uses the Flip clips,
                // so the choice is 2 directions × bag or not × mirrored or not.
                if (transform.localScale.x < 0)
                {
                    if (dot > 0)
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagUp", 0f, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderUp", 0f, currentLayer);
                        }
                    }
                    else
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagDown", 0f, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderDown", 0f, currentLayer);
                        }
                    }
                }
                else
                {
                    if (dot > 0)
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagUpFlip", 0f, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderUpFlip", 0f, currentLayer);
                        }
                    }
                    else
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagDownFlip", 0f, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderDownFlip", 0f, currentLayer);
                        }
                    }
                }

                // Waits until the crossfade has landed in a state tagged "ladder", so the
                // normalizedTime check below reads the climb clip and not the previous state.
                while (!worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).IsTag("ladder"))
                {
                    yield return new WaitForEndOfFrame();
                }

                var needStop = true;
                while (needStop)
                {
                    // normalizedTime reaching 1 means one full play of the climb clip; the worker
                    // is then moved to the other end of the ladder.
                    if (worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).normalizedTime >= 1f)
                    {
                        needStop = false;
                        worker.transform.position = dot > 0 ? upGameObject.transform.position : downGameObject.transform.position;

                        // The sprite stays hidden over one end-of-frame wait around the teleport.
                        // It is shown again only after the mover resumes and Idle is set.
                        worker.GetComponent<SpriteRenderer>().enabled = false;
                        yield return new WaitForEndOfFrame();
                        worker.mover.TogglePause(false);
                        worker.mover.animator.CrossFade("Idle", 0f, currentLayer);
                        worker.GetComponent<SpriteRenderer>().enabled = true;
                    }

                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // Fallback when the layer lacks the ladder states: wait half a second, then place
                // the worker directly on the target point.
                yield return new WaitForSeconds(0.5f);
                worker.transform.position = point.transform.position;
                worker.mover.TogglePause(false);
            }

            // Both branches end here, restoring the shadow and clearing isOnLadder.
            if (worker.miscShadow != null)
            {
                worker.miscShadow.enabled = true;
            }

            worker.isOnLadder = false;
        }
    }
}
