using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = System.Diagnostics.Debug;
using DebugTimer = System.Diagnostics.Stopwatch;

using Quaternion = UnityEngine.Quaternion;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace Game {
/// <summary>
/// Runs as a coroutine proc that, once per frame, picks which team-mate the human's stick drives,
/// preferring intercept time and stick direction and resisting rapid switches.
/// </summary>
public class Joysticker : ProcThread {
    Captain captain;

    public float whenLastSwitched;

    public Joysticker(Captain captain) {
        this.captain = captain;
        AddProc(_Joysticker_());
        captain.joysticker = this;
    }

    IEnumerable _Joysticker_() {
        yield return initialised;

        // Round-robin cursor over the team; it starts at 1 and wraps back to 1, so index 0 is
        // never refreshed here.
        int lastInterceptUpdate = 1;
        float whenStickLastCentred = 0;

        while (Loop()) {
            if (captain.input == null) {
                yield return null;
                continue;
            }

            Player bestInterceptor = null;

            // Update the intercept rank
            for (int i = 0; i < 4; ++i) {
                // Only four intercept updates per frame spread the cost over several frames, so
                // ranks can be a few frames stale.
                var player = captain.GetPlayer(lastInterceptUpdate);
                captain.UpdatePlayerIntercept(player);

                if (++lastInterceptUpdate >= captain.team.Length) {
                    lastInterceptUpdate = 1;
                }

                // Reading the rank inside the loop means only the value after the fourth update is
                // used.
                bestInterceptor = captain.GetPlayerByInterceptRank(0, true);

            }

            // With no ranked interceptor nothing is selected or switched this frame.
            if (bestInterceptor == null) {
                yield return null;
                continue;
            }

            if (captain.joyPlayer == null) {
                // Large sentinel so any real time wins; if every player is skipped, best stays
                // null and no one is selected.
                float shortestTime = 1e+08f;
                Player best = null;

                // If we don't have a player selected, 
                // use the simple intercept time to choose someone.
                // This helps cold start and out-of-pitch situations.
                for (Player p = captain.team[1]; p != null; p = p.GetNext()) {
                    // Players that are blocked, busy, not interruptible or have no intercept
                    // (negative time) are never cold-start candidates.
                    if (p.joyBlock ||
                        !p.interruptible ||
                        p.busy ||
                        p.interceptTime < 0) {
                        continue;
                    }

                    // For aerial intercepts the run time to the intercept point is compared, e.g.
                    // 14 units at pace 7 gives 2 s, instead of interceptTime.
                    if (p.interceptFromAir) {
                        float newShortestTime = (p.pos - p.interceptPosition).magnitude / p.pace;

                        if (newShortestTime < shortestTime) {
                            shortestTime = newShortestTime;
                            best = p;
                        }

                    } else if (p.interceptTime < shortestTime) {
                        shortestTime = p.interceptTime;
                        best = p;
                    }
                }
                if (best != null) {
                    captain.SetJoyPlayer(best, true);
                    whenLastSwitched = Platform.gameTime;
                }
                yield return null;
                continue;
            }

            // Update the player we currently have selected
            captain.joyPlayer.InterceptCalculation();

            // Choose the closest AND most on the way player (by default)

            float curScore = ScoreJoystickSelection(captain.joyPlayer);

            // A locked player is never auto-switched, whatever the stick does.
            if (!captain.joyPlayer.joyLock) {
                Vector3 rs = captain.input.stick[0].dir;

                // Below 0.1 the stick counts as centred; the centred timestamp is set once and
                // held until the stick moves.
                if (rs.magnitude < .1f) {
                    if (whenStickLastCentred == 0) {
                        whenStickLastCentred = Platform.gameTime;
                    }


                    // Auto-switch with a centred stick only after it has rested past the
                    // debug-chosen delay, never away from the possessor, and only while the
                    // current player is more than 0.5 s from the ball in XZ.
                    if (bestInterceptor != null
                        && Master._.currentPossessor != captain.joyPlayer
                        && bestInterceptor != captain.joyPlayer
                        && Platform.gameTime - whenStickLastCentred > Debugging.DAFy(.25f, .1f)
                        && captain.joyPlayer.interceptTimeXZ > .5f
                        ) {

                        // The new interceptor must be more than 0.2 s quicker, e.g. 1.0 s against
                        // 1.3 s; a negative current time means no intercept and always switches.
                        if (bestInterceptor.interceptTime < captain.joyPlayer.interceptTime - .2
                            || captain.joyPlayer.interceptTime < 0) {


                            // The old player is cleared before the new one is set, so two players
                            // are never held at once.
                            captain.ClearJoyPlayer(true);
                            captain.SetJoyPlayer(bestInterceptor, true);
                            whenLastSwitched = Platform.gameTime;
                        }
                    }


                }
                else if (rs.magnitude > .9f) {
                    /*
                     * There are complex user expectations from the joystick here
                     * and they do not always agree.
                     * 
                     * 1. Dribble wide of the player, then ring round him and have actiion
                     * 2. Follow a congested pass down the line and have closest feet.
                     *      - [strong] forward bias
                     * 3. Smart through passes bias should be massive.
                     * 4. Being close & keeping change!!
                     * 
                     * Means negative biases...
                     */

                    bool recentlyClicked = (Platform.gameTime - whenLastSwitched < .5f);

                    // Never set true here, so the forward-bias block below always runs.
                    var blockForwardBias = false;
                    bool closeToBall = (captain.joyPlayer.ballDistance < 10f);
                    bool ballSlow = Ball._.vel.ZeroY().magnitude < 17f;

                    bool blockCloseBias = false;

                    // Distance to run is to the intercept point when one exists, otherwise
                    // straight to the ball.
                    var playerDistance = captain.joyPlayer.ballDistance;
                    if (captain.joyPlayer.interceptTime >= 0) {
                        playerDistance = (captain.joyPlayer.interceptPosition - captain.joyPlayer.pos).magnitude;
                    }

                    whenStickLastCentred = 0;
                    // Within 3 units of the ball the current player is always kept.
                    if (captain.joyPlayer.ballDistance >= 3f) {
                        var ballPos = Ball._.pos;
                        if (ballPos.y > 3 && Ball._.vel.ZeroY().magnitude < 15 && captain.joyPlayer.ballDistance < 6) {
                            // high, slow ball close by: keep the current player
                        }
                        else if (Master._.currentPossessor != captain.joyPlayer &&
                                playerDistance < 3f && !captain.joyPlayer.actionInProgress) { // just let the players get on with it and be first to the ball
                        }
                        else if (!blockCloseBias) {

                            if (playerDistance < 12f && Referee._.setPlayInAction) {

                            }
                            else if (captain.joyPlayer.actionInProgress && captain.joyPlayer.ballDistance < 3f) { // other wise we'll be always fighting for players when they have the ball...
                            }
                            else if (rs.magnitude > .1f) {
                                Player best = null;
                                Player idealBest = null;
                                float bestScore = 0;

                                best = captain.team[1];
                                while (best != null) {
                                    // Same exclusions as the cold-start loop, but negative
                                    // intercept times are scored rather than skipped.
                                    if (best.joyBlock || best.busy || !best.interruptible) {
                                        best = best.GetNext();
                                        continue;
                                    }

                                    var score = ScoreJoystickSelection(best);

                                    // Using >= lets later players in the chain win ties, and a
                                    // zero score can still set idealBest.
                                    if (score >= bestScore) {
                                        bestScore = score;
                                        idealBest = best;
                                    }
                                    best = best.GetNext();
                                }


                                // this is the thing that gives us a fundamental resistance to switching.
                                bool permanentResist = captain.joyPlayer.ballDistance < 5 && bestScore < curScore * .6f && Debugging.DAFy();

                                if (!permanentResist) {
                                    // Base threshold: a rival must outscore the current player by
                                    // 5% before any resistance is added.
                                    float otherDivCurJS = 1.05f;
                                    float joyResistance = 0;

                                    // when we don't make a switch we want to bias against switching
                                    var shouldWaitForHighUserQualitySwitch = (idealBest != null && captain.joyPlayer.interceptTime > (idealBest.interceptTime + .75f) && Debugging.DAFy());

                                    if (!blockForwardBias && !captain.joyPlayer.actionInProgress && !shouldWaitForHighUserQualitySwitch && !captain.joyPlayer.busy) {
                                        // user might expect players to change when they have pressed to switch only a moment ago
                                        if (recentlyClicked) {
                                            joyResistance += .2f;
                                        }


                                        if (closeToBall && (Ball._.pos.y < 4)) {
                                            joyResistance += .16f;
                                        }


                                        if (ballSlow) {
                                            // then the user might be loose changing to a player who is closing into the flow but not at dangerous positions...
                                            joyResistance += .05f;

                                        }
                                        if (Ball._.pos.y > 2) {
                                            joyResistance += .05f;
                                        }
                                        if (Master._.currentPossessor == captain.joyPlayer) {

                                            if (Master._.currentPossessor.ballDistance < 3) {
                                                joyResistance += .5f;
                                            }
                                            else {
                                                joyResistance += .2f;
                                            }
                                        }

                                        // new detection of the basics

                                        if ((captain.joyPlayer.joystickerinterceptPosition - captain.joyPlayer.pos).magnitude < 8) {
                                            // Added when the adjusted intercept point is within 8
                                            // units of the player.
                                            joyResistance += Debugging.DAFy(.4f, .3f); // forward biases are much too strong atm compared to low level deterrant values.. :s
                                        }

                                        // A best rival whose intercept lies against the stick (dot
                                        // below -0.5) adds resistance.
                                        if (idealBest != null && idealBest.joystickerInterceptDot < -.5f) {
                                            joyResistance += Debugging.DAFy(.4f, .3f); // forward biases are much too strong atm compared to low level deterrant values.. :s
                                        }
                                        // The current player running against the stick lowers
                                        // resistance, making a switch easier.
                                        if (captain.joyPlayer != null && captain.joyPlayer.joystickerInterceptDot < -.5f && Debugging.DAFy()) {
                                            joyResistance -= .4f;
                                        }

                                        // new experimental block to help accuracy of deciding which player to switch to

                                        if (idealBest != null && (idealBest.interceptTime - captain.joyPlayer.interceptTime > .5f)) {
                                            // Rival slower by more than 0.5 s adds resistance
                                            // scaled over 11 s, e.g. 2.7 s later adds 0.245,
                                            // capped at 1.
                                            var fWB = Mathf.Clamp((idealBest.interceptTime - captain.joyPlayer.interceptTime) / (11f), 0, 1);
                                            joyResistance += fWB;

                                        }


                                        // Closer runs resist more: 0 units adds 1, 4 units adds
                                        // 0.2.
                                        joyResistance += 1f / (playerDistance + 1);




                                        // Total resistance is capped, so the threshold stays
                                        // between 1.05 and at most 2.05.
                                        otherDivCurJS += Mathf.Min(joyResistance, Debugging.DAFy(1f, .6f));
                                    }


                                    if (idealBest != null && bestScore > curScore * otherDivCurJS) {


                                        if (this.captain == Captain.home && ProjectGlobals.Debug.pauseOnJSWitch) {
                                            Pause.SetPause(true);
                                        }


                                        // Possession is released before the switch so the
                                        // deselected player does not keep the ball.
                                        if (Master._.currentPossessor == captain.joyPlayer) {
                                            Master._.ClearPossessor(Master._.currentPossessor);
                                        }

                                        captain.ClearJoyPlayer(true);
                                        captain.SetJoyPlayer(idealBest, true);
                                        whenLastSwitched = Platform.gameTime;
                                    }
                                }


                            }
                        }
                    }

                }
                else {
                    whenStickLastCentred = 0;
                }

            }
            yield return null;
        }
    }


    // Calculates the ideal position for an intercept
    static Vector3 PossessionInterceptLeading(Vector3 P, Vector3 T) {



        // The ratio is not clamped, so distances beyond twice the pitch length push t above 1.
        var t = Mathf.Lerp(.7f, 1f, Vector3.Distance(P, T) / (2 * Tunables.pitchLength));


        return Vector3.Lerp(T, P, t);


    }

    // Determines our automatic selection
    public static float ScoreJoystickSelection(Player player) {
        Captain captain = player.captain;

        var Pw = player.pos;

        var B = Ball._.pos - Pw; // vector from P -> B
        var V = Vector3.zero; // vector of time selection

        var controlStick = player.captain.input.stick[0].dir;

        // Determine if we are intercepting in a spot that is not on the pitch
        // If we aren't see if there is a better player to be switched to
        player.joystickerinterceptPosition = player.interceptPosition;
        // Off-pitch intercept points are pulled back along the ball-to-intercept line to the pitch
        // edge.
        bool onPitch = Master.WithinPitchBounds(player.joystickerinterceptPosition, 0f);

        if (!onPitch) {
            float t = Intersects.RayAABBIntersectInsideOutFlat((Vec3)Ball._.pos, (Vec3)player.interceptPosition, (Vec3)new Vector3(Tunables.pitchWidth, 0.0f, Tunables.pitchLength));
            player.joystickerinterceptPosition = Vector3.Lerp(Ball._.pos, player.interceptPosition, t);
        }

        Player possessingPlayer = player.captain.other.GetPlayerByInterceptRank(0, false);


        if (player.captain.arpaActive && Debugging.DAFy()) {
            //  you might want to be fancier, but at the minute it is only a temp measure to stop problems with multiple players getting chana
        }
        else {
            if (possessingPlayer != null) {
                if (Master._.currentPossessor == possessingPlayer) {
                }

                // If an opponent reaches the ball first on the pitch, the target becomes a point
                // between that intercept and their goal, leading the chase.
                if (Master.WithinPitchBounds(possessingPlayer.interceptPosition, 0f) && possessingPlayer.interceptTime < player.interceptTime) {
                    if (possessingPlayer.interceptTime < .2f || (!Debugging.DAFy())) {
                        player.joystickerinterceptPosition = PossessionInterceptLeading(possessingPlayer.interceptPosition, player.captain.other.targetGoalPosition);
                    }
                }
            }

        }

        var M = player.joystickerinterceptPosition - player.pos;

        // A stick below 0.1 leaves V zero, so both direction dots are 0.
        if (controlStick.magnitude > .1f) {
            V = controlStick.normalized;
        }


        float pace = player.pace;

        float J = B.magnitude;



        float At = 0;
        float Bt;


        // No intercept scores as a 10 s run.
        Bt = (player.interceptTime >= 0) ? (M.magnitude / pace) : 10;

        float futurePlayerDistance = Bt;

        float bD = Vector3.Dot(B.normalized, V); // right diretion forward or back

        float rD = Vector3.Dot(M.normalized, V);
        // Stored for the switching rules to read.
        player.joystickerInterceptDot = rD;

        // set debug flags:
        if (captain.joyPlayer == player) {
            // These shared show flags end up reflecting only the last player scored.
            Tunables._.joysticker.A.show = true;
            Tunables._.joysticker.B.show = true;
            Tunables._.joysticker.C.show = true;
            Tunables._.joysticker.D.show = true;
        }
        else {
            Tunables._.joysticker.A.show = false;
            Tunables._.joysticker.B.show = false;
            Tunables._.joysticker.C.show = false;
            Tunables._.joysticker.D.show = false;
        }

        var T1 = Tunables._.joysticker.ADAF.f(J);
        var T2 = Tunables._.joysticker.B.f(Bt);
        // Constant 1 keeps the third factor neutral.
        var T3 = 1;
        var T4 = !Debugging.DAFy() ? Tunables._.joysticker.DDAF.f(rD) : Tunables._.joysticker.D.f(rD);

        return T1 * T2 * T3 * T4;
    }

    /// <summary>
    /// Per-frame, per-player key/value log for inspecting joystick choices; it grows without
    /// pruning.
    /// </summary>
    public new class Debug {
        // debug stuff to make it easy to view what JS does

        public static Dictionary<int, Dictionary<Player, Dictionary<string, string>>> log = new Dictionary<int, Dictionary<Player, Dictionary<string, string>>>();
        public static Dictionary<Player, int> mostRecent = new Dictionary<Player, int>();

        public static void Log(int frame, Player p, string k, string s) {
            Dictionary<string, string> d;
            Dictionary<Player, Dictionary<string, string>> dd;

            if (!log.ContainsKey(frame)) {
                dd = new Dictionary<Player, Dictionary<string, string>>();
                log.Add(frame, dd);
            }
            else {
                dd = log[frame];
            }

            if (!dd.ContainsKey(p)) {
                d = new Dictionary<string, string>();
                dd.Add(p, d);
            }
            else {
                d = dd[p];
            }
            d[k] = s;

            mostRecent[p] = frame;
        }

        public static string GetLastLog(Player p, string k) {


            // Any missing player, frame or key returns "-" instead of throwing.
            try {

                var f = mostRecent[p];
                var dd = log[f][p];
                return dd[k];
            }
            catch {
                return "-";
            }


        }

        public static int GetLastFrameUpdate(Player p) {


            try {

                return mostRecent[p];
            }
            catch {
                // 0 means the player was never logged.
                return 0;
            }


        }
    }
}
}
