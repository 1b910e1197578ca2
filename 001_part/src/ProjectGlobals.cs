/// <summary>Flags shared across the game.</summary>
public static class ProjectGlobals {
	/// <summary>Switches for debugging the match.</summary>
	public static class Debug {
		public static bool pauseOnJSWitch;
		public static bool disableKeeperGrab;
		public static bool recalibrate;
		public static int keeperMoveToSolutionFrame;
		public static float keeperMoveToSolutionDistance;
	}

	public static class Input {
		/// <summary>Set while a netplay match is being set up, when the pads must not act.</summary>
		public static bool inputIgnored;
	}

	public static class MenuMaster {
		/// <summary>Set while the menus must not take input (a save or a transition is under way).</summary>
		public static bool inputLocked;
	}
}
