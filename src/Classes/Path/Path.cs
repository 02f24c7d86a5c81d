/*
 * Route made of path points plus their cached world positions. InitWalkpoints copies positions
 * from the points and must run before GetLength or GetPathToBlocker can see them. Barrier and
 * blocker queries skip point 0, the start, and read the objects linked to each later point. With
 * DebugService.ignorepath set, blocker lookups report none, so the path counts as unblocked.
 */
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Services;
using ProtoBuf;


namespace GartaLin.Classes.Path
{
    public class Path
    {
        public PathPoint[] points = new PathPoint[0];
        public Vector3[] walkPoints = new Vector3[0];
        
        public float GetLength()
        {
            float result = 0;
            // Sums xy distances between consecutive walk points, ignoring z; fewer than two points
            // gives 0.
            for (int i = 0; i < walkPoints.Length - 1; ++i)
            {
                result += Vector2.Distance(walkPoints[i], walkPoints[i + 1]);
            }
                
            return result;
        }
        
        public void InitWalkpoints()
        {
            walkPoints = new Vector3[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                walkPoints[i] = points[i].transform.position;
            }
        }
        
        public PathPoint GetPoint(UnityEngine.Vector3 position)
        {
            for (int i = 0; i < points.Length; ++i)
            {
                // Matches within 0.001 units in the xy plane and returns the first such point, or
                // null.
                if (Vector2.Distance(points[i].transform.position, position) < 1e-3f)
                {
                    return points[i];
                }
            }

            return null;
        }
        
        public bool HasBarrier(GameObject barrier)
        {
            for (int i = 1; i < points.Length; ++i)
            {
                if (points[i].HaveObjectLink(barrier))
                {
                    return true;
                }
            }

            return false;
        }
        
        public int GetBarriersCount()
        {
            int result = 0;
            for (int i = 1; i < points.Length; ++i)
            {
                if (points[i].GetObjectCount() > 0)
                {
                    ++result;
                }
            }

            return result;
        }

		public List<GameObject> GetAllBlockerObjects()
		{
            // Returns null rather than an empty list in debug ignore mode; otherwise returns a
            // possibly empty list of all objects on the points after the start.
            if(DebugService.ignorepath) {
                return null;
            }
			var result = new List<GameObject>();
			for (int i = 1; i < points.Length; ++i)
			{
				if (points[i].GetObjectCount() > 0)
				{
					result.AddRange(points[i].GetObjects());
				}
			}
			return result;
		}

        public GameObject GetBlockerObject()
        {
            if(DebugService.ignorepath) {
                return null;
            }
            for (int i = 1; i < points.Length; ++i)
            {
                if (points[i].GetObjectCount() > 0)
                {
                    return points[i].GetObject();
                }
            }

            return null;
        }
        
        public bool IsBlocked()
        {
            return GetBlockerObject() != null;
        }

        public bool IsValid()
        {
            return points != null && points.Length > 0;
        }
        
        public Vector3[] GetPathToBlocker(float step)
        {
            if (walkPoints.Length < 1)
            {
                return new Vector3[0];
            }

            var result = new List<Vector3>();
            
            int pointIndex = 0;
            Vector3 position = walkPoints[pointIndex];

            // Walks from the start in steps of the given length, recording each position before
            // moving. It stops on reaching the last point, or on arriving at a point past the
            // start that has linked objects; neither that point nor the final point is recorded.
            // E.g. points at x=0, 1, 2 with step 0.5 and no blockers give x=0, 0.5, 1, 1.5, while
            // a blocker on the middle point gives x=0, 0.5.
            while (pointIndex < walkPoints.Length - 1 && (pointIndex < 1 || points[pointIndex].GetObjectCount() == 0))
            {
                result.Add(position);
                position = Vector3.MoveTowards(position, walkPoints[pointIndex + 1], step);
                if (Vector2.Distance(position, walkPoints[pointIndex + 1]) < step)
                {
                    pointIndex++;
                }
            }

            return result.ToArray();
        }
    }
}
