/*
 * Runs timed football practice drills as coroutines on a single ProcThread instance. _Base_
 * registers one handler per practice message, and each handler starts the matching drill
 * enumerator with the message's Response callback. Each drill then polls shared game state on
 * every step (Ball._, Master._, Referee._, Captain.home/away and Platform.gameTime) and reports
 * progress through that callback. In this file the callback gets status text, true with each
 * ongoing update and false with the final result, and a number: a pass count, a score, or 1 for
 * success and 0 for failure. Drills that set passiveKeeper, noARPA, practice target objects or
 * hidden panels give OnExit a delegate that puts them back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game {

    public class PracticeModes : ProcThread {
        /// <summary>
        /// Assigned by Initialise. Calling Initialise again replaces it with a fresh instance whose
        /// own _Base_ proc registers the message handlers again.
        /// </summary>
        public static PracticeModes _; // singleton

        /// <summary>
        /// Chooses the parameter set used by _Dribble_: path radius, speed ramp, scoring radius,
        /// score factor, button multiplier and path offset.
        /// </summary>
        public enum DribbleMode {
            Slow,
            Normal,
            CloseControl
        }

        public PracticeModes() {}

        /// <summary>
        /// Creates the singleton and then calls Init on it, so _Base_ is added only after _ has
        /// been assigned.
        /// </summary>
        public static void Initialise()
        {
            _ = new PracticeModes();
            _.Init();
        }

        /// <summary>
        /// Adds the _Base_ message-dispatch proc. Drills are added later by its handlers, not here.
        /// </summary>
        void Init()
        {
            AddProc(_Base_());
        }

        /// <summary>
        /// Counts passes for 30 seconds while the ball stays near the centre spot. The failure
        /// result carries the count reached so far, not 0.
        /// </summary>
        IEnumerable _PassesShort_(OnPitchOptions.Response func)
        {
            yield return initialised;
            float startTime = Platform.gameTime;
            // Snapshot of the player holding the ball at the start, so that this first holder is
            // not counted as a pass.
            Player previousPossessor = Master._.currentPossessor;
            int count = 0;
            // Label shown until the first pass is counted, e.g. "0 passes". After that it is
            // rebuilt only when a LocalizationManager exists.
            string passCount = string.Empty + count + " passes";
            while (Loop()) {
                // The drill area is a 10-unit horizontal circle around the origin with a 2-unit
                // height limit. For example, a ball at (8, 0, 7) has a horizontal distance of
                // about 10.63 and ends the drill.
                if (ExtensionMethods.ZeroY(Ball._.pos).magnitude > 10f ||
                    Ball._.pos.y > 2f) {
                    Referee._.BallPracticeWarning();
                    // Remaining time is 30 minus elapsed, formatted with no decimals. After 12.4 s
                    // elapsed, 17.6 is shown as "18".
                    func((30f - (Platform.gameTime - startTime)).ToString("F0") + "\n" + passCount, false, count);
                    break;
                }
                // A pass counts only when a different player now holds the ball and that same
                // player made the last touch. Regaining the ball by the same holder, or an empty
                // possessor, adds nothing.
                if (Master._.currentPossessor != null &&
                    Master._.currentPossessor != previousPossessor &&
                    Master._.currentPossessor == Referee._.lastTouch) {
                    previousPossessor = Master._.currentPossessor;
                    count++;
                    if (LocalizationManager._ != null) {
                        passCount = LocalizationManager._.GetLocalizedFormatedText("PracticePassesCount", count);
                    }
                    // This condition stays true for every pass counted from the tenth on, so
                    // AwardTrophy is called again on each of those passes.
                    if (count >= 10) {
                        TrophyManager.AwardTrophy(KORTrophy.TenPasses);
                    }
                }
                // Ends at 30 seconds or when a set play starts. The final call passes the real
                // count as the result.
                if (Platform.gameTime - startTime > 30f ||
                    Referee._.setPlayInAction) {
                    func((30f - (Platform.gameTime - startTime)).ToString("F0") + "\n" + passCount, false, count);
                    break;
                }
                // Ongoing updates pass 0 as the number; only the final call carries the count.
                func((30f - (Platform.gameTime - startTime)).ToString("F0") + "\n" + passCount, true, 0);
                yield return null;
            }
        }

        /// <summary>
        /// A single shot from near the centre must score against a passive away keeper within 30
        /// seconds.
        /// </summary>
        IEnumerable _ScoreFromCentre_(OnPitchOptions.Response func)
        {
            // The delegate undoes the passiveKeeper flag that is set after initialised, whichever
            // way the drill ends.
            OnExit(delegate
            {
                Captain.away.passiveKeeper = false;
                return true;
            });
            yield return initialised;
            float startTime = Platform.gameTime;
            // Goals are detected by comparing against this snapshot of the home score, so goals
            // scored before the drill began are ignored.
            int currentScore = Referee._.scoreHome;
            Captain.away.passiveKeeper = true;
            string successStr = "Success";
            string failureStr = "Failed";
            if (LocalizationManager._ != null)
            {
                successStr = LocalizationManager._.GetLocalizedText("PracticeSuccess");
                failureStr = LocalizationManager._.GetLocalizedText("PracticeFailure");
            }
            while (Loop()) {
                // lastShoot is compared with the drill start time, so only a shot taken after the
                // drill began switches to the post-shot phase.
                if (Captain.home.input.lastShoot > startTime) {
                    // Possession is cleared at the moment of the shot, so the shooter holding the
                    // ball does not immediately trip the repossession check below.
                    Master._.ClearPossessor(Master._.currentPossessor);
                    while (Loop()) {
                        if (Referee._.scoreHome > currentScore) {
                            TrophyManager.AwardTrophy(KORTrophy.FirstScore);
                            func(successStr, false, 1);
                            break;
                        }
                        // After the shot, failure comes from any player gaining possession while
                        // being the last toucher, or from a set play starting. Scoring is checked
                        // first, so a goal on the same step wins.
                        if ((Master._.currentPossessor != null &&
                             Referee._.lastTouch == Master._.currentPossessor) ||
                            Referee._.setPlayInAction ) {
                            Referee._.BallPracticeWarning();
                            func(failureStr, false, 0);
                            break;
                        }
                        // Once the shot is taken the post-shot phase has no time check; it ends
                        // only on a goal, a repossession or a set play.
                        func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                        yield return null;
                    }
                    // Leaves the outer loop as well, since the inner loop only breaks once a
                    // result has been reported.
                    break;
                }
                else
                {
                    // Before the shot, the ball must stay within 10 horizontal units of the
                    // origin, with no height limit here.
                    if (ExtensionMethods.ZeroY(Ball._.pos).magnitude > 10f)
                    {
                        func(failureStr, false, 0);
                        Referee._.BallPracticeWarning();
                        break;
                    }
                    // The countdown update is sent before the timeout test, so a timed-out step
                    // briefly sends a running update before the failure.
                    func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                    if (Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Counts passes for 30 seconds using the same rule as _PassesShort_, with no ball-area
        /// limit. Ongoing updates carry the running count.
        /// </summary>
        IEnumerable _ChainedPasses_(OnPitchOptions.Response func)
        {
            yield return initialised;
            float startTime = Platform.gameTime;
            Player previousPossessor = Master._.currentPossessor;
            int count = 0;
            while (Loop()) {
                if (Master._.currentPossessor != null &&
                    Master._.currentPossessor != previousPossessor &&
                    Master._.currentPossessor == Referee._.lastTouch) {
                    previousPossessor = Master._.currentPossessor;
                    count++;
                    // Called again on every counted pass from the twentieth on.
                    if (count >= 20) {
                        TrophyManager.AwardTrophy(KORTrophy.ChainedPasses);
                    }
                }
                if (Platform.gameTime - startTime > 30f ||
                    Referee._.setPlayInAction ) {
                    // The label is built directly from the count, e.g. "5\n12 passes", and is not
                    // localized here.
                    func((30f - (Platform.gameTime - startTime)).ToString("F0") + "\n" + count + " passes", false, count);
                    break;
                }
                func((30f - (Platform.gameTime - startTime)).ToString("F0") + "\n" + count + " passes", true, count);
                yield return null;
            }
        }

        /// <summary>
        /// Lob variant of the centre shot: after the shot, outcomes are judged only once the ball
        /// is more than 10 horizontal units from the origin. A goal with no bounce earns one
        /// trophy; a goal after a bounce earns a different one.
        /// </summary>
        IEnumerable _ScoreLobFromCentre_(OnPitchOptions.Response func)
        {
            OnExit(delegate
            {
                Captain.away.passiveKeeper = false;
                return true;
            });
            yield return initialised;
            float startTime = Platform.gameTime;
            int currentScore = Referee._.scoreHome;
            int currentBounces = 0;
            Captain.away.passiveKeeper = true;
            string successStr = "Success";
            string failureStr = "Failed";
            if (LocalizationManager._ != null)
            {
                successStr = LocalizationManager._.GetLocalizedText("PracticeSuccess");
                failureStr = LocalizationManager._.GetLocalizedText("PracticeFailure");
            }
            // Stays true until a bounce is seen after the shot. It picks which trophy a goal
            // earns.
            bool clean = true;
            while (Loop()) {
                if (Captain.home.input.lastShoot > startTime) {
                    Master._.ClearPossessor(Master._.currentPossessor);
                    // Bounce baseline taken at the moment of the shot. It is not refreshed
                    // afterwards.
                    currentBounces = Ball._.bounceCount;
                    while (Loop()) {
                        // None of the checks inside run while the ball is still within the 10-unit
                        // circle, so a goal or a touch near the centre is only judged once the
                        // ball is outside it.
                        if (ExtensionMethods.ZeroY(Ball._.pos).magnitude > 10f) {
                            if (Referee._.scoreHome > currentScore) {
                                if(clean)
                                {
                                    TrophyManager.AwardTrophy(KORTrophy.ClinicalClean);
                                } else {
                                    TrophyManager.AwardTrophy(KORTrophy.FirstLlobScore);
                                }
                                func(successStr, false, 1);
                                break;
                            }
                            if (Master._.currentPossessor != null &&
                                Referee._.lastTouch == Master._.currentPossessor) {
                                Referee._.BallPracticeWarning();
                                func(failureStr, false, 0);
                                break;
                            }
                            // Because currentBounces is never updated, this branch runs on every
                            // step after the first bounce. Outside the PracLonger exercise, the
                            // ball must therefore stay inside the penalty area and the pitch on
                            // every later step until it scores.
                            if (Ball._.bounceCount > currentBounces) {
                                clean = false;
                                // In the PracLonger exercise, any bounce after the shot and beyond
                                // the 10-unit circle is a failure.
                                if (Configuration.exerciseID == Tutorial.Exercise.PracLonger) {
                                    Referee._.BallPracticeWarning();
                                    func(failureStr, false, 0);
                                    break;
                                } else {
                                    if (!Master.WithinPenaltyArea(Ball._.pos, true) ||
                                        !Master.WithinPitchBounds(Ball._.pos, 0f))
                                    {
                                        Referee._.BallPracticeWarning();
                                        func(failureStr, false, 0);
                                        break;
                                    }
                                }
                            }
                        }
                        func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                        yield return null;
                    }
                    break;
                }
                else
                {
                    if (ExtensionMethods.ZeroY(Ball._.pos).magnitude > 10f)
                    {
                        func(failureStr, false, 0);
                        Referee._.BallPracticeWarning();
                        break;
                    }
                    func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                    if (Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// True only when p is outside the penalty area (the second argument passed as true) and
        /// its z lies beyond pitchLength minus penaltyAreaLength. This is the band level with the
        /// penalty area's depth but outside the area itself, where a cross starts.
        /// </summary>
        bool GoodStartForCross(Vector3 p)
        {
            return !Master.WithinPenaltyArea(p, true) &&
                   p.z > Tunables.pitchLength - Tunables.penaltyAreaLength;
        }

        /// <summary>
        /// A cross from beside the penalty area must be finished by one header (slide false) or one
        /// slide (slide true). Exactly one merged touch, and it must be of the required kind.
        /// </summary>
        IEnumerable _ScoreWithHeaderFromCross_(OnPitchOptions.Response func, bool slide)
        {
            OnExit(delegate
            {
                Captain.away.passiveKeeper = false;
                return true;
            });
            yield return initialised;
            float startTime = Platform.gameTime;
            int currentScore = Referee._.scoreHome;
            int currentBounces = 0;
            // Baselines captured at the shot: currentTouch holds the header or slide counter, and
            // currentTouchCount holds the general touch counter. touches counts merged touches
            // after the ball leaves the crossing band.
            int currentTouch = 0;
            int currentTouchCount = 0;
            float lastCountedTouchTime = 0f;
            int touches = 0;
            string successStr = "Success";
            string failureStr = "Failed";
            if (LocalizationManager._ != null)
            {
                successStr = LocalizationManager._.GetLocalizedText("PracticeSuccess");
                failureStr = LocalizationManager._.GetLocalizedText("PracticeFailure");
            }
            Captain.away.passiveKeeper = true;
            while (Loop()) {
                if (Captain.home.input.lastShoot > startTime) {
                    currentBounces = Ball._.bounceCount;
                    currentTouchCount = Referee._.touchCount;
                    // Snapshot of the counter matching the mode. It is not refreshed, so it tells
                    // whether at least one header or slide has happened since the shot.
                    currentTouch = !slide ? Referee._.headerCount : Referee._.slideCount;
                    while (Loop()) {
                        // All post-shot checks wait until the ball leaves the crossing band
                        // defined by GoodStartForCross.
                        if (!GoodStartForCross(Ball._.pos)) {
                            // A goal counts only after exactly one merged touch. A goal straight
                            // from the cross (0 touches) or after two touches is a failure.
                            if (Referee._.scoreHome > currentScore) {
                                if (touches == 1) {
                                    TrophyManager.AwardTrophy(!slide ? KORTrophy.HeaderScore : KORTrophy.SlideScore);
                                    func(successStr, false, 1);
                                }
                                else
                                {
                                    Referee._.BallPracticeWarning();
                                    func(failureStr, false, 0);
                                }
                                break;
                            }
                            // Touch count changes within 0.5 s of the last counted touch are
                            // merged into that touch. lastCountedTouchTime starts at 0, so the first
                            // touch always counts once game time is past 0.5 s.
                            if (currentTouchCount != Referee._.touchCount &&
                                Platform.gameTime - lastCountedTouchTime > 0.5f) {
                                touches++;
                                lastCountedTouchTime = Platform.gameTime;
                                // On each counted touch, the drill fails if the header or slide
                                // counter has not moved since the shot, or if this is already the
                                // second counted touch. For example, a chest touch followed by a
                                // header fails on the first touch.
                                if ((!slide ? Referee._.headerCount : Referee._.slideCount) == currentTouch ||
                                    touches != 1) {
                                    Referee._.BallPracticeWarning();
                                    func(failureStr, false, 0);
                                    break;
                                }
                            }
                            // Resynced on every step, so a touch change absorbed by the 0.5 s
                            // merge is not seen again on the next step.
                            currentTouchCount = Referee._.touchCount;
                            // Any bounce after the shot fails the header version only. The slide
                            // version allows the ball to be on the ground.
                            if (Ball._.bounceCount > currentBounces &&
                                !slide) {
                                Referee._.BallPracticeWarning();
                                func(failureStr, false, 0);
                                break;
                            }
                        }
                        func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                        yield return null;
                    }
                    break;
                }
                else
                {
                    // Before the cross, the ball has to stay inside the crossing band, or the
                    // drill fails at once.
                    if (!GoodStartForCross(Ball._.pos))
                    {
                        func(failureStr, false, 0);
                        Referee._.BallPracticeWarning();
                        break;
                    }
                    func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                    if (Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Takes the player through placing the ball and taking a set kick. The final result is
        /// always 1 with empty text; this drill has no failure report.
        /// </summary>
        IEnumerable _FreeKickPractice_(OnPitchOptions.Response func)
        {
            yield return initialised;
            string placeBall = "Place Ball";
            string takeKick = "Take Kick";
            if (LocalizationManager._ != null)
            {
                placeBall = LocalizationManager._.GetLocalizedText("PracticePlaceBall");
                takeKick = LocalizationManager._.GetLocalizedText("PracticeTakeKick");
            }
            func(placeBall, true, 0);
            // The placement phase lasts until the referee clears setKickPractice.
            Referee._.StartSetKickPractice();
            while (Loop()) {
                if (!Referee._.setKickPractice) {
                    break;
                }
                yield return null;
            }
            func(takeKick, true, 0);
            // After the 0.5 s pause, the drill ends as soon as setPlayInAction reads false. If the
            // set play is not in action at that moment, the final report is sent immediately.
            yield return _Pause_(0.5f);
            while (Loop()) {
                if (!Referee._.setPlayInAction) {
                    break;
                }
                yield return null;
            }
            func("", false, 1);
        }


        /// <summary>
        /// Scores how closely the ball follows a moving target for 30 seconds. The target speeds up
        /// along a looping path; points build up on each step while the ball is within maxDist of
        /// it.
        /// </summary>
        IEnumerable _Dribble_(OnPitchOptions.Response func, DribbleMode mode)
        {
            // Requires a scene object named PracticePoints with a child PracticeTrackTarget that
            // has a child Quad. GameObject.Find returns null if PracticePoints is absent, and the
            // next member access then throws.
            GameObject go = GameObject.Find("PracticePoints");
            GameObject target = go.transform.Find("PracticeTrackTarget").gameObject;
            // Panels are hidden for every mode, but the exit delegate shows them again only for
            // CloseControl.
            OnPitchTutorial._.ShowPanels(false);
            OnExit(delegate
            {
                if (mode == DribbleMode.CloseControl)
                {
                    OnPitchTutorial._.ShowPanels(true);
                }
                target.SetActive(false);
                return true;
            });
            yield return initialised;
            target.SetActive(true);
            float startTime = Platform.gameTime;
            float t = 0f;
            float score = 0f;
            float radius = 0f;
            float speed = 0f;
            float speedStep = 0f;
            float speedLimit = 0f;
            float frequency = 0f;
            float frequencyStep = 0f;
            float frequencyLimit = 0f;
            float scoreFactor = 1f;
            float maxDist = 0f;
            float strafeFactor = 1f;
            Vector3 offset = Vector3.zero;
            // Only Slow and CloseControl set an offset; Normal keeps the path centred on the
            // origin. An unknown mode leaves radius and maxDist at 0, so the target stays at the
            // origin and never scores.
            switch (mode)
            {
                case DribbleMode.Slow:
                    {
                        radius = 8f;
                        speedStep = 0.01f;
                        speedLimit = 1f;
                        frequency = 1.2f;
                        frequencyStep = 0.0004f;
                        frequencyLimit = 4f;
                        maxDist = 2f;
                        strafeFactor = 0f;
                        scoreFactor = 1.5f;
                        offset = new Vector3(-8f, 0f, 4f);
                        break;
                    }
                case DribbleMode.Normal:
                    {
                        radius = 14f;
                        speedStep = 0.012f;
                        speedLimit = 1f;
                        frequency = 1.2f;
                        frequencyStep = 0.0004f;
                        frequencyLimit = 4f;
                        maxDist = 8f;
                        strafeFactor = 0f;
                        scoreFactor = 3f;
                        break;
                    }
                case DribbleMode.CloseControl:
                    {
                        radius = 8f;
                        speedStep = 0.010f;
                        speedLimit = 1f;
                        frequency = 1.2f;
                        frequencyStep = 0.0004f;
                        frequencyLimit = 4f;
                        maxDist = 1.5f;
                        strafeFactor = 1f;
                        scoreFactor = 1f;
                        offset = new Vector3(8f, 0f, -8f);
                        break;
                    }
                default: break;
            }
            Renderer quadRenderer = target.transform.Find("Quad").GetComponent<Renderer>();
            // Scaled to 2 × maxDist, the diameter of the scoring circle, e.g. 4 for Slow and 16
            // for Normal.
            quadRenderer.gameObject.transform.localScale = Vector3.one * maxDist * 2.0f;
            while (Loop()) {
                // cos/4 ranges over ±0.25, so the alpha swings between 0.5 and 1.0 with a period
                // of 2π/6, about 1.05 s.
                float alphaBias = Mathf.Cos(6f * (Platform.gameTime - startTime)) / 4f; // flash effect
                quadRenderer.material.color = new Color(1f, 1f, 1f, 0.75f + alphaBias);
                // Speed rises by speedStep on each step until it reaches speedLimit. For example,
                // Slow goes from 0 to 1 in about 100 steps.
                if (speed < speedLimit) {
                    speed += speedStep;
                }
                // Path parameter advanced by fixedDeltaTime scaled by the ramping speed, so the
                // target starts nearly still.
                t += Platform.fixedDeltaTime * speed;
                // The x and z use different divisors (3 and 5), so the target traces a looping
                // figure within ±radius of offset. For Slow at t = 0: (sin 0 · 8, 0, cos 0 · 8) +
                // (-8, 0, 4) = (-8, 0, 12).
                var tpos = new Vector3(Mathf.Sin(t * frequency / 3f) * radius, 0f, Mathf.Cos(t * frequency / 5f) * radius) + offset;
                target.transform.position = Global._.MapGameToWorldSpace(tpos);
                // Frequency climbs from 1.2 to 4 in steps of 0.0004, taking 7000 steps. This
                // tightens the loops over time.
                if (frequency < frequencyLimit) {
                    frequency += frequencyStep;
                }
                // The distance is measured against tpos in game space, not against the mapped
                // world position set on the target.
                float dist = Vector3.Distance(Ball._.pos, tpos);
                // Each step inside the circle adds 1.1/(1+dist) × scoreFactor. For Slow at dist 0
                // that is 1.65 points; at dist 1 it is 0.825. Holding button 0 multiplies by
                // strafeFactor, which is 0 for Slow and Normal (no points) and 1 for CloseControl
                // (no change).
                if (dist < maxDist) {
                    if (Captain.home.input.buttons[0].CheckDown()) {
                        score += 1.1f / (1f + dist) * scoreFactor * strafeFactor;
                    } else {
                        score += 1.1f / (1f + dist) * scoreFactor;
                    }
                }
                func((30f - (Platform.gameTime - startTime)).ToString("F0") + ": " + (int)score, true, (int)score);
                if (Platform.gameTime - startTime > 30f ||
                    Referee._.setPlayInAction)
                {
                    break;
                }
                yield return null;
            }
            // The final score is truncated to an int for both the text and the result.
            func(string.Empty + (int)score, false, (int)score);
        }

        /// <summary>
        /// Throws the ball in from 30 units out at eight angles in turn. Points build up on each
        /// step the ball is within 1.5 units of the origin.
        /// </summary>
        IEnumerable _Steal_(OnPitchOptions.Response func)
        {
            GameObject go = GameObject.Find("PracticePoints");
            GameObject target = go.transform.Find("PracticeTrackTarget").gameObject;
            Renderer quadRenderer = target.transform.Find("Quad").GetComponent<Renderer>();
            OnExit(delegate
            {
                target.SetActive(false);
                return true;
            });
            yield return initialised;
            target.SetActive(true);
            // Target placed at the world origin and not rescaled here.
            target.transform.position = Vector3.zero;
            float startTime = Platform.gameTime;
            float angle = 0f;
            float score = 0f;
            bool allDone = false;
            while (Loop())
            {
                // Launch point on a 30-unit circle. angle grows by π/4 per round, so the positions
                // repeat every 8 rounds.
                Vector3 p = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * 30f;
                if (Master._.currentPossessor != null) {
                    // The current holder is made to lose possession before the ball is moved.
                    SendMessage(Master._.currentPossessor, new Messages.LosePossession(), false);
                }
                // The ball starts 4 units up and moves toward the centre at 0.8 × its offset, i.e.
                // 24 units/s horizontally, plus 3 upward and a random offset from Platform.Random.
                Ball._.ForceBallPosition(p + Vector3x.Y * 4f);
                Ball._.SetVelocity(-p * 0.8f + Vector3x.Y * 3f + Platform.Random(-2f, 2f, -1f, 1f, -2f, -2f));
                float start = Platform.gameTime;
                while (Loop()) {
                    float alphaBias = Mathf.Cos(6f * (Platform.gameTime - startTime)) / 4f; // flash effect
                    quadRenderer.material.color = new Color(1f, 1f, 1f, 0.75f + alphaBias);
                    // Leaving the pitch (with margin 1), reaching 30 seconds or a set play sets
                    // allDone, which ends the outer loop as well.
                    if (!Master.WithinPitchBounds(Ball._.pos, 1f) ||
                        Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction) {
                        allDone = true;
                        break;
                    }
                    float d = Ball._.pos.magnitude;
                    // Adds 1.9 on every step the ball is within 1.5 of the origin, so points
                    // depend on the number of steps spent there.
                    if (d < 1.5f) {
                        score += 1.9f;
                    }
                    func((30f - (Platform.gameTime - startTime)).ToString("F0") + ": " + (int)score, true, (int)score);
                    // Each throw lasts at most 4 seconds before the next one is launched.
                    if (Platform.gameTime - start > 4f) {
                        break;
                    }
                    yield return null;
                }
                if (allDone) {
                    break;
                }
                angle += (Mathf.PI / 4f);
                yield return null;
            }
            func(string.Empty + (int)score, false, (int)score);
        }

        /// <summary>
        /// Sends Referee_Go with a callback that clears wait, then yields each step until that
        /// callback has run.
        /// </summary>
        IEnumerable _GoAndWait_()
        {
            yield return initialised;
            bool wait = true;
            SendMessage(Referee._, new Messages.Referee_Go(delegate() { wait = false; }), false);
            while (Loop()) {
                if (!wait) break;
                yield return null;
            }
        }

        /// <summary>
        /// Rolls the ball toward the centre from eight points 12 units out. Each slide made while
        /// the ball is within 10 units of the origin earns 200 points.
        /// </summary>
        IEnumerable _Slide_(OnPitchOptions.Response func)
        {
            OnExit(delegate
            {
                return true;
            });
            yield return initialised;
            float startTime = Platform.gameTime;
            float angle = 0f;
            float score = 0f;
            while (Loop())
            {
                // Ball placed on the ground on a 12-unit circle, then play is stopped, paused for
                // 1 s, and resumed through _GoAndWait_ before the ball is launched.
                Vector3 p = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * 12f;
                Ball._.ForceBallPositionOnGround(p);
                SendMessage(Referee._, new Messages.GameFlow_StopTactical(), false);
                yield return _Pause_(1f);
                yield return _GoAndWait_();
                // Launched toward the centre at 1.3 × its offset, i.e. 15.6 units/s horizontally,
                // with 3 upward.
                Ball._.SetVelocity(-p * 1.3f + Vector3x.Y * 3f);
                float start = Platform.gameTime;
                int slideCount = Referee._.slideCount;
                while (Loop()) {
                    float d = Ball._.pos.magnitude;
                    // Stopped once beyond 15 units from the origin.
                    if (d > 15f) {
                        Ball._.SetVelocity(Vector3.zero); // stop it if it gets too far
                    }
                    // Clamped at 0 because the 30-second limit is only checked between rounds, so
                    // the last round can run past it.
                    float tl = 30f - (Platform.gameTime - startTime);
                    if (tl < 0f) tl = 0f;
                    func(tl.ToString("F0") + ": " + (int)score, true, (int)score);
                    // A rise in the referee's slide counter ends the round. The 200 points count
                    // only if the ball was within 10 units at that step.
                    if (Referee._.slideCount > slideCount) {
                        slideCount = Referee._.slideCount;
                        if (d <= 10f) {
                            score += 200f;
                        }
                        func(tl.ToString("F0") + ": " + (int)score, true, (int)score);
                        yield return _Pause_(0.75f);
                        break;
                    }
                    if (Platform.gameTime - start > 3f) {
                        break;
                    }
                    yield return null;
                }
                // Checked only after a round ends (a slide or 3 seconds), never inside the round.
                if (Platform.gameTime - startTime > 30f ||
                    Referee._.setPlayInAction) {
                    break;
                }
                angle += (Mathf.PI / 4f);
                yield return null;
            }
            func(string.Empty + (int)score, false, (int)score);
        }

        /// <summary>
        /// Same round structure as _Slide_, but scores headers. The ball is launched at 1.1 × its
        /// inward offset plus a random offset from Platform.Random.
        /// </summary>
        IEnumerable _Header_(OnPitchOptions.Response func)
        {
            OnExit(delegate
            {
                return true;
            });
            yield return initialised;
            float startTime = Platform.gameTime;
            float angle = 0f;
            float score = 0f;
            while (Loop())
            {
                Vector3 p = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * 12f;
                if (Master._.currentPossessor != null) {
                    SendMessage(Master._.currentPossessor, new Messages.LosePossession(), false);
                }
                Ball._.ForceBallPositionOnGround(p);
                Ball._.SetVelocity(Vector3.zero);
                SendMessage(Referee._, new Messages.GameFlow_StopTactical(), false);
                // Order here: resume play and wait, pause 1 s, then place the ball again and wait
                // one step before setting velocity, so the launch starts from p.
                yield return _GoAndWait_();
                yield return _Pause_(1f);
                Ball._.ForceBallPositionOnGround(p);
                yield return null;
                Ball._.SetVelocity(-p * 1.1f + Platform.Random(-3f, 3f, 7f, 10f, -3f, -3f));
                float start = Platform.gameTime;
                int headerCount = Referee._.headerCount;
                while (Loop()) {
                    float d = Ball._.pos.magnitude;
                    if (d > 15f) {
                        Ball._.SetVelocity(Vector3.zero); // stop it if it gets too far
                    }
                    float tl = 30f - (Platform.gameTime - startTime);
                    if (tl < 0f) tl = 0f;
                    func(tl.ToString("F0") + ": " + (int)score, true, (int)score);
                    // A rise in the referee's header counter ends the round, earning 200 if the
                    // ball was within 10 units of the origin.
                    if (Referee._.headerCount > headerCount) {
                        headerCount = Referee._.headerCount;
                        if (d <= 10f) {
                            score += 200f;
                        }
                        func(tl.ToString("F0") + ": " + (int)score, true, (int)score);
                        yield return _Pause_(0.75f);
                        break;
                    }
                    if (Platform.gameTime - start > 3f) {
                        break;
                    }
                    yield return null;
                }
                if (Platform.gameTime - startTime > 30f ||
                    Referee._.setPlayInAction) {
                    break;
                }
                angle += (Mathf.PI / 4f);
                yield return null;
            }
            func(string.Empty + (int)score, false, (int)score);
        }
 
        /// <summary>
        /// Shoot from the starting spot into a goal partly blocked by a barrier. A goal counts only
        /// if the ball is moving faster than 17 at the step the score rises.
        /// </summary>
        IEnumerable _Shoot_(OnPitchOptions.Response func, bool shootLow = false)
        {
            GameObject go = GameObject.Find("PracticePoints");
            GameObject target = go.transform.Find("PracticeTrackTarget").gameObject;
            GameObject barrierObj = go.transform.Find("PracticeBarrier").gameObject;
            PracticeBarrier barrier = barrierObj.GetComponentInChildren<PracticeBarrier>(true);
            // The starting ball position is taken before initialised. Before the shot, the ball
            // has to stay within pointRadius (8) of it.
            Vector3 point = Ball._.pos;
            float pointRadius = 8f;
            OnExit(delegate
            {
                Captain.away.passiveKeeper = false;
                target.SetActive(false);
                barrierObj.SetActive(false);
                return true;
            });
            yield return initialised;
            // Without a PracticeBarrier component the drill ends here with no report, after
            // initialised.
            if (barrier == null) {
                yield break;
            }
            barrierObj.SetActive(true);
            target.SetActive(true);
            target.transform.position = Global._.MapGameToWorldSpace(point);
            Renderer quadRenderer = target.transform.Find("Quad").GetComponent<Renderer>();
            quadRenderer.gameObject.transform.localScale = Vector3.one * pointRadius * 2.0f;
            // The barrier is sized to the full goal mouth and placed 0.5 in front of the goal
            // line. Its height centre is goalHeight × 0.83 when shootLow is set, or 0.5 otherwise.
            Vector3 goalSize = new Vector3(Tunables.goalHalfWidth * 2f, Tunables.goalHeight, 0.5f);
            barrier.ScaleToSize(goalSize);
            Vector3 topGoalMouthPos = new Vector3(0f, 0f, Tunables.pitchLength - 0.5f);
            if (shootLow) {
                topGoalMouthPos.y = Tunables.goalHeight * 0.83f;
            } else {
                topGoalMouthPos.y = 0.5f;
            }
            barrier.PlaceAt(topGoalMouthPos);
            float startTime = Platform.gameTime;
            int currentScore = Referee._.scoreHome;
            int currentBounces = 0;
            string successStr = "Success";
            string failureStr = "Failed";
            string tooSlow = "Kick Harder";
            if (LocalizationManager._ != null)
            {
                successStr = LocalizationManager._.GetLocalizedText("PracticeSuccess");
                failureStr = LocalizationManager._.GetLocalizedText("PracticeFailure");
                tooSlow = LocalizationManager._.GetLocalizedText("PracticeKickHarder");
            }
            Captain.away.passiveKeeper = true;
            while (Loop()) {
                // Leaving the circle around the start point fails the drill, whether or not a shot
                // has been taken yet.
                if (Vector3.Distance(point, Ball._.pos) > pointRadius) {
                    Referee._.BallPracticeWarning();
                    func(failureStr, false, 0);
                    break;
                }
                else if (Captain.home.input.lastShoot > startTime) {
                    Master._.ClearPossessor(Master._.currentPossessor);
                    currentBounces = Ball._.bounceCount;
                    while (Loop()) {
                        if (Referee._.scoreHome > currentScore) {
                            // The speed is sampled on the step the home score rises. For example,
                            // a goal registered at speed 16 reports tooSlow with 0.
                            if(Ball._.vel.magnitude > 17f)
                            {
                                UnityEngine.Debug.Log("vel " + Ball._.vel);
                                func(successStr, false, 1);
                            } else {
                                func(tooSlow, false, 0);
                            }
                            break;
                        }
                        if (Master._.currentPossessor != null &&
                            Referee._.lastTouch == Master._.currentPossessor) {
                            Referee._.BallPracticeWarning();
                            func(failureStr, false, 0);
                            break;
                        }
                        // Because the baseline is not refreshed, after the first bounce every
                        // later step requires the ball to be inside the pitch bounds.
                        if (Ball._.bounceCount > currentBounces) {
                            if (!Master.WithinPitchBounds(Ball._.pos, 0f)) {
                                Referee._.BallPracticeWarning();
                                func(failureStr, false, 0);
                                break;
                            }
                        }
                        // The post-shot phase checks only time here, not setPlayInAction.
                        if (Platform.gameTime - startTime > 30f) {
                            Referee._.BallPracticeWarning();
                            func(failureStr, false, 0);
                            break;
                        }
                        func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                        yield return null;
                    }
                    break;
                }
                else
                {
                    // A goal before this drill's shot is a failure.
                    if (Referee._.scoreHome > currentScore)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                    if (Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                    func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                }
                yield return null;
            }
        }


        /// <summary>
        /// Curled-shot variant of _Shoot_ (swerve true, with a smaller start circle of 4) or the
        /// default variant (radius 9). The barrier shape and placement differ, and the success
        /// speed is above 20.
        /// </summary>
        IEnumerable _Effect_(OnPitchOptions.Response func, bool swerve = false)
        {
            GameObject go = GameObject.Find("PracticePoints");
            GameObject target = go.transform.Find("PracticeTrackTarget").gameObject;
            GameObject barrierObj = go.transform.Find("PracticeBarrier").gameObject;
            PracticeBarrier barrier = barrierObj.GetComponentInChildren<PracticeBarrier>(true);
            OnExit(delegate
            {
                Captain.away.passiveKeeper = false;
                target.SetActive(false);
                barrierObj.SetActive(false);
                Captain.home.noARPA = false;
                return true;
            });
            // Start point taken before initialised, like in _Shoot_.
            Vector3 point = Ball._.pos;
            float pointRadius = 9f;
            if (swerve) {
                pointRadius = 4f;
            }
            yield return initialised;
            // Set only after initialised, and cleared by the exit delegate.
            Captain.home.noARPA = true;
            if (barrier == null) {
                yield break;
            }
            barrierObj.SetActive(true);
            target.SetActive(true);
            target.transform.position = Global._.MapGameToWorldSpace(point);
            Renderer quadRenderer = target.transform.Find("Quad").GetComponent<Renderer>();
            quadRenderer.gameObject.transform.localScale = Vector3.one * pointRadius * 2.0f;
            barrier.ScaleToSize(new Vector3(11.287499f, 5.6375003f, 0.41f));
            // In both branches a second ScaleToSize follows the first. Swerve uses a narrow
            // full-height barrier at z 42; otherwise a wide, lower barrier is placed at z 47.
            if (swerve) {
                barrier.ScaleToSize(new Vector3(4.515f, 5.6375003f, 0.41f));
                barrier.PlaceAt(new Vector3(0f, 2.70f, 42f));
            } else {
                barrier.ScaleToSize(new Vector3(11.287499f, 2.255f, 0.41f));
                barrier.PlaceAt(new Vector3(0f, 1.14f, 47f));
            }
            float startTime = Platform.gameTime;
            int currentScore = Referee._.scoreHome;
            int currentBounces = 0;
            string successStr = "Success";
            string failureStr = "Failed";
            string tooSlow = "Kick Harder";
            if (LocalizationManager._ != null)
            {
                successStr = LocalizationManager._.GetLocalizedText("PracticeSuccess");
                failureStr = LocalizationManager._.GetLocalizedText("PracticeFailure");
                tooSlow = LocalizationManager._.GetLocalizedText("PracticeKickHarder");
            }
            Captain.away.passiveKeeper = true;
            while (Loop()) {
                if (Vector3.Distance(point, Ball._.pos) > pointRadius) {
                    Referee._.BallPracticeWarning();
                    func(failureStr, false, 0);
                    break;
                }
                else if (Captain.home.input.lastShoot > startTime) {
                    Master._.ClearPossessor(Master._.currentPossessor);
                    currentBounces = Ball._.bounceCount;
                    while (Loop()) {
                        if (Referee._.scoreHome > currentScore) {
                            // A goal needs ball speed above 20 at the step of scoring; a slower
                            // goal reports tooSlow with 0.
                            if(Ball._.vel.magnitude > 20f)
                            {
                                func(successStr, false, 1);
                            } else {
                                func(tooSlow, false, 0);
                            }
                            break;
                        }
                        if (Master._.currentPossessor != null &&
                            Referee._.lastTouch == Master._.currentPossessor) {
                            Referee._.BallPracticeWarning();
                            func(failureStr, false, 0);
                            break;
                        }
                        if (Ball._.bounceCount > currentBounces) {
                            if (!Master.WithinPitchBounds(Ball._.pos, 0f)) {
                                Referee._.BallPracticeWarning();
                                func(failureStr, false, 0);
                                break;
                            }
                        }
                        if (Platform.gameTime - startTime > 30f) {
                            Referee._.BallPracticeWarning();
                            func(failureStr, false, 0);
                            break;
                        }
                        func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                        yield return null;
                    }
                    break;
                }
                else
                {
                    if (Referee._.scoreHome > currentScore)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                    if (Platform.gameTime - startTime > 30f ||
                        Referee._.setPlayInAction)
                    {
                        Referee._.BallPracticeWarning();
                        func(failureStr, false, 0);
                        break;
                    }
                    func((30f - (Platform.gameTime - startTime)).ToString("F0"), true, 0);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Registers one handler per practice message, then idles. Each handler calls
        /// TerminateSubProc(true) and then AddProc with a new drill built from the message's
        /// infoFunc and any mode flag.
        /// </summary>
        IEnumerable _Base_()
        {
            On(typeof(Messages.Practice_PassesShort), delegate(ProcMessage m)
            {
            	TerminateSubProc(true);
                AddProc(_PassesShort_((m as Messages.Practice_PassesShort).infoFunc));
                return true;
            });

            On(typeof(Messages.Practice_ChainedPasses), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_ChainedPasses_((m as Messages.Practice_ChainedPasses).infoFunc));
                return true;
            });

            On(typeof(Messages.PracticeMode_ScoreFromCentre), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_ScoreFromCentre_((m as Messages.PracticeMode_ScoreFromCentre).infoFunc));
                return true;
            });

            On(typeof(Messages.PracticeMode_ScoreLobFromCentre), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_ScoreLobFromCentre_((m as Messages.PracticeMode_ScoreLobFromCentre).infoFunc));
                return true;
            });

            On(typeof(Messages.PracticeMode_ScoreWithHeaderFromCross), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                // The header and slide cross messages share one drill, told apart by the slide
                // flag.
                AddProc(_ScoreWithHeaderFromCross_((m as Messages.PracticeMode_ScoreWithHeaderFromCross).infoFunc, false));
                return true;
            });

            On(typeof(Messages.PracticeMode_ScoreWithSlideFromCross), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_ScoreWithHeaderFromCross_((m as Messages.PracticeMode_ScoreWithSlideFromCross).infoFunc, true));
                return true;
            });

            On(typeof(Messages.PracticeMode_SetKick), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_FreeKickPractice_((m as Messages.PracticeMode_SetKick).infoFunc));
                return true;
            });


            // SlowDribble, Dribble and CloseBallControl share _Dribble_ and differ only in the
            // DribbleMode passed.
            On(typeof(Messages.PracticeMode_SlowDribble), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Dribble_((m as Messages.PracticeMode_SlowDribble).infoFunc, DribbleMode.Slow));
                return true;
            });
            On(typeof(Messages.PracticeMode_Steal), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Steal_((m as Messages.PracticeMode_Steal).infoFunc));
                return true;
            });
            On(typeof(Messages.PracticeMode_Slide), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Slide_((m as Messages.PracticeMode_Slide).infoFunc));
                return true;
            });
            On(typeof(Messages.PracticeMode_Header), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Header_((m as Messages.PracticeMode_Header).infoFunc));
                return true;
            });
            On(typeof(Messages.PracticeMode_Dribble), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Dribble_((m as Messages.PracticeMode_Dribble).infoFunc, DribbleMode.Normal));
                return true;
            });
            On(typeof(Messages.PracticeMode_CloseBallControl), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Dribble_((m as Messages.PracticeMode_CloseBallControl).infoFunc, DribbleMode.CloseControl));
                return true;
            });
            // The Shoot message carries its own low flag. Swerve and TopSpin both use _Effect_
            // with swerve true or the default false.
            On(typeof(Messages.PracticeMode_Shoot), delegate (ProcMessage m) {
                TerminateSubProc(true);
                Messages.PracticeMode_Shoot m1 = (m as Messages.PracticeMode_Shoot);
                AddProc(_Shoot_(m1.infoFunc, m1.low));
                return true;
            });
            On(typeof(Messages.PracticeMode_Swerve), delegate(ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Effect_((m as Messages.PracticeMode_Swerve).infoFunc, true));
                return true;
            });
            On(typeof(Messages.PracticeMode_TopSpin), delegate (ProcMessage m)
            {
                TerminateSubProc(true);
                AddProc(_Effect_((m as Messages.PracticeMode_TopSpin).infoFunc));
                return true;
            });
            // Handlers are registered before initialised is yielded. After that, the proc idles in
            // _DoNothing_ on every loop pass.
            yield return initialised;
            while (Loop()) {
                yield return _DoNothing_();
            }
        }

        /// <summary>
        /// This is the only member of this class that calls ProcExec, so the owner must call it
        /// once per step to move _Base_ and the active drill forward.
        /// </summary>
        public void StepUpdate()
        {
            ProcExec();
        }
    }
}
