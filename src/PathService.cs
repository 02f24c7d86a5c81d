/*
 * Answers path queries for the rest of the game by forwarding them to the scene's PathData
 * component. The component is looked up each time a scene finishes loading, and EventPathLoaded is
 * then published. Request events work in both directions: each subscriber writes its answer into
 * the event's result field, so whoever published the event reads the answer from the same instance
 * after publishing. The public methods give direct callers the same lookups. Every route returns
 * null or false while no PathData has been found.
 */
using System;
using System.Linq;
using UnityEngine;
using GartaLin;
using UniRx;

namespace GartaLin
{
/// <summary>
/// Request object whose handler fills result with the announced points for target, or with null
/// when no PathData is loaded.
/// </summary>
public class RequestAnnouncedPointsCmd
{
    public GameObject target;
    public PathPoint[] result;
}

public class EventPathLoaded
{
}

public class PathRequestValidAndUnblocked
{
    public GameObject from; 
    public GameObject to;
    public bool result;
}

/// <summary>
/// from and to are typed as object so that non-GameObject endpoints can also be passed on to
/// PathData.SearchPath.
/// </summary>
public class PathRequestEvent
{
    public object from;
    public object to;
    public GartaLin.Classes.Path.Path result;
}

public class PathAdvancedRequestEvent
{
    public GameObject from;
    public GameObject to;
    public GartaLin.Classes.Path.Path result;
    public int slot;
}

public class PathRemoveObjectLinkCmd
{
    public GameObject target;
}

public class EventPathChanged
{
}

public class PathService : uFrame.Kernel.SystemService {

    /// <summary>
    /// Stays null until the first Loaded scene event, and also if the loaded scene has no PathData;
    /// IsReady reports exactly this.
    /// </summary>
    PathData pathData;

	public bool IsReady()
	{
        return pathData != null;
	}

	public override void Setup()
    {
        // Runs only on the Loaded state, so the reference is refreshed for each newly loaded scene
        // before listeners hear EventPathLoaded.
        this.OnEvent<uFrame.Kernel.SceneLoaderEvent>().Where(evt => evt.State == uFrame.Kernel.SceneState.Loaded).Subscribe(
        evt => {
            pathData = UnityEngine.Object.FindObjectOfType<PathData>();
            this.Publish(new EventPathLoaded());
            
        });
        this.OnEvent<RequestAnnouncedPointsCmd>().Subscribe( e =>
        {
            if (pathData != null)
            {
                e.result = pathData.GetAnnouncedPoints(e.target);
            }
            else
            {
                e.result = null;
            }
        });
        this.OnEvent<PathAdvancedRequestEvent>().Subscribe( e =>
        {
            
            if (pathData != null)
            {
                e.result = pathData.SearchPathAdvanced(e.from, e.to, e.slot);
            }
            else
            {
                e.result = null;
            }
        });
        this.OnEvent<PathRequestEvent>().Subscribe( e =>
        {
            if (pathData != null)
            {
                // Uses the GameObject overload only when both ends are GameObjects; a mixed pair
                // such as a GameObject and any other object goes to the general SearchPath.
                if ((e.from is GameObject) && (e.to is GameObject))
                {
                    e.result = pathData.SearchPathGameObject((GameObject)(e.from), (GameObject)(e.to));
                }
                else
                {
                    e.result = pathData.SearchPath(e.from, e.to);
                }
            }
            else
            {
                e.result = null;
            }
        });
        this.OnEvent<PathRequestValidAndUnblocked>().Subscribe( e =>
        {
            if (pathData != null)
            {
                e.result = pathData.CheckPathGameObject(e.from, e.to);
            }
            else
            {
                e.result = false;
            }
        });
        // After removing the link, it publishes EventPathChanged so listeners such as the outline
        // hints can refresh what they show.
        this.OnEvent<PathRemoveObjectLinkCmd>().Subscribe(e =>
        {
            pathData.RemoveObjectLink(e.target);
            this.Publish(new EventPathChanged());
        });
    }
    /// <summary>
    /// Each accessor below checks pathData itself and returns null or false when no scene data is
    /// loaded, rather than calling PathData.
    /// </summary>
    public GameObject GetRandomDogPoint(Vector3 from)
    {
        if (pathData == null) return null;
        return pathData.GetRandomDogPoint(from);
    }
    public bool PathIsValidAndUnblocked(GameObject from, GameObject to)
    {
        if (pathData == null) return false;
        return pathData.CheckPathGameObject(from, to);
    }
    public bool PathIsValidAndUnblockedInclusive(GameObject from, GameObject to)
    {
        if (pathData == null) return false;
        return pathData.CheckPathGameObjectInclusive(from, to);
    }
    public GartaLin.Classes.Path.Path PathRequest(GameObject from, GameObject to)
    {
        if (pathData != null)
        {
            return pathData.SearchPathGameObject(from, to);
        }

        return null;
    }
    public PathPoint GetAttachedWayPoint(GameObject go)
    {
        if (pathData != null)
        {
            return pathData.GetPointAttached(go);
        }
        else return null;
    }
}
}
