// Stand-in for the iTween tweening library (not available here): plain linear tweens over game time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, MoveAdd, Scale, PunchScale, PunchRotation, ShakePosition, Value }

	Kind kind;
	Hashtable args;
	float duration = 1f;
	float delay;
	float elapsed;
	bool running;
	bool stopped;

	Vector3 start;
	Vector3 end;
	Vector3 amount;
	Vector3[] path;
	object valueFrom;
	object valueTo;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		// An odd trailing argument is dropped here, whereas iTween logs an error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i] is string key ? key.ToLowerInvariant() : args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.Move, args);
	public static void MoveAdd(GameObject target, Hashtable args) => Launch(target, Kind.MoveAdd, args);
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Kind.Scale, args);
	public static void PunchScale(GameObject target, Hashtable args) => Launch(target, Kind.PunchScale, args);
	public static void PunchScale(GameObject target, Vector3 amount, float time) => Launch(target, Kind.PunchScale, Hash("amount", amount, "time", time));
	public static void PunchRotation(GameObject target, Vector3 amount, float time) => Launch(target, Kind.PunchRotation, Hash("amount", amount, "time", time));
	public static void ShakePosition(GameObject target, Vector3 amount, float time) => Launch(target, Kind.ShakePosition, Hash("amount", amount, "time", time));

	public static void ValueTo(GameObject target, Hashtable args)
	{
		if (!args.ContainsKey("onupdate") || !args.ContainsKey("from") || !args.ContainsKey("to"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
			return;
		}
		Launch(target, Kind.Value, args);
	}

	// Stops every tween on the object; no completion callbacks are sent.
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (var tween in target.GetComponents<iTween>()) tween.Finish();
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null) return;
		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = Clean(args);
		if (tween.args["time"] != null) tween.duration = Math.Max(0f, (float)tween.args["time"]);
		if (tween.args["delay"] != null) tween.delay = Math.Max(0f, (float)tween.args["delay"]);
	}

	// Keys in lower case; ints and doubles as floats (as iTween does).
	static Hashtable Clean(Hashtable source)
	{
		var table = new Hashtable();
		foreach (DictionaryEntry entry in source)
		{
			var value = entry.Value;
			if (value is int || value is double || value is long) value = Convert.ToSingle(value);
			table[entry.Key is string key ? key.ToLowerInvariant() : entry.Key] = value;
		}
		return table;
	}

	void Update()
	{
		if (stopped) return;
		if (!running)
		{
			if (delay > 0f)
			{
				delay -= Time.deltaTime;
				if (delay > 0f) return;
			}
			// No onstart callback is sent here, as iTween does when a tween starts.
			Begin();
		}
		elapsed += Time.deltaTime;
		// Progress is always linear, and any easetype argument is ignored. iTween eases by default
		// with easeOutExpo.
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		Apply(t);
		Send("onupdate", kind == Kind.Value ? Value(t) : null);
		if (t >= 1f && !stopped)
		{
			Finish();
			Send("oncomplete", null);
		}
	}

	void Begin()
	{
		running = true;
		// A newer tween of the same kind on the same object takes over from a running one.
		if (kind != Kind.Value)
			foreach (var other in GetComponents<iTween>())
				if (other != this && other.running && !other.stopped && other.kind == kind) other.Finish();

		var tr = transform;
		switch (kind)
		{
			case Kind.Move:
				start = tr.position;
				if (args["path"] is Vector3[] points && points.Length > 0)
				{
					path = new Vector3[points.Length + 1];
					path[0] = start;
					Array.Copy(points, 0, path, 1, points.Length);
					end = points[points.Length - 1];
				}
				else
				{
					// A Transform given as position is not followed here, unlike iTween. Only a
					// Vector3 and the x, y and z keys apply.
					end = Axes(args["position"] is Vector3 p ? p : start);
				}
				break;
			case Kind.MoveAdd:
				start = tr.position;
				amount = Axes(args["amount"] is Vector3 a ? a : Vector3.zero);
				// The amount is added in world space here. iTween's MoveAdd applies it in the
				// object's local space by default.
				end = start + amount;
				break;
			case Kind.Scale:
				start = tr.localScale;
				end = Axes(args["scale"] is Vector3 s ? s : start);
				break;
			case Kind.PunchScale:
				start = tr.localScale;
				amount = args["amount"] is Vector3 ps ? ps : Vector3.zero;
				break;
			case Kind.PunchRotation:
				start = tr.localEulerAngles;
				amount = args["amount"] is Vector3 pr ? pr : Vector3.zero;
				break;
			case Kind.ShakePosition:
				start = tr.position;
				amount = args["amount"] is Vector3 sp ? sp : Vector3.zero;
				break;
			case Kind.Value:
				valueFrom = args["from"];
				valueTo = args["to"];
				break;
		}
	}

	float Axis(string key, float fallback) => args[key] is float f ? f : fallback;
	Vector3 Axes(Vector3 fallback) => new Vector3(Axis("x", fallback.x), Axis("y", fallback.y), Axis("z", fallback.z));

	void Apply(float t)
	{
		var tr = transform;
		switch (kind)
		{
			case Kind.Move:
				tr.position = path != null ? OnPath(t) : Vector3.Lerp(start, end, t);
				break;
			case Kind.MoveAdd:
				tr.position = Vector3.Lerp(start, end, t);
				break;
			case Kind.Scale:
				tr.localScale = Vector3.Lerp(start, end, t);
				break;
			case Kind.PunchScale:
				tr.localScale = start + amount * Punch(t);
				break;
			case Kind.PunchRotation:
				tr.localEulerAngles = start + amount * Punch(t);
				break;
			case Kind.ShakePosition:
				tr.position = t >= 1f ? start : start + new Vector3(
					UnityEngine.Random.Range(-amount.x, amount.x),
					UnityEngine.Random.Range(-amount.y, amount.y),
					UnityEngine.Random.Range(-amount.z, amount.z)) * (1f - t);
				break;
		}
	}

	// A swing that dies out and ends where it started.
	static float Punch(float t) => t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 4f) * (1f - t);

	Vector3 OnPath(float t)
	{
		int segments = path.Length - 1;
		float at = t * segments;
		int i = Math.Min((int)at, segments - 1);
		// Path points are joined by straight segments of equal time, whereas iTween moves along a
		// curve through them.
		return Vector3.Lerp(path[i], path[i + 1], at - i);
	}

	object Value(float t)
	{
		if (valueFrom is float f0 && valueTo is float f1) return f0 + (f1 - f0) * t;
		if (valueFrom is Color c0 && valueTo is Color c1) return Color.Lerp(c0, c1, t);
		if (valueFrom is Vector3 v0 && valueTo is Vector3 v1) return Vector3.Lerp(v0, v1, t);
		if (valueFrom is Vector2 w0 && valueTo is Vector2 w1) return Vector2.Lerp(w0, w1, t);
		return valueTo;
	}

	// Callbacks go by name to the given target (or this object), like iTween's SendMessage calls.
	void Send(string callback, object value)
	{
		var method = args[callback] as string;
		if (string.IsNullOrEmpty(method)) return;
		var target = args[callback + "target"] as GameObject ?? gameObject;
		if (target == null) return;
		var parameter = args.ContainsKey(callback + "params") ? args[callback + "params"] : value;
		if (parameter == null) target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
	}

	void Finish()
	{
		if (stopped) return;
		stopped = true;
		Destroy(this);
	}
}
