/*
 * A moving map entity bound to two path points that carries workers across between them, one
 * worker at a time. Once the kernel has loaded and the path service is ready, it fetches its
 * points, picks the nearer one as current, pairs each point with its nearest entry position and
 * snaps to it. OnPathCompleted pauses and queues workers whose path crosses it. OnUpdate starts
 * one trip whenever the entity is idle, and each trip carries the worker across and resumes its
 * mover.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GartaLin;

namespace GartaLin.Classes
{
	public class TransportEntity : MapEntity
	{
		public enum eState { WAITING, MOVING }

		public float speed = 2f;

		/// <summary>
		/// Only indices 0 and 1 are used, and each pairs with anchorPositions at the same index.
		/// </summary>
		private PathPoint[] attachedPoints;
		private Queue<sWaitingData> queue = new Queue<sWaitingData>();
		public PathPoint currentPoint;
		
		/// <summary>
		/// anchorPositions[i] is the entry point chosen for attachedPoints[i].
		/// </summary>
		private Vector3[] anchorPositions;
		
		private eState currentState;

		public override void Awake()
		{
			base.Awake();
		}

		public override void OnSceneLoaded()
		{
			base.OnSceneLoaded();
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			
			this.StartCoroutine(this._Init());
		}

		IEnumerator _Init()
		{
			var pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();
			
			while (!pathService.IsReady()) yield return null;

			RequestAnnouncedPointsCmd cmd = new RequestAnnouncedPointsCmd {target = this.gameObject};
			
			this.Publish(cmd);

			this.attachedPoints = cmd.result;

			// Distances are measured on the x/y plane only, and a tie picks the second point.
			if (Vector2.Distance(this.attachedPoints[0].transform.position, this.transform.position) <
			    Vector2.Distance(this.attachedPoints[1].transform.position, this.transform.position))
			{
				this.currentPoint = this.attachedPoints[0];
			}
			else
			{
				this.currentPoint = this.attachedPoints[1];
			}
			
			// Only entry point 0 is compared, and entry point 1 takes the other slot, e.g. if
			// entry 0 is closer to point 1 the anchors become {entry 1, entry 0}.
			if (Vector2.Distance(this.GetEntryPoint(0), this.attachedPoints[0].transform.position) <
			    Vector2.Distance(this.GetEntryPoint(0), this.attachedPoints[1].transform.position))
			{
				this.anchorPositions = new[] {this.GetEntryPoint(0), this.GetEntryPoint(1)};   
			}
			else
			{
				this.anchorPositions = new[] {this.GetEntryPoint(1), this.GetEntryPoint(0)};
			}
			
			this.AlignAnchor();
		}

		public void AlignAnchor()
		{
			this.transform.position = this.GetPositionForPoint(this.currentPoint);
		}

		public Vector3 GetPositionForPoint(PathPoint point)
		{
			// The point must be one of the two attached points, because its index selects the
			// anchor.
			return this.anchorPositions[Array.IndexOf(this.attachedPoints, point)];
		}

		public PathPoint GetOppositePoint(PathPoint point)
		{
			// Any point other than the first maps to the first.
			return this.attachedPoints[0] == point ? this.attachedPoints[1] : this.attachedPoints[0];
		}

		public void OnPathCompleted(Hashtable data)
		{
			var mover = data["mover"] as Mover;
			var point = data["point"] as PathPoint;
			
			// Only a mover whose next point lies across this transport is taken. It is paused,
			// that crossing point is skipped because the transport carries it, and it is queued
			// with the point it reached.
			if (mover.NextPointIs(this.GetOppositePoint(point)))
			{
				mover.TogglePause(true);
				mover.SkipPoint();

				this.queue.Enqueue(new sWaitingData
				{
					worker = mover.GetComponent<WorkerEntity>(),
					point = point,
				});
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// WAITING is the enum default and is set again only when a trip ends, so trips never
			// overlap and the queue is served in order.
			if (this.currentState == eState.WAITING && this.queue.Count > 0)
			{
				this.currentState = eState.MOVING;
				this.StartCoroutine(this._Transport(this.queue.Dequeue()));
			}
		}

		IEnumerator _Transport(sWaitingData waitingData)
		{
			yield return this.StartCoroutine(this._MoveTo(this.GetPositionForPoint(waitingData.point)));

			// The worker is parented to the transport so it rides along, then put back under its
			// previous parent on the far point.
			var defaultTransform = waitingData.worker.transform.parent;
			
			waitingData.worker.transform.SetParent(this.transform);
			waitingData.worker.transform.localPosition = Vector3.zero;
			
			yield return this.StartCoroutine(this._MoveTo(this.GetPositionForPoint(this.GetOppositePoint(waitingData.point))));
			
			waitingData.worker.transform.SetParent(defaultTransform);
			waitingData.worker.transform.position = this.GetOppositePoint(waitingData.point).transform.position;
			
			// Unpausing lets the worker continue along its path from the far point.
			waitingData.worker.mover.TogglePause(false);
			this.currentState = eState.WAITING;
		}

		IEnumerator _MoveTo(Vector3 position)
		{
			// Moves at speed units per second and stops within 0.01 units on the x/y plane,
			// without snapping exactly onto the position.
			while (Vector2.Distance(this.transform.position, position) > 0.01f)
			{
				this.transform.position = Vector3.MoveTowards(this.transform.position, position, this.speed * Time.deltaTime);
				yield return null;
			}
		}

		public struct sWaitingData
		{
			public WorkerEntity worker;
			public PathPoint point;
		}
	}
}
