using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// The tutorial progress as a new run of the game loads it.
        static TutorialManager FreshProgress()
        {
            typeof(TutorialManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            SaveSystem.Init();
            TutorialManager.Init();
            return TutorialManager._;
        }

        static Tutorial.Status Status(Tutorial.Exercise e) => TutorialManager._.GetTutorial(e).status;

        /// Completes the chain from Dribbling to Pass, which unlocks ShortPass (target score 5).
        static void UnlockShortPass(TutorialManager tutorials)
        {
            foreach (var e in new[] { Tutorial.Exercise.Dribbling, Tutorial.Exercise.SlowDribbling, Tutorial.Exercise.CloseBallControl, Tutorial.Exercise.Pass })
                Assert.True(tutorials.UpdateExerciseScore(e, 1));
        }

        [Fact]
        public void ReachingTheTargetScoreCompletesATutorialAndUnlocksTheNext()
        {
            using (new Host())
            {
                TutorialManager tutorials = FreshProgress();
                Assert.True(tutorials.GetTutorial(Tutorial.Exercise.SlowDribbling).locked);
                UnlockShortPass(tutorials);
                Assert.Equal(Tutorial.Status.Completed, Status(Tutorial.Exercise.Dribbling));
                Assert.False(tutorials.GetTutorial(Tutorial.Exercise.ShortPass).locked);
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
                tutorials.UpdateExerciseScore(Tutorial.Exercise.ShortPass, 4);
                Assert.Equal(Tutorial.Status.PracticedWithScore, Status(Tutorial.Exercise.ShortPass));
                Assert.True(tutorials.GetTutorial(Tutorial.Exercise.Shooting).locked);
                // A locked tutorial takes no score.
                Assert.False(tutorials.UpdateExerciseScore(Tutorial.Exercise.Shooting, 9));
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
                var saved = System.Array.ConvertAll(TutorialManager.allExercisesID, e => (Status(e), tutorials.GetTutorial(e).score, tutorials.GetTutorial(e).locked));
                Assert.True(TutorialManager.Save());
                tutorials = FreshProgress();
                Assert.Equal(saved, System.Array.ConvertAll(TutorialManager.allExercisesID, e => (Status(e), tutorials.GetTutorial(e).score, tutorials.GetTutorial(e).locked)));
            }
        }
    }
}
