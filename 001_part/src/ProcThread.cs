using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cooperative processes. A thread holds a stack of procs (iterators); ProcExec runs one step of the
/// proc on top. Inside a proc:
/// - yield return null ends this step; the proc goes on at the next one.
/// - yield return someProc() runs that proc on top of this one, at once; this one goes on, in the
///   same step, when it ends.
/// - yield return initialised / immediate mark the end of a proc's set-up: the handlers it registered
///   before are in place. After initialised the proc goes on at the next step, after immediate at once.
/// A proc's set-up runs as soon as it is pushed, so its handlers catch the messages sent after that.
/// Message handlers (On), exit handlers (OnExit), interruptible queries and child threads (AddThread)
/// belong to the proc that registered them and go away with it. A message goes to the handlers of
/// its exact type from the top proc down, until one returns true; one of a type the thread is
/// handling already waits for its next step, so no handler re-enters itself.
/// </summary>
public class ProcThread
{
	public delegate bool HandlerDelegate(ProcMessage m);
	public delegate bool ExitHandlerDelegate();
	public delegate bool InterruptableQueryDelegate();

	sealed class Marker : IEnumerable
	{
		readonly string name;
		public Marker(string name) { this.name = name; }
		public IEnumerator GetEnumerator() { yield break; }
		public override string ToString() { return name; }
	}

	/// <summary>Yielded once a proc's handlers are registered; the proc goes on at the next step.</summary>
	public static readonly IEnumerable initialised = new Marker("initialised");

	/// <summary>Yielded once a proc's handlers are registered; the proc goes on at once.</summary>
	public static readonly IEnumerable immediate = new Marker("immediate");

	/// <summary>The thread whose proc or handler is running now, or null.</summary>
	public static ProcThread current { get; private set; }

	/// <summary>A value that a proc hands back to the proc that ran it.</summary>
	public class ReturnValue<T>
	{
		public T value;
		public bool ready;
		public bool error;

		public ReturnValue(T value)
		{
			this.value = value;
		}
	}

	/// <summary>One proc on the stack, with what it registered.</summary>
	public class State
	{
		internal IEnumerator iterator;
		internal string procName = string.Empty;
		internal float startTime;
		internal bool removed;
		internal int waitStep = int.MinValue;
		internal int loopStep = -1;
		internal int loopCount;
		internal readonly List<KeyValuePair<Type, HandlerDelegate>> handlers = new List<KeyValuePair<Type, HandlerDelegate>>();
		internal readonly List<ExitHandlerDelegate> exitHandlers = new List<ExitHandlerDelegate>();
		internal readonly List<InterruptableQueryDelegate> queries = new List<InterruptableQueryDelegate>();
		internal readonly List<ProcThread> threads = new List<ProcThread>();

		public string name { get { return procName; } }

		/// <summary>Game time since this proc started.</summary>
		public float stateTime { get { return iterator == null ? 0f : Platform.gameTime - startTime; } }
	}

	const int MaxAdvancesPerStep = 100000;

	readonly List<State> stack = new List<State>();
	readonly Queue<ProcMessage> queued = new Queue<ProcMessage>();
	readonly List<Type> handling = new List<Type>();
	readonly State idle = new State();
	State active;
	// The proc whose body is being advanced, if any.
	State advancing;
	int stepCount;

	public ProcThread()
	{
	}

	public ProcThread(IEnumerable proc)
	{
		AddProc(proc);
	}

	/// <summary>The proc on top of the stack.</summary>
	public State state { get { return stack.Count > 0 ? stack[stack.Count - 1] : idle; } }

	/// <summary>Whether no proc is left.</summary>
	public bool finished { get { return stack.Count == 0; } }

	/// <summary>True unless a query registered by a proc on the stack says no.</summary>
	public bool interruptible
	{
		get
		{
			foreach (var s in stack.ToArray())
				foreach (var q in s.queries.ToArray())
					if (!q())
						return false;
			return true;
		}
	}

	public string CurrentStateName()
	{
		return state.procName;
	}

	static string NameOf(IEnumerable proc)
	{
		// A compiler-made iterator is named like "<_Base_>d__12".
		string n = proc.GetType().Name;
		int a = n.IndexOf('<'), b = n.IndexOf('>');
		return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
	}

	/// <summary>The proc that registrations and terminations refer to: the one running (or whose
	/// handler runs), else the bottom one.</summary>
	State Context { get { return active ?? (stack.Count > 0 ? stack[0] : null); } }

	// ---- registration (for the proc or handler running now) ----

	public void On(Type messageType, HandlerDelegate handler)
	{
		Require().handlers.Add(new KeyValuePair<Type, HandlerDelegate>(messageType, handler));
	}

	public void OnExit(ExitHandlerDelegate handler)
	{
		Require().exitHandlers.Add(handler);
	}

	public void OnInterruptableQuery(InterruptableQueryDelegate query)
	{
		Require().queries.Add(query);
	}

	State Require()
	{
		State s = Context;
		if (s == null) throw new InvalidOperationException("ProcThread: no proc to register with");
		return s;
	}

	// ---- the stack ----

	/// <summary>
	/// Pushes a proc on top of the stack and runs its set-up now; one added from the body of a
	/// running proc starts when that proc next waits or ends.
	/// </summary>
	public void AddProc(IEnumerable proc)
	{
		State s = Push(proc);
		if (advancing == null) Run(stack.IndexOf(s));
	}

	/// <summary>Runs a thread beside the proc running now; it is stepped with this thread and ends with that proc.</summary>
	public void AddThread(ProcThread thread)
	{
		State s = Context;
		if (s == null) throw new InvalidOperationException("ProcThread: no proc to add a thread to");
		s.threads.Add(thread);
	}

	State Push(IEnumerable proc)
	{
		var s = new State { iterator = proc.GetEnumerator(), procName = NameOf(proc), startTime = Platform.gameTime };
		stack.Add(s);
		return s;
	}

	/// <summary>Removes the proc running now and those above it.</summary>
	public void TerminateMyself()
	{
		State s = Context;
		if (s != null) RemoveFrom(stack.IndexOf(s), true);
	}

	/// <summary>Removes the procs above the one running now; with runExitHandlers false their exit handlers are skipped.</summary>
	public void TerminateSubProc(bool runExitHandlers = true)
	{
		State s = Context;
		if (s != null) RemoveFrom(stack.IndexOf(s) + 1, runExitHandlers);
	}

	/// <summary>Puts another proc in the place of the one running now; it starts at once, as the old one's
	/// last step: the caller's body goes no further.</summary>
	public void ReplaceMyself(IEnumerable proc)
	{
		State s = Context;
		if (s == null)
		{
			AddProc(proc);
			return;
		}
		RemoveFrom(stack.IndexOf(s) + 1, true);
		Exit(s, true);
		s.handlers.Clear();
		s.exitHandlers.Clear();
		s.queries.Clear();
		s.iterator = proc.GetEnumerator();
		s.procName = NameOf(proc);
		s.startTime = Platform.gameTime;
		s.waitStep = int.MinValue;
		if (advancing == null) Run(stack.IndexOf(s));
	}

	/// <summary>Empties the stack without running exit handlers.</summary>
	public void ClearStackWithPrejudice()
	{
		RemoveFrom(0, false);
	}

	void RemoveFrom(int index, bool runExitHandlers)
	{
		if (index < 0) return;
		for (int i = stack.Count - 1; i >= index; i--)
		{
			State s = stack[i];
			stack.RemoveAt(i);
			s.removed = true;
			Exit(s, runExitHandlers);
		}
	}

	void Exit(State s, bool runExitHandlers)
	{
		foreach (var t in s.threads.ToArray())
			t.RemoveFrom(0, runExitHandlers);
		s.threads.Clear();
		if (runExitHandlers)
		{
			foreach (var h in s.exitHandlers.ToArray())
				Within(s, () => h());
		}
		var d = s.iterator as IDisposable;
		if (d != null) d.Dispose();
	}

	void Within(State s, Action action)
	{
		ProcThread oldCurrent = current;
		State oldActive = active;
		current = this;
		active = s;
		try { action(); }
		finally
		{
			current = oldCurrent;
			active = oldActive;
		}
	}

	// ---- running ----

	/// <summary>One step: queued messages, the child threads, then the top proc until it waits.</summary>
	public void ProcExec()
	{
		ProcThread oldCurrent = current;
		State oldActive = active;
		current = this;
		active = null;
		try
		{
			stepCount++;
			// Those queued while these are handled wait for the next step.
			for (int n = queued.Count; n > 0; n--)
				Deliver(queued.Dequeue());
			foreach (var s in stack.ToArray())
			{
				if (s.removed) continue;
				foreach (var t in s.threads.ToArray())
				{
					t.ProcExec();
					if (t.finished) s.threads.Remove(t);
				}
			}
			Run(0);
		}
		finally
		{
			current = oldCurrent;
			active = oldActive;
		}
	}

	/// <summary>Advances the top proc until one asks to wait, or the stack falls below floor.</summary>
	void Run(int floor)
	{
		ProcThread oldCurrent = current;
		State oldActive = active;
		current = this;
		try
		{
			for (int n = 0; stack.Count > floor && floor >= 0; n++)
			{
				if (n > MaxAdvancesPerStep)
					throw new Exception("ProcThread: " + CurrentStateName() + " never waits");
				State s = stack[stack.Count - 1];
				if (s.waitStep == stepCount) break;
				active = s;
				IEnumerator it = s.iterator;
				State outer = advancing;
				advancing = s;
				bool more;
				try { more = it.MoveNext(); }
				finally { advancing = outer; }
				if (s.removed) continue;
				// ReplaceMyself: the new proc starts now.
				if (s.iterator != it) continue;
				if (!more)
				{
					// Only the finished proc goes: one it added from its own body stays and runs on.
					stack.Remove(s);
					s.removed = true;
					Exit(s, true);
					continue;
				}
				object y = s.iterator.Current;
				if (ReferenceEquals(y, immediate)) continue;
				var sub = y as IEnumerable;
				if (sub != null && !(y is string) && !ReferenceEquals(y, initialised))
				{
					Push(sub);
					continue;
				}
				// initialised, null or anything else: the proc goes on at the next step.
				s.waitStep = stepCount;
				break;
			}
		}
		finally
		{
			current = oldCurrent;
			active = oldActive;
		}
	}

	// ---- messages ----

	/// <summary>Sends a message to a thread: handled now, or with immediate false (or while that thread
	/// handles one of its type) at that thread's next step.</summary>
	public void SendMessage(ProcThread target, ProcMessage message, bool immediate = true)
	{
		if (target == null || message == null) return;
		if (immediate && !target.handling.Contains(message.GetType())) target.Deliver(message);
		else target.queued.Enqueue(message);
	}

	/// <summary>Hands the message to the handlers of its type, from the top proc down, until one returns true.</summary>
	bool Deliver(ProcMessage message)
	{
		Type type = message.GetType();
		State[] frames = stack.ToArray();
		handling.Add(type);
		try
		{
			for (int i = frames.Length - 1; i >= 0; i--)
			{
				State s = frames[i];
				foreach (var h in s.handlers.ToArray())
				{
					if (s.removed) break;
					if (h.Key != type) continue;
					bool consumed = false;
					Within(s, () => consumed = h.Value(message));
					if (consumed) return true;
				}
			}
			return false;
		}
		finally { handling.Remove(type); }
	}

	// ---- guards and common procs ----

	/// <summary>A loop guard: false once the running proc has looped maxCount times in one step.</summary>
	public static bool Loop(int maxCount = 50)
	{
		return current == null || current.LoopCheck(maxCount);
	}

	public bool Loop()
	{
		return LoopCheck(50);
	}

	bool LoopCheck(int maxCount)
	{
		State s = Context;
		if (s == null) return true;
		if (s.loopStep != stepCount)
		{
			s.loopStep = stepCount;
			s.loopCount = 0;
		}
		if (++s.loopCount > maxCount)
		{
			Debug.LogError("ProcThread: loop in " + s.procName + " ran " + maxCount + " times in one step");
			return false;
		}
		return true;
	}

	/// <summary>Waits the given seconds of game time.</summary>
	public IEnumerable _Pause_(float time)
	{
		float end = Platform.gameTime + time;
		yield return immediate;
		while (Platform.gameTime < end)
			yield return null;
	}

	/// <summary>Waits the given seconds of universal time.</summary>
	public IEnumerable _PauseUT_(double time)
	{
		double end = Platform.universalTime + time;
		yield return immediate;
		while (Platform.universalTime < end)
			yield return null;
	}

	/// <summary>Waits for ever (until a handler ends it).</summary>
	public IEnumerable _DoNothing_()
	{
		yield return immediate;
		while (true)
			yield return null;
	}

	/// <summary>Waits until a message of the type arrives.</summary>
	public IEnumerable _WaitForMessage_(Type messageType)
	{
		bool received = false;
		On(messageType, m => { received = true; return true; });
		yield return immediate;
		while (!received)
			yield return null;
	}

	/// <summary>Waits until the thread is interruptible.</summary>
	public IEnumerable _WaitUntilInteruptable_(ProcThread thread)
	{
		yield return immediate;
		while (thread != null && !thread.interruptible)
			yield return null;
	}
}
