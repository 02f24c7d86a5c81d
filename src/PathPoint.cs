/*
 * Node of the path graph that PathData searches. links are its edges, which routing uses in both
 * directions. objectLinks are the objects standing on the point: they make it an obstacle when
 * routes avoid blockers, and they let a target be matched to its point. Null entries are skipped
 * by every query here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    public class PathPoint : MonoBehaviour
    {
        public List<PathPoint> links = new List<PathPoint>();

        public List<GameObject> objectLinks = new List<GameObject>();

        // Objects told by a passing Mover that it reached this point ("OnPathCompleted"): ladders, rafts.
        public List<GameObject> announcedObjects = new List<GameObject>();

        public bool isDogPoint;

        public int GetObjectCount()
        {
            // Counts only non-null entries, so a cleared or destroyed link no longer makes the
            // point occupied.
            int result = 0;
            for (int i = 0; i < objectLinks.Count; ++i)
            {
                if (objectLinks[i] != null)
                {
                    ++result;
                }
            }

            return result;
        }

        public GameObject GetObject()
        {
            for (int i = 0; i < objectLinks.Count; ++i)
            {
                if (objectLinks[i] != null)
                {
                    return objectLinks[i];
                }
            }

            return null;
        }

        public List<GameObject> GetObjects()
        {
            var result = new List<GameObject>();
            for (int i = 0; i < objectLinks.Count; ++i)
            {
                if (objectLinks[i] != null)
                {
                    result.Add(objectLinks[i]);
                }
            }

            return result;
        }

        public bool HaveObjectLink(GameObject go)
        {
            // False for null, even if objectLinks holds null entries.
            return go != null && objectLinks.Contains(go);
        }
    }
}
