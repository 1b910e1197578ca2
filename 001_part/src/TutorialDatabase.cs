/// <summary>
/// The tutorials, one row each: the exercise, its place in the list, the text keys and animated
/// panel it shows, whether it has an on-pitch exercise with the score that completes it, and the
/// tutorials that completing it unlocks.
/// </summary>
public static class TutorialDatabase {
	/// <summary>
	/// One tutorial's row. Its text keys and panel texture are built from the exercise's enum name,
	/// so renaming an Exercise value changes the keys and texture it looks up.
	/// </summary>
	public class TutorialData {
		public Tutorial.Exercise ID;
		public int order;
		public string nameKey;
		public string descriptionKey;
		public string exerciseKey;
		public string panelTexture;
		public int panelSheetFrames;
		public float panelSpeed;
		public bool hasExercise;
		public int completionScore;
		public Tutorial.Exercise[] unlocks;
		public bool startLocked;

		/// <summary>
		/// With no unlocks passed, the params array is empty, not null; FreeKick, Formations and
		/// OfferFriendly rows get an empty array.
		/// </summary>
		public TutorialData(Tutorial.Exercise id, int order, bool hasExercise, int completionScore, bool startLocked, params Tutorial.Exercise[] unlocks) {
			ID = id;
			this.order = order;
			// For Exercise.Pass this gives "TutorialPassName", "TutorialPassDesc",
			// "TutorialPassExercise" and the panel texture "Pass".
			nameKey = "Tutorial" + id + "Name";
			descriptionKey = "Tutorial" + id + "Desc";
			exerciseKey = "Tutorial" + id + "Exercise";
			panelTexture = id.ToString();
			// The constructor cannot set these, so every row has a one-frame panel at speed 1.
			panelSheetFrames = 1;
			panelSpeed = 1f;
			this.hasExercise = hasExercise;
			this.completionScore = completionScore;
			this.startLocked = startLocked;
			this.unlocks = unlocks;
		}
	}

	/// <summary>
	/// Each row's order equals its place in the array (0 to 16). The exercises from Dribbling to
	/// FreeKick form a chain, each unlocking the next. Only Dribbling, Formations and OfferFriendly
	/// start unlocked. ShortPass is the one row with a nonzero completion score (5).
	/// </summary>
	public static readonly TutorialData[] tutorialsData = {
		new TutorialData(Tutorial.Exercise.Dribbling, 0, true, 0, false, Tutorial.Exercise.SlowDribbling),
		new TutorialData(Tutorial.Exercise.SlowDribbling, 1, true, 0, true, Tutorial.Exercise.CloseBallControl),
		new TutorialData(Tutorial.Exercise.CloseBallControl, 2, true, 0, true, Tutorial.Exercise.Pass),
		new TutorialData(Tutorial.Exercise.Pass, 3, true, 0, true, Tutorial.Exercise.ShortPass),
		new TutorialData(Tutorial.Exercise.ShortPass, 4, true, 5, true, Tutorial.Exercise.Shooting),
		new TutorialData(Tutorial.Exercise.Shooting, 5, true, 0, true, Tutorial.Exercise.ShootLow),
		new TutorialData(Tutorial.Exercise.ShootLow, 6, true, 0, true, Tutorial.Exercise.PowerShot),
		new TutorialData(Tutorial.Exercise.PowerShot, 7, true, 0, true, Tutorial.Exercise.Swerve),
		new TutorialData(Tutorial.Exercise.Swerve, 8, true, 0, true, Tutorial.Exercise.TopSpin),
		new TutorialData(Tutorial.Exercise.TopSpin, 9, true, 0, true, Tutorial.Exercise.Cross),
		new TutorialData(Tutorial.Exercise.Cross, 10, true, 0, true, Tutorial.Exercise.Header),
		new TutorialData(Tutorial.Exercise.Header, 11, true, 0, true, Tutorial.Exercise.Steal),
		new TutorialData(Tutorial.Exercise.Steal, 12, true, 0, true, Tutorial.Exercise.Slide),
		new TutorialData(Tutorial.Exercise.Slide, 13, true, 0, true, Tutorial.Exercise.FreeKick),
		new TutorialData(Tutorial.Exercise.FreeKick, 14, true, 0, true),
		new TutorialData(Tutorial.Exercise.Formations, 15, false, 0, false),
		new TutorialData(Tutorial.Exercise.OfferFriendly, 16, false, 0, false),
	};
}
