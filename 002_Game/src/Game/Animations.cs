namespace Game {
	/// <summary>Animations the code plays by their place in the animation database (UAnimData.mDB.anims).</summary>
	public static class Animations {
		public enum StaticAnims {
			CATCH = 0,
			CATCH_LOW = 1
		}
	}
}
