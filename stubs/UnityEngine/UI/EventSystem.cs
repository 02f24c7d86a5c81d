// Stand-in for UnityEngine.EventSystems' EventSystem, its UI raycast and its pointer-event delivery (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static GameObject hoveredObject;
		[NonSerialized] GameObject selected;

		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
			set { if (value != null && systems.Remove(value)) systems.Insert(0, value); }
		}

		protected override void OnEnable() { base.OnEnable(); if (!systems.Contains(this)) systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

		public GameObject currentSelectedGameObject { get { return selected != null ? selected : null; } }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// Unlike Unity, this does not refuse a call made from inside an OnSelect or OnDeselect
			// handler. Unity logs an error and ignores such a call.
			if (selected == this.selected) return;
			var old = this.selected;
			// The selection changes before OnDeselect runs, so a deselect handler here already
			// sees the new object as selected. Unity changes the selection only after OnDeselect.
			this.selected = selected;
			Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
			Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
		}

		// Every raycast-target Graphic on an active object whose screen rect holds the pointer, topmost first
		// (higher canvas sortingOrder first, then later in hierarchy order first), skipping those under a CanvasGroup that blocks no raycasts.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var hits = new List<KeyValuePair<int, RaycastResult>>();
			int order = 0;
			var corners = new Vector3[4];
			foreach (var root in EngineLoop.RootObjects)
				foreach (var t in Walk(root.transform))
				{
					order++;
					foreach (var g in t.GetComponents<Graphic>())
					{
						if (!g.isActiveAndEnabled || !g.raycastTarget || !BlocksRaycasts(t)) continue;
						var rt = g.rectTransform;
						if (rt == null) continue;
						rt.GetWorldCorners(corners);
						var canvas = g.canvas;
						// A screen-space-camera canvas with no worldCamera uses Camera.main here.
						// Unity's GraphicRaycaster treats such a canvas as screen space with no
						// camera.
						var cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? (canvas.worldCamera != null ? canvas.worldCamera : Camera.main) : null;
						Vector2 a = cam != null ? (Vector2)cam.WorldToScreenPoint(corners[0]) : (Vector2)corners[0];
						Vector2 b = cam != null ? (Vector2)cam.WorldToScreenPoint(corners[2]) : (Vector2)corners[2];
						var p = eventData.position;
						// Only the rect's box is tested. Unity also runs Graphic.Raycast, so masks
						// and raycast filters can reject a point inside the rect.
						if (p.x < Math.Min(a.x, b.x) || p.x > Math.Max(a.x, b.x) || p.y < Math.Min(a.y, b.y) || p.y > Math.Max(a.y, b.y)) continue;
						hits.Add(new KeyValuePair<int, RaycastResult>(order, new RaycastResult
						{
							gameObject = g.gameObject,
							depth = order,
							sortingOrder = canvas != null ? canvas.sortingOrder : 0,
							screenPosition = p,
							worldPosition = cam != null ? cam.ScreenToWorldPoint(p) : (Vector3)p
						}));
					}
				}
			int i = 0;
			foreach (var h in hits.OrderByDescending(h => h.Value.sortingOrder).ThenByDescending(h => h.Key))
			{
				var r = h.Value;
				r.index = i++;
				raycastResults.Add(r);
			}
		}

		static IEnumerable<Transform> Walk(Transform t)
		{
			yield return t;
			for (int i = 0; i < t.childCount; i++)
				foreach (var c in Walk(t.GetChild(i))) yield return c;
		}

		static bool BlocksRaycasts(Transform t)
		{
			for (; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.blocksRaycasts) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}

		// ---- event delivery (as Unity's ExecuteEvents) ----
		static bool ShouldSend(object c)
		{
			var b = c as Behaviour;
			return b == null || b.isActiveAndEnabled;
		}

		static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
		{
			if (target == null) return false;
			var list = target.GetComponents<Component>().OfType<T>().Where(ShouldSend).ToList();
			foreach (var h in list) call(h);
			return list.Count > 0;
		}

		static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
				if (t.GetComponents<Component>().OfType<T>().Any(ShouldSend)) return t.gameObject;
			return null;
		}

		static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : class, IEventSystemHandler
		{
			var go = GetEventHandler<T>(root);
			Execute(go, call);
			return go;
		}

		static PointerEventData NewPointer(GameObject target)
		{
			return new PointerEventData(current)
			{
				position = Input.mousePosition,
				pressPosition = Input.mousePosition,
				button = PointerEventData.InputButton.Left,
				pointerId = -1,
				pointerEnter = target,
				clickCount = 1,
				eligibleForClick = true
			};
		}

		static void SelectFor(GameObject target, PointerEventData data)
		{
			var es = current;
			if (es != null) es.SetSelectedGameObject(GetEventHandler<ISelectHandler>(target), data);
		}

		// Host/test API: press, release and click on that object, as a left mouse click on it does.
		public static void SimulateClick(GameObject target)
		{
			var data = NewPointer(target);
			SelectFor(target, data);
			var pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			var clickHandler = GetEventHandler<IPointerClickHandler>(target);
			if (pressed == null) pressed = clickHandler;
			data.pointerPress = pressed;
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (pressed != null && pressed == clickHandler)
				Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
		}

		public static void SimulatePointerDown(GameObject target)
		{
			var data = NewPointer(target);
			SelectFor(target, data);
			data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
		}

		public static void SimulatePointerUp(GameObject target)
		{
			var data = NewPointer(target);
			ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
		}

		// Enter and exit go to each object from the target up to the first one shared with the object hovered before, as Unity does.
		public static void SimulatePointerEnter(GameObject target)
		{
			var data = NewPointer(target);
			var old = hoveredObject != null ? hoveredObject : null;
			var common = CommonRoot(old, target);
			for (var t = old != null ? old.transform : null; t != null && t != common; t = t.parent)
				Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			hoveredObject = target;
			for (var t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
				Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
		}

		public static void SimulatePointerExit(GameObject target)
		{
			var data = NewPointer(null);
			for (var t = target != null ? target.transform : null; t != null; t = t.parent)
				Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			if (hoveredObject == target || hoveredObject == null) hoveredObject = null;
		}

		static Transform CommonRoot(GameObject a, GameObject b)
		{
			if (a == null || b == null) return null;
			for (var t = a.transform; t != null; t = t.parent)
				for (var u = b.transform; u != null; u = u.parent)
					if (t == u) return t;
			return null;
		}
	}
}
