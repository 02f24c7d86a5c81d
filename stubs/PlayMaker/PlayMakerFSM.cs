// Stand-in for PlayMaker's PlayMakerFSM (PlayMaker is not available here): events are recorded, no state machine runs.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	readonly List<string> receivedEvents = new List<string>();

	// Every event sent to this FSM, in order (tests read it).
	public List<string> ReceivedEvents => receivedEvents;

	public void SendEvent(string eventName)
	{
		receivedEvents.Add(eventName);
	}

	public static void BroadcastEvent(string eventName)
	{
		foreach (var fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.SendEvent(eventName);
	}
}
