using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    // A waypoint of the level's walk graph (PathData holds them as its children).
    public class PathPoint : MonoBehaviour
    {
        // Points that can be walked to from this one (links count both ways).
        public List<PathPoint> links = new List<PathPoint>();

        // Objects standing on this point: they block the way through it until they are removed.
        public List<GameObject> objectLinks = new List<GameObject>();

        // Objects told by a passing Mover that it reached this point ("OnPathCompleted"): ladders, rafts.
        public List<GameObject> announcedObjects = new List<GameObject>();

        // The dog may wander to this point.
        public bool isDogPoint;

        public int GetObjectCount()
        {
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
            return go != null && objectLinks.Contains(go);
        }
    }
}
