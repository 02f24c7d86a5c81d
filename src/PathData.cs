/*
 * Finds routes over the graph of PathPoint components under this object and tells whether a route
 * is free to walk. Every public search and check goes through BuildPath. BuildPath turns the start
 * and the target into path points, runs Dijkstra's algorithm over the points' links, and fills a
 * Path with the route points and the world positions to walk. The point set is read again from the
 * children on each call, so points added or removed at runtime are picked up. A route counts as
 * free only when the Path reports itself valid and not blocked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    public class PathData : MonoBehaviour
    {
        /// <summary>
        /// Slot 0 ends the walk at a MapEntity target's first entry point.
        /// </summary>
        public GartaLin.Classes.Path.Path SearchPathGameObject(GameObject from, GameObject to)
        {
            return BuildPath(from, to, 0, false);
        }

        /// <summary>
        /// A negative slot picks, after routing, the target's entry point nearest the last route
        /// point. Zero or more picks that entry point directly.
        /// </summary>
        public GartaLin.Classes.Path.Path SearchPathAdvanced(GameObject from, GameObject to, int slot)
        {
            return BuildPath(from, to, slot, false);
        }

        /// <summary>
        /// Accepts a GameObject, any Component (its GameObject is used) or a Vector3 for either
        /// end; any other type gives an unfilled Path.
        /// </summary>
        public GartaLin.Classes.Path.Path SearchPath(object from, object to)
        {
            return BuildPath(from, to, 0, false);
        }

        /// <summary>
        /// A target standing on its own path point is dropped from the path points here, so it does
        /// not block the route to itself.
        /// </summary>
        public bool CheckPathGameObject(GameObject from, GameObject to)
        {
            return IsFree(BuildPath(from, to, 0, false));
        }

        /// <summary>
        /// Keeps the target's own point in the path, so an object standing there can make the route
        /// blocked.
        /// </summary>
        public bool CheckPathGameObjectInclusive(GameObject from, GameObject to)
        {
            return IsFree(BuildPath(from, to, 0, true));
        }

        /// <summary>
        /// A null target gives an empty array, not null.
        /// </summary>
        public PathPoint[] GetAnnouncedPoints(GameObject target)
        {
            var result = new List<PathPoint>();
            foreach (var point in GetPoints())
            {
                if (target != null && point.announcedObjects.Contains(target))
                {
                    result.Add(point);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the first child point, in GetComponentsInChildren order, whose objectLinks hold
        /// go.
        /// </summary>
        public PathPoint GetPointAttached(GameObject go)
        {
            if (go == null) return null;

            foreach (var point in GetPoints())
            {
                if (point.HaveObjectLink(go))
                {
                    return point;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes every occurrence on every point. With a null go, Unity's == also matches null
        /// and destroyed entries.
        /// </summary>
        public void RemoveObjectLink(GameObject go)
        {
            foreach (var point in GetPoints())
            {
                point.objectLinks.RemoveAll(x => x == go);
            }
        }

        /// <summary>
        /// Candidates are dog points more than 0.1 units from `from` that can be reached by a free
        /// path. The start of each path is the point nearest `from`. Returns null when there is no
        /// candidate.
        /// </summary>
        public GameObject GetRandomDogPoint(Vector3 from)
        {
            var candidates = new List<PathPoint>();
            foreach (var point in GetPoints())
            {
                // Vector2.Distance on Vector3 values drops z, so every distance in this class is
                // measured in the XY plane.
                if (point.isDogPoint && Vector2.Distance(point.transform.position, from) > 0.1f &&
                    IsFree(BuildPath(from, point.gameObject, 0, false)))
                {
                    candidates.Add(point);
                }
            }

            if (candidates.Count == 0) return null;

            // Random.Range with ints excludes the upper bound, so each candidate is equally
            // likely.
            return candidates[Random.Range(0, candidates.Count)].gameObject;
        }

        private PathPoint[] GetPoints()
        {
            // Includes a PathPoint on this object itself and, by default, skips inactive children.
            return GetComponentsInChildren<PathPoint>();
        }

        private static bool IsFree(GartaLin.Classes.Path.Path path)
        {
            return path.IsValid() && !path.IsBlocked();
        }

        // The route runs from the point nearest the start to the point of the target; the walk goes on to
        // the target's entry point for the slot (slot < 0: the entry point nearest the way in).
        // A target standing on its own point does not block its own path unless inclusive.
        private GartaLin.Classes.Path.Path BuildPath(object from, object to, int slot, bool inclusive)
        {
            // Each early return gives this Path with points and walkPoints never set.
            var result = new GartaLin.Classes.Path.Path();
            var points = GetPoints();
            if (points.Length == 0) return result;

            var start = ResolveStart(from, points);
            if (start == null) return result;

            Vector3 position;
            MapEntity entity;
            bool attached;
            var end = ResolveEnd(to, slot, points, out position, out entity, out attached);
            if (end == null) return result;

            // First tries to pass around occupied points. If only occupied points connect start
            // and end, it falls back to a route through them.
            var route = Route(points, start, end, true) ?? Route(points, start, end, false);
            if (route == null) return result;

            // entity is set only when the target has a MapEntity and no PathPoint of its own.
            if (entity != null && slot < 0)
            {
                position = GetNearestEntryPoint(entity, route[route.Count - 1].transform.position);
            }

            var pathPoints = new List<PathPoint>(route);
            // When the target sits on the end point, that point is dropped unless inclusive, but
            // one point is always kept. Example: route A, B, C with the target linked to C gives
            // points A, B.
            if (attached && !inclusive && pathPoints.Count > 1)
            {
                pathPoints.RemoveAt(pathPoints.Count - 1);
            }
            result.points = pathPoints.ToArray();

            // The walk uses the full route, not the trimmed point list, so the mover still reaches
            // the target's point.
            var walk = new List<Vector3>();
            for (int i = 0; i < route.Count; ++i)
            {
                walk.Add(route[i].transform.position);
            }
            // The final position is added only if it lies more than 0.001 units from the last
            // point. For a target that is itself a PathPoint, the position equals that point's
            // position, so nothing is added twice.
            if (Vector2.Distance(walk[walk.Count - 1], position) > 1e-3f)
            {
                walk.Add(position);
            }
            result.walkPoints = walk.ToArray();

            return result;
        }

        /// <summary>
        /// Checked in order: the object's own PathPoint, a point it is linked to, then the point
        /// nearest its MapEntity entry 0 or its position. A Vector3 takes the point nearest to it;
        /// any other type gives null.
        /// </summary>
        private PathPoint ResolveStart(object from, PathPoint[] points)
        {
            var go = AsGameObject(from);
            if (go != null)
            {
                var own = go.GetComponent<PathPoint>();
                if (own != null) return own;

                var attached = GetPointAttached(go);
                if (attached != null) return attached;

                var entity = go.GetComponent<MapEntity>();
                return GetNearestPoint(points, entity != null ? entity.GetEntryPoint(0) : go.transform.position);
            }

            if (from is Vector3)
            {
                return GetNearestPoint(points, (Vector3)from);
            }

            return null;
        }

        /// <summary>
        /// For a Vector3 target, that vector is the final walk position. For a target with its own
        /// PathPoint, the position is its transform and entity stays null.
        /// </summary>
        private PathPoint ResolveEnd(object to, int slot, PathPoint[] points, out Vector3 position, out MapEntity entity, out bool attached)
        {
            position = Vector3.zero;
            entity = null;
            attached = false;

            var go = AsGameObject(to);
            if (go == null)
            {
                if (!(to is Vector3)) return null;

                position = (Vector3)to;
                return GetNearestPoint(points, position);
            }

            position = go.transform.position;

            var own = go.GetComponent<PathPoint>();
            if (own != null) return own;

            entity = go.GetComponent<MapEntity>();
            // The entry slot sets the walk position even when the target is attached to a point.
            if (entity != null && slot >= 0)
            {
                position = entity.GetEntryPoint(slot);
            }

            // attached is set only on this branch; the nearest-point fallback leaves it false.
            var point = GetPointAttached(go);
            if (point != null)
            {
                attached = true;
                return point;
            }

            return GetNearestPoint(points, position);
        }

        private static GameObject AsGameObject(object o)
        {
            // Anything that is not a GameObject or Component, including null and Vector3, gives
            // null.
            var go = o as GameObject;
            if (go != null) return go;

            var component = o as Component;
            if (component != null) return component.gameObject;

            return null;
        }

        /// <summary>
        /// A strict &lt; keeps the first of equally near points. The result is null only for an
        /// empty array.
        /// </summary>
        private static PathPoint GetNearestPoint(PathPoint[] points, Vector3 position)
        {
            PathPoint result = null;
            float best = float.MaxValue;
            for (int i = 0; i < points.Length; ++i)
            {
                float d = Vector2.Distance(points[i].transform.position, position);
                if (d < best)
                {
                    best = d;
                    result = points[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Falls back to entry 0 when no index passes HaveEntryPoint. Otherwise it picks the
        /// nearest usable entry, keeping the first one on ties.
        /// </summary>
        private static Vector3 GetNearestEntryPoint(MapEntity entity, Vector3 from)
        {
            Vector3 result = entity.GetEntryPoint(0);
            float best = float.MaxValue;
            for (int i = 0; i < entity.enterPoints.Length; ++i)
            {
                if (!entity.HaveEntryPoint(i)) continue;

                float d = Vector2.Distance(entity.GetEntryPoint(i), from);
                if (d < best)
                {
                    best = d;
                    result = entity.GetEntryPoint(i);
                }
            }

            return result;
        }

        // Shortest way by distance (Dijkstra). avoidBlockers: points with objects on them are not passed through.
        private static List<PathPoint> Route(PathPoint[] points, PathPoint start, PathPoint end, bool avoidBlockers)
        {
            // Maps each point to its array position so the search can work on int indices.
            var index = new Dictionary<PathPoint, int>();
            for (int i = 0; i < points.Length; ++i)
            {
                index[points[i]] = i;
            }

            int s, e;
            // Returns null if start or end is not among the given points.
            if (!index.TryGetValue(start, out s) || !index.TryGetValue(end, out e)) return null;

            var neighbours = new List<int>[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                neighbours[i] = new List<int>();
            }
            // Links are treated as two-way edges. Null links, self-links, repeats and links to
            // points outside the set are skipped.
            for (int i = 0; i < points.Length; ++i)
            {
                foreach (var link in points[i].links)
                {
                    int j;
                    if (link == null || !index.TryGetValue(link, out j) || j == i) continue;

                    if (!neighbours[i].Contains(j)) neighbours[i].Add(j);
                    if (!neighbours[j].Contains(i)) neighbours[j].Add(i);
                }
            }

            // float.MaxValue marks a point not reached yet, and prev -1 ends the back-walk at the
            // start.
            var dist = new float[points.Length];
            var prev = new int[points.Length];
            var done = new bool[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                dist[i] = float.MaxValue;
                prev[i] = -1;
            }
            dist[s] = 0;

            // Each pass picks the unfinished reached point with the smallest distance, an O(n²)
            // selection. It stops once that point is the end, whose distance is then final, or
            // once no reached point is left.
            while (true)
            {
                int u = -1;
                for (int i = 0; i < points.Length; ++i)
                {
                    if (!done[i] && dist[i] < float.MaxValue && (u < 0 || dist[i] < dist[u])) u = i;
                }
                // If start equals end, the loop stops at once and the route is just that point.
                if (u < 0 || u == e) break;

                done[u] = true;
                foreach (var v in neighbours[u])
                {
                    if (done[v]) continue;
                    // Occupied points are skipped as steps on the way, but the end is always
                    // allowed. The start is never checked because the search begins there.
                    if (avoidBlockers && v != e && points[v].GetObjectCount() > 0) continue;

                    float d = dist[u] + Vector2.Distance(points[u].transform.position, points[v].transform.position);
                    if (d < dist[v])
                    {
                        dist[v] = d;
                        prev[v] = u;
                    }
                }
            }

            // An end still at float.MaxValue was never reached, so there is no route.
            if (dist[e] == float.MaxValue) return null;

            var result = new List<PathPoint>();
            // Follows prev back from the end until -1, inserting at the front, so the list runs
            // from start to end.
            for (int i = e; i >= 0; i = prev[i])
            {
                result.Insert(0, points[i]);
            }

            return result;
        }
    }
}
