/*
 * Exercises ProcThread, which runs IEnumerable procs as a stack of coroutines, and a few maths
 * helpers. A proc that yields another IEnumerable waits while that sub-proc runs to its end.
 * Handlers registered with On and OnExit receive messages and termination. _Pause_ waits on
 * Platform.getGameTime, and Loop caps a runaway loop. The remaining tests pin NTSF values, moving
 * averages, and Quat and Vec3 rotation against Unity's Quaternion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        class Ping : ProcMessage { }
        class Pong : ProcMessage { }

        /// <summary>
        /// Each step logs the name and its index, then yields once, so each ProcExec advances one
        /// entry.
        /// </summary>
        static IEnumerable Steps(List<string> log, string name, int n)
        {
            for (int i = 0; i < n; i++) { log.Add(name + i); yield return null; }
        }

        static IEnumerable Parent(List<string> log)
        {
            log.Add("parent start");
            // Yielding an IEnumerable starts it as a sub-proc; the parent's next line runs only
            // after the child ends.
            yield return Steps(log, "child", 2);
            log.Add("parent after child");
        }

        [Fact]
        public void ASubProcRunsToItsEndBeforeTheParentGoesOn()
        {
            var log = new List<string>();
            // The constructor already runs the first steps: "parent start" and "child0" are logged
            // before any ProcExec.
            var thread = new ProcThread(Parent(log));
            Assert.Equal(new[] { "parent start", "child0" }, log);
            thread.ProcExec();
            Assert.Equal(new[] { "parent start", "child0", "child1" }, log);
            thread.ProcExec();
            // The second ProcExec ends the child and resumes the parent in the same call, which
            // then finishes.
            Assert.Equal("parent after child", log[3]);
            Assert.True(thread.finished);
        }

        /// <summary>
        /// Handlers are registered before yielding ProcThread.initialised; the endless loop after
        /// it means only messages and termination add to the log.
        /// </summary>
        IEnumerable Listener(ProcThread t, List<string> log)
        {
            t.On(typeof(Ping), m => { log.Add("ping"); return true; });
            t.OnExit(() => { log.Add("exit"); return true; });
            yield return ProcThread.initialised;
            while (true) yield return null;
        }

        [Fact]
        public void MessagesReachTheirOwnHandlerAndExitHandlersRunOnTermination()
        {
            var log = new List<string>();
            var t = new ProcThread();
            t.AddProc(Listener(t, log));
            // Pong has no handler, so nothing is logged.
            t.SendMessage(t, new Pong());
            Assert.Empty(log);
            t.SendMessage(t, new Ping());
            Assert.Equal(new[] { "ping" }, log);
            // With false, the Ping waits and is handled at the next ProcExec, bringing the count
            // to 2.
            t.SendMessage(t, new Ping(), false);
            Assert.Single(log);
            t.ProcExec();
            Assert.Equal(2, log.Count);
            // Clearing with prejudice removes the listener without running its exit handler.
            t.ClearStackWithPrejudice();
            Assert.Equal(2, log.Count);

            t.AddProc(Listener(t, log));
            t.AddProc(t._DoNothing_());
            // Only the top proc, _DoNothing_, is terminated, so the listener below it keeps its
            // exit handler unrun.
            t.TerminateSubProc();
            Assert.Equal(2, log.Count);
            t.TerminateMyself();
            Assert.Equal("exit", log[2]);
            Assert.True(t.finished);
        }

        [Fact]
        public void PauseResumesAfterItsGameTime()
        {
            float now = 0f;
            // The game clock is a closure over now, set back to null in finally so later tests do
            // not see it.
            Platform.getGameTime = () => now;
            try
            {
                var log = new List<string>();
                var t = new ProcThread();
                t.AddProc(Paused(t, log));
                // now takes 0, 0.25, 0.5 and 0.75, all before the one-second pause ends; setting
                // it to 1 releases the proc.
                for (; now < 0.99f; now += 0.25f) { t.ProcExec(); Assert.Empty(log); }
                now = 1f;
                t.ProcExec();
                Assert.Equal(new[] { "done" }, log);
            }
            finally { Platform.getGameTime = null; }
        }

        static IEnumerable Paused(ProcThread t, List<string> log)
        {
            yield return t._Pause_(1f);
            log.Add("done");
        }

        [Fact]
        public void LoopStopsARunawayLoopAtItsCount()
        {
            int count = 0;
            var t = new ProcThread();
            // AddProc runs Runaway at once: Loop(10) lets ten ticks through and then ends the
            // loop, with no ProcExec needed.
            t.AddProc(Runaway(() => count++));
            Assert.Equal(10, count);
        }

        static IEnumerable Runaway(System.Action tick)
        {
            while (ProcThread.Loop(10)) tick();
            yield break;
        }

        [Fact]
        public void NtsfAndMovingAveragesFollowTheirDefinitions()
        {
            // With k = 0 the curve is the identity, so 0.5 maps to 0.5.
            Assert.Equal(0.5f, NTSF.ntsf(0.5f, 0f), 5);
            // (x - xk) / (k - 2k|x| + 1) at x = 0.5, k = 0.5: 0.25 / 1 = 0.25
            Assert.Equal(0.25f, NTSF.ntsf(0.5f, 0.5f), 5);
            // The curve is odd: -0.5 maps to -0.25.
            Assert.Equal(-0.25f, NTSF.ntsf(-0.5f, 0.5f), 5);
            var curve = new NTSF(0.5f, 2f, 10f);
            Assert.Equal(2.5f, curve.f(1f), 5);
            Assert.Equal(10f, curve.f(5f), 5);

            // A window of four starting at 0: Next(4) is (0+0+0+4)/4 = 1, then Next(8) is
            // (0+0+4+8)/4 = 3.
            var fixedAvg = new MovingAverage_fixed(4, 0f);
            Assert.Equal(1f, fixedAvg.Next(4f), 5);
            Assert.Equal(3f, fixedAvg.Next(8f), 5);
            var clone = fixedAvg.Clone();
            // The clone reads 0 and does not carry fixedAvg's samples; ResetAll then brings
            // fixedAvg itself back to 0.
            Assert.Equal(0f, clone.Get(), 5);
            MovingAverage_Manager.ResetAll();
            Assert.Equal(0f, fixedAvg.Get(), 5);

            // A window of two from zero: (0 + (2, 0, 4)) / 2 = (1, 0, 2).
            var vecAvg = new MovingAverage_Vec3(2, Vector3.zero);
            vecAvg.Next(new Vector3(2f, 0f, 4f));
            Assert.True((Vector3)vecAvg.Get() == new Vector3(1f, 0f, 2f));

            var polar = new MovingAverage_Vec3_Polar(2);
            polar.Next(new Vector3(1f, 0f, 0f));
            Vector3 p = polar.Next(new Vector3(0f, 0f, 1f));
            // The polar average of unit x and unit z is the normalised direction halfway between
            // them.
            Assert.True(p == new Vector3(0.5f, 0f, 0.5f).normalized);
        }

        [Fact]
        public void QuatRotatesAVec3AsTheMatchingQuaternionDoes()
        {
            // A quarter turn about up sends +z to +x; its conjugate undoes it, and LookAt towards
            // +x turns +z the same way.
            Quaternion q = Quaternion.AngleAxis(90f, Vector3.up);
            Vec3 v = new Vec3(0f, 0f, 1f);
            Vector3 r = (Quat)q * v;
            Assert.True(r == q * new Vector3(0f, 0f, 1f));
            Assert.True(r == new Vector3(1f, 0f, 0f));
            Vector3 back = Quat.Conjugate((Quat)q) * (Vec3)r;
            Assert.True(back == new Vector3(0f, 0f, 1f));
            Assert.True((Vector3)(Quat.LookAt(new Vec3(1f, 0f, 0f), Vec3.up) * new Vec3(0f, 0f, 1f)) == new Vector3(1f, 0f, 0f));
        }
    }
}
