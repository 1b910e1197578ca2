/*
 * Tests of tutorial progress. FreshProgress clears the manager singleton and runs the same init a
 * new run of the game would, so each test starts from loaded progress. UnlockShortPass completes
 * the first four exercises in order, because a locked exercise refuses scores. The score tests
 * check the target threshold and unlocking, the save test checks that progress survives a save and
 * a fresh load, and the in-game tests drive the pad in practice scenes started from the menus.
 */
using StandIn;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// The tutorial progress as a new run of the game loads it.
        static TutorialManager FreshProgress()
        {
            // Clearing the private static instance makes Init build a new manager instead of
            // keeping the old one.
            typeof(TutorialManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            SaveSystem.Init();
            TutorialManager.Init();
            return TutorialManager._;
        }

        /// <summary>
        /// Goes through the current `TutorialManager._`, which is the new instance after
        /// FreshProgress.
        /// </summary>
        static Tutorial.Status Status(Tutorial.Exercise e) => TutorialManager._.GetTutorial(e).status;

        /// Completes the chain from Dribbling to Pass, which unlocks ShortPass (target score 5).
        static void UnlockShortPass(TutorialManager tutorials)
        {
            // Order matters: each exercise only unlocks once the previous one is done, and each
            // score must be accepted.
            foreach (var e in new[] { Tutorial.Exercise.Dribbling, Tutorial.Exercise.SlowDribbling, Tutorial.Exercise.CloseBallControl, Tutorial.Exercise.Pass })
                Assert.True(tutorials.UpdateExerciseScore(e, 1));
        }

        [Fact]
        public void ReachingTheTargetScoreCompletesATutorialAndUnlocksTheNext()
        {
            using (new Host())
            {
                TutorialManager tutorials = FreshProgress();
                // Before the chain runs, the second exercise is still locked.
                Assert.True(tutorials.GetTutorial(Tutorial.Exercise.SlowDribbling).locked);
                UnlockShortPass(tutorials);
                Assert.Equal(Tutorial.Status.Completed, Status(Tutorial.Exercise.Dribbling));
                Assert.False(tutorials.GetTutorial(Tutorial.Exercise.ShortPass).locked);
                // A score of 5 meets the target, giving CompletedWithScore and unlocking Shooting.
                Assert.True(tutorials.UpdateExerciseScore(Tutorial.Exercise.ShortPass, 5));
                Assert.Equal(Tutorial.Status.CompletedWithScore, Status(Tutorial.Exercise.ShortPass));
                Assert.False(tutorials.GetTutorial(Tutorial.Exercise.Shooting).locked);
            }
        }

        [Fact]
        public void AScoreBelowTheTargetDoesNotComplete()
        {
            using (new Host())
            {
                TutorialManager tutorials = FreshProgress();
                UnlockShortPass(tutorials);
                // A score of 4, one below the target, only counts as practice, so Shooting stays
                // locked.
                tutorials.UpdateExerciseScore(Tutorial.Exercise.ShortPass, 4);
                Assert.Equal(Tutorial.Status.PracticedWithScore, Status(Tutorial.Exercise.ShortPass));
                Assert.True(tutorials.GetTutorial(Tutorial.Exercise.Shooting).locked);
                // A locked tutorial takes no score.
                Assert.False(tutorials.UpdateExerciseScore(Tutorial.Exercise.Shooting, 9));
            }
        }

        /// The human, standing just off the ball, walks up to it and stops there.
        static void WalkOntoTheBall(Host host, float x, float upwards, int frames)
        {
            // Both axes are set on the next frame and reset `frames` later. (0.447, 0.894) has a
            // length of about 1; the vertical axis is negated, so up is negative there.
            VirtualPad.At(Engine.frame + 1, "J0A0", x);
            VirtualPad.At(Engine.frame + 1, "J0A1", -upwards);
            VirtualPad.At(Engine.frame + 1 + frames, "J0A0", 0f);
            VirtualPad.At(Engine.frame + 1 + frames, "J0A1", 0f);
            // Runs exactly through the reset frame, `Engine.frame + 1 + frames`.
            host.Run(frames + 1);
        }

        [Fact]
        public void TheDribblingExerciseOnItsPadCompletesTheTutorial()
        {
            using (var host = new Host())
            {
                host.StartFromTheMenus(() => MatchStarter.StartTutorialPractice(Tutorial.Exercise.Dribbling));
                WalkOntoTheBall(host, 0.447f, 0.894f, 8);
                // Up to 2400 frames (40 s). The `<` check relies on Completed and the statuses
                // after it being ordered last.
                for (int i = 0; i < 2400 && Status(Tutorial.Exercise.Dribbling) < Tutorial.Status.Completed; i++) host.Run(1);
                Assert.Equal(Tutorial.Status.Completed, Status(Tutorial.Exercise.Dribbling));
                Assert.False(TutorialManager._.GetTutorial(Tutorial.Exercise.SlowDribbling).locked);
                Assert.Contains("Show called with type tutorialResult", host.log);
            }
        }

        [Fact]
        public void OnTheFreePracticePitchAPadStartsItsDrill()
        {
            using (var host = new Host())
            {
                host.StartFromTheMenus(() => MatchStarter.StartPractice(false));
                // The human takes the ball onto the short passes pad, below the centre spot, and
                // stays there: the stick points at the ball, then at the pad, then rests.
                UnityEngine.Vector3 pad = new UnityEngine.Vector3(0f, 0f, -6f);
                // Up to 600 frames, stopping at the first commentary line.
                for (int i = 0; i < 600 && !host.log.Exists(l => l.StartsWith("HUD commentary: ")); i++)
                {
                    Host.TakeBallTo(pad);
                    host.Run(1);
                }
                Assert.Contains(host.log, l => l.StartsWith("HUD commentary: ") && l.EndsWith(" passes"));
            }
        }

        [Fact]
        public void WithDebugPadsTheHomeGoalPadScoresAHomeGoal()
        {
            using (var host = new Host())
            {
                Start.Scenes.debugPads = true;
                host.StartFromTheMenus(() => MatchStarter.StartPractice(false));
                // The human takes the ball onto the home-goal pad and holds it there a second.
                UnityEngine.Vector3 pad = new UnityEngine.Vector3(30f, 0f, -12f);
                // Up to 900 frames to reach the pad and score.
                Assert.True(host.RunUntil(() =>
                {
                    Host.TakeBallTo(pad);
                    return host.log.Exists(l => l.StartsWith("HUD goal "));
                }, 900));
                Assert.Equal(1, Referee._.scoreHome);
                Assert.Contains(host.log, l => l.StartsWith("HUD goal home, ") && l.EndsWith("home 1 - 0 away"));
            }
        }

        [Fact]
        public void SavedProgressLoadsBackTheSame()
        {
            using (new Host())
            {
                TutorialManager tutorials = FreshProgress();
                UnlockShortPass(tutorials);
                tutorials.UpdateExerciseScore(Tutorial.Exercise.ShortPass, 3);
                // Takes a snapshot of status, score and lock for every exercise.
                var saved = System.Array.ConvertAll(TutorialManager.allExercisesID, e => (Status(e), tutorials.GetTutorial(e).score, tutorials.GetTutorial(e).locked));
                Assert.True(TutorialManager.Save());
                // The in-memory manager is discarded, so matching values must have come back from
                // the save.
                tutorials = FreshProgress();
                Assert.Equal(saved, System.Array.ConvertAll(TutorialManager.allExercisesID, e => (Status(e), tutorials.GetTutorial(e).score, tutorials.GetTutorial(e).locked)));
            }
        }
    }
}
