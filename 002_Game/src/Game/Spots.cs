namespace Game {
	/// <summary>Squad spots with a fixed role.</summary>
	public static class Spots {
		public const int Keeper = 0;
	}
}
