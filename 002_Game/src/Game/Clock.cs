/*
 * Counts a match clock down by the game time that passes between coroutine steps, and skips steps
 * while paused. Time spent in stoppage pushes the limit below zero. Once time falls to minus the
 * stoppage time, timeUp is set and a single TimeUp message goes to Referee._. Update runs the
 * coroutine only after Set has given a non-negative duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

namespace Game
{
	public class Clock : ProcThread
	{
		public static float time { get; private set; }
		public static float timeNormalized { get { return time / initialTime; } }
		public static int timeSecs { get { return (int)time; } }
		public static bool paused { get; private set; }
		public static bool timeUp { get; private set; }
		public static bool stoppage { get; private set; }
		public static float stoppageTime { get; private set; }
		/// <summary>
		/// Added time means the clock has run below zero while some stoppage time has built up.
		/// </summary>
		public static bool inAdditionalTime { get { return stoppageTime > 0 && time <= 0; } }
		static int initialTime = -1;

		public static bool infinite { get; private set; }

		public static void ForceTime(int seconds)
		{
			time = seconds;
			stoppageTime = 0;
		}

		public static void Halt()		{ paused = true; }
		public static void Continue()	{ paused = false; }
		public static void StoppageBegin()	{ stoppage = true; }
		public static void StoppageEnd()	{ stoppage = false; }

		public Clock(ClockPlatform platform)
		{
			paused = platform.pausedOnStart;
			initialTime = -1;
			time = 0;
			stoppageTime = 0;

			AddProc(_Base_());
		}

		IEnumerable _Base_()
		{
			yield return initialised;

			while (Loop())
			{
				float prevTime = Platform.gameTime;

				yield return null;

				if (paused)
					continue;

				float elapsed = Platform.gameTime - prevTime;
				time -= elapsed;
				
				if (!timeUp)
				{
					if (stoppage)
						stoppageTime += elapsed;

					// Example: with 5 s of stoppage, time is up when time reaches -5, which is 5 s
					// into added time.
					if (time <= -stoppageTime)
					{
						timeUp = true;
						SendMessage(Referee._, new Messages.TimeUp(), false);
					}
				}
			}
		}

		public void Update()
		{
			if (initialTime < 0)
				return;

			ProcExec();
		}

		public static void Set(int durationInSeconds, bool startImmediately = false)
		{
			initialTime = durationInSeconds;
			time = initialTime;
			stoppage = false;
			stoppageTime = 0;
			timeUp = false;

			infinite = initialTime < 0;

			if (startImmediately)
			{
				paused = false;
				Start();
			}
			else
			{
				paused = true;
			}
		}

		public static void Start()
		{
			Stop();
			Continue();
		}

		public static void Stop()
		{
			time = initialTime;
			stoppage = false;
			stoppageTime = 0;
			paused = true;
			timeUp = false;
		}

		public static bool HasStoppedFor(int seconds)
		{
			// True once the clock has run a further number of seconds past its expiry point; e.g.
			// with stoppage 5 and seconds 2, time must be at most -7.
			return timeUp && time <= -stoppageTime - seconds;
		}
	}
}
