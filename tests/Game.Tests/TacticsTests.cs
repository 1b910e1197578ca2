using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TacticsTests
    {
        static void Press(Host host, string control)
        {
            VirtualPad.Set(control, 1f);
            host.Run(2);
            VirtualPad.Set(control, 0f);
            host.Run(2);
        }

        [Fact]
        public void TheRightStickSwitchesTheHumanSideToTheNextTacticAndItsPlayersTargets()
        {
            using (var host = new Host())
            {
                Assert.True(host.StartOnePlayerMatch());
                Captain home = Captain.home;
                Tactic before = home.tactic, away = Captain.away.tactic;
                Vector3[] targets = home.team.Select(p => home.GetTacticalPosition(p)).ToArray();
                // Right stick right: SET_PLAY_CHANGE_TO_NEXT_TACTIC.
                Press(host, "J0A3");
                Tactic next = TacticsManager.GetNextTactic(before);
                Assert.NotSame(before, next);
                Assert.Same(next, home.tactic);
                Assert.Same(away, Captain.away.tactic);
                Assert.Contains("HUD tactic home " + next.name, host.log);
                Vector3 point = Ball._.pos;
                // Every player's target is now the new formation's place for him.
                Assert.Contains(home.team, p => (home.GetTacticalPosition(p) - targets[p.spot]).magnitude > 1f);
                Assert.All(home.team.Skip(1), p => Assert.Equal(next.GetTacticalPositionRaw(point, p.spot, !home.playUpwards), home.GetTacticalPositionRaw(p)));
            }
        }

        [Fact]
        public void TheTacticEditorMovesAPlayersPointForTheSelectedArea()
        {
            using (var host = new Host())
            {
                Start.Scenes.tacticEditor = true;
                host.StartFromTheMenus(() => MatchStarter.StartPractice(false));
                Captain home = Captain.home;
                // The human takes the ball onto the pad of area 4 and holds it there: the editor
                // puts the ball on the pad's centre and the outfielders on their places for the area.
                Transform editor = GameObject.Find("TacticEditor").transform;
                Vector3 pad = Global._.MapWorldToGameSpace(editor.Find("4").position);
                Assert.True(host.RunUntil(() =>
                {
                    Host.TakeBallTo(pad);
                    return new Vector2(Ball._.pos.x - pad.x, Ball._.pos.z - pad.z).magnitude < 0.01f
                           && home.team.Skip(1).All(p => (p.pos - home.GetTacticalPositionRaw(p, 4)).magnitude < 0.5f);
                }, 900));
                // The outfielder furthest from the editor's marks, so the cursor can reach him.
                Player chosen = home.team.Skip(1).OrderBy(p => -editor.Cast<Transform>().Min(t => (Global._.MapWorldToGameSpace(t.position) - p.pos).magnitude)).First();
                Vector3 cursor() => Camera.instance.targetPosition;
                // The cursor goes to a player, A takes him, the stick walks him off, A drops him.
                Assert.True(host.RunUntil(() =>
                {
                    Host.Stick(chosen.pos - cursor());
                    return home.joyPlayer == chosen && (chosen.pos - cursor()).magnitude < 1f;
                }, 300));
                Host.Stick(Vector3.zero);
                Vector3 before = home.GetTacticalPositionRaw(chosen, 4);
                Press(host, "C0B0");
                Vector3 across = before.x > 0f ? Vector3.left : Vector3.right;
                Host.Stick(across);
                host.Run(60);
                Host.Stick(Vector3.zero);
                host.Run(10);
                Vector3 dropped = chosen.pos;
                Press(host, "C0B0");
                Assert.True(Vector3.Dot(dropped - before, across) > 5f, "walked from " + before + " to " + dropped);
                Assert.Equal(new Vector3(dropped.x, 0f, dropped.z), home.GetTacticalPositionRaw(chosen, 4));
            }
        }

        [Fact]
        public void InterpolationHalfwayBetweenTwoAreasGivesThePlaceHalfwayBetweenTheirPoints()
        {
            Tactic tactic;
            using (new Host())
                tactic = new Tactic(TacticID.o442, "4-4-2", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "Tactics", "4-4-2.txt")));
            // Areas 4 and 5: the centre and right columns of the second row; their centres are
            // a third of the pitch's width apart.
            float w = Tunables.pitchWidth, l = Tunables.pitchLength;
            Vector3 halfway = new Vector3(w / 3f, 0f, -l / 4f);
            tactic.SetInterpolation(1);
            for (int spot = 1; spot < Tactic.Spots; spot++)
            {
                Vector3 a = tactic.GetTacticalPositionRaw(4, spot, false), b = tactic.GetTacticalPositionRaw(5, spot, false);
                Assert.True((tactic.GetTacticalPosition(halfway, spot, false) - (a + b) / 2f).magnitude < 0.001f);
            }
            // Without interpolation the place is the area's own.
            tactic.SetInterpolation(0);
            Assert.Equal(tactic.GetTacticalPositionRaw(halfway + Vector3.right, 7, false), tactic.GetTacticalPosition(halfway + Vector3.right, 7, false));
        }
    }
}
