/*
 * Walks a character along a path of points. MoveTo publishes a path request through the kernel and
 * takes the points from the result. Each Update then spends speed times frame time on the
 * distance, passing as many points as that covers. Every reached point notifies the objects
 * announced on it with OnPathCompleted, and the last point clears the path. The animator gets the
 * moving flag and the walking direction.
 */
using System.Collections;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Interfaces;

namespace GartaLin
{
	public class Mover : MonoBehaviour
	{
		public Animator animator;

		private IMoveableCharacter character;
		private InputService inputService;

		private GartaLin.Classes.Path.Path path;
		private Vector3[] walkPoints = new Vector3[0];
		private int pointIndex;

		private float speed = 1f;
		private bool isHaveTarget;
		private bool isMoving;
		private bool isPaused;

		void Awake()
		{
			animator = GetComponent<Animator>();
			character = GetComponent<IMoveableCharacter>();
		}

		public void MoveTo(GameObject target, int slot = 0)
		{
			// Cleared first, so a failed request leaves the mover idle rather than on its old
			// path.
			Clear();
			if (target == null || !uFrameKernel.IsKernelLoaded) return;

			var request = new PathAdvancedRequestEvent() { from = gameObject, to = target, slot = slot };
			uFrameKernel.Instance.Publish(request);
			// The result is read right after Publish, so the request handler has to fill it in
			// during that call.
			SetPath(request.result);
		}

		public void MoveTo(Vector3 position)
		{
			Clear();
			if (!uFrameKernel.IsKernelLoaded) return;

			var request = new PathRequestEvent() { from = gameObject, to = position };
			uFrameKernel.Instance.Publish(request);
			SetPath(request.result);
		}

		private void SetPath(GartaLin.Classes.Path.Path newPath)
		{
			// A null, invalid or empty path is ignored, leaving the mover as MoveTo cleared it.
			if (newPath == null || !newPath.IsValid() || newPath.walkPoints.Length == 0) return;

			path = newPath;
			walkPoints = newPath.walkPoints;
			pointIndex = 0;
			isHaveTarget = true;
			UpdateSpeed();
		}

		public void Clear()
		{
			path = null;
			walkPoints = new Vector3[0];
			pointIndex = 0;
			isHaveTarget = false;
			SetMoving(false);
		}

		public bool IsHaveTarget()
		{
			return isHaveTarget;
		}

		public bool IsMoving()
		{
			return isMoving;
		}

		public bool IsPaused()
		{
			return isPaused;
		}

		public void TogglePause(bool flag)
		{
			// Pausing keeps the path and only stops the walk animation; Update resumes from the
			// same point.
			isPaused = flag;
			if (flag) SetMoving(false);
		}

		public bool NextPointIs(PathPoint point)
		{
			// Compares the point the mover is heading to, not the one it last reached.
			return path != null && pointIndex < walkPoints.Length && point != null && path.GetPoint(walkPoints[pointIndex]) == point;
		}

		// The next point counts as reached without walking to it (something else carries the object there).
		public void SkipPoint()
		{
			if (pointIndex < walkPoints.Length) pointIndex++;
		}

		public void UpdateSpeed()
		{
			if (animator == null) animator = GetComponent<Animator>();
			if (character == null) character = GetComponent<IMoveableCharacter>();
			if (character == null) return;

			// Called every frame from Update, so speed changes apply while walking.
			speed = character.GetCurrentSpeed();
			if (animator != null) animator.speed = character.GetAnimatorSpeed();
		}

		public void LookAt(Vector3 position)
		{
			Vector2 direction = position - transform.position;
			// Only x and y count; a near-zero direction is skipped, because a zero-length vector
			// has no heading.
			if (direction.sqrMagnitude < 1e-6f || animator == null) return;

			direction.Normalize();
			animator.SetFloat("dir_x", direction.x);
			animator.SetFloat("dir_y", direction.y);
		}

		void Update()
		{
			if (!IsNeedUpdate()) return;

			UpdateSpeed();

			if (!isHaveTarget || isPaused)
			{
				SetMoving(false);
				return;
			}

			float step = speed * Time.deltaTime;
			bool moved = false;

			// One frame can pass several points: with speed 2 and 0.5 s, step is 1, a point 0.4
			// away is reached, and the remaining 0.6 goes toward the next point. The loop ends
			// when the step runs short, the path clears, or a receiver pauses.
			while (isHaveTarget && !isPaused)
			{
				if (pointIndex >= walkPoints.Length)
				{
					Clear();
					return;
				}

				Vector3 position = transform.position;
				Vector3 target = walkPoints[pointIndex];
				// The target takes the mover's z, so only x and y change.
				target.z = position.z;
				float distance = Vector2.Distance(position, target);

				if (distance > step)
				{
					LookAt(target);
					transform.position = Vector3.MoveTowards(position, target, step);
					moved = step > 0f;
					break;
				}

				if (distance > 0f)
				{
					LookAt(target);
					moved = true;
				}
				transform.position = target;
				step -= distance;
				ReachPoint(pointIndex);
			}

			SetMoving(moved && isHaveTarget);
		}

		private void ReachPoint(int index)
		{
			// The index moves on before receivers are told, so their NextPointIs or SkipPoint
			// calls see the following point.
			pointIndex = index + 1;

			var point = path.GetPoint(walkPoints[index]);
			if (point != null)
			{
				for (int i = 0; i < point.announcedObjects.Count; ++i)
				{
					var receiver = point.announcedObjects[i];
					if (receiver == null) continue;

					var data = new Hashtable();
					data["mover"] = this;
					data["point"] = point;
					receiver.SendMessage("OnPathCompleted", data, SendMessageOptions.DontRequireReceiver);
					// A receiver that clears the mover ends the notifications.
					if (path == null) return;
				}
			}

			// While paused, a finished path is kept; Update clears it once the pause ends.
			if (pointIndex >= walkPoints.Length && !isPaused) Clear();
		}

		private void SetMoving(bool flag)
		{
			isMoving = flag;
			if (animator != null) animator.SetBool("moving", flag);
		}

		// Walks only when the characters' brains run (Entity.IsNeedUpdate): kernel loaded, game not paused by a UI frame.
		private bool IsNeedUpdate()
		{
			if (!uFrameKernel.IsKernelLoaded) return false;

			if (inputService == null) inputService = uFrameKernel.Container.Resolve<InputService>();
			// With no InputService registered, the mover always walks.
			if (inputService == null) return true;

			var frame = inputService.GetCurrentFrame();
			return frame == null || frame == "pre-win" || frame == "ui-win-panel" || frame == "cutscene";
		}
	}
}
