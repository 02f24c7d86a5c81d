// Stand-in for PlayMaker's PlayMakerFSM (PlayMaker is not available here): events are recorded, and the FSM graph that
// the scene gives it runs: in the active state, an event leads to the next state, whose actions run on entering it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	class Transition
	{
		public string state, eventName, next;
		public Action actions;
	}

	readonly List<string> receivedEvents = new List<string>();
	readonly List<Transition> transitions = new List<Transition>();
	readonly Dictionary<string, float> waits = new Dictionary<string, float>();
	string activeState;

	// Every event sent to this FSM, in order (tests read it).
	public List<string> ReceivedEvents => receivedEvents;

	// The graph as the scene held it: from state, eventName leads to next, entered with its actions. The FSM starts
	// in the state of its first transition.
	public void AddTransition(string state, string eventName, string next, Action actions)
	{
		if (transitions.Count == 0) activeState = state;
		transitions.Add(new Transition { state = state, eventName = eventName, next = next, actions = actions });
	}

	// PlayMaker's Wait action in a state: once entered, the state sends FINISHED after that game time.
	public void AddWait(string state, float seconds)
	{
		waits[state] = seconds;
	}

	public void SendEvent(string eventName)
	{
		receivedEvents.Add(eventName);
		var transition = transitions.Find(t => t.state == activeState && t.eventName == eventName);
		if (transition == null) return;
		activeState = transition.next;
		float seconds;
		if (waits.TryGetValue(activeState, out seconds))
			StartCoroutine(Finish(activeState, seconds));
		transition.actions();
	}

	IEnumerator Finish(string state, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (activeState == state)
			SendEvent("FINISHED");
	}

	public static void BroadcastEvent(string eventName)
	{
		foreach (var fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.SendEvent(eventName);
	}
}
