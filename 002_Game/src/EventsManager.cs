/*
 * Holds at most one pending EventMessage and, in StepUpdate, sends it to Referee._ through
 * Global._ once Frame.frameCount reaches its frame, then clears it.
 */
using UnityEngine;
using Game;

public static class EventsManager
{
	public static EventMessage eventMessage { get; private set; }

	public static void Initialise()
    {
		eventMessage = null;
    }

	public static void StepUpdate()
	{
		if (eventMessage == null)
			return;

		if (Frame.frameCount >= eventMessage.frame)
		{
			Global._.SendMessage(Referee._, eventMessage);
			eventMessage = null;
		}
	}

	public static void AddEvent(EventMessage msg)
	{
		if (eventMessage != null)
			UnityEngine.Debug.LogWarning("Adding an event while a previous one has not been used yet!");

		// A pending message is replaced, not queued.
		eventMessage = msg;
	}
}
