using System;

/// <summary>
/// Picks the colours two teams wear so that they can be told apart. The home side wears its main
/// colours. The away side changes to its alternative colours when its main kit clashes with the
/// home kit: the same main colour, or a main colour that the other kit's rule excludes (TeamColors).
/// The HUD colours follow the kits, unless the two would show the same HUD colour.
/// </summary>
public static class KitClashTester {
	public static void GetTeamsColors(TeamDatabase.Team home, TeamDatabase.Team away,
		out ColorScheme homeScheme, out ColorID homeColor, out ColorScheme awayScheme, out ColorID awayColor,
		out ColorScheme homeKitScheme, out ColorID homeKitColor, out ColorScheme awayKitScheme, out ColorID awayKitColor) {
		homeKitScheme = ColorScheme.Main;
		homeKitColor = home.mainColor;
		bool clash = Clash(home.mainColor, away.mainColor);
		awayKitScheme = clash ? ColorScheme.Alternative : ColorScheme.Main;
		awayKitColor = clash ? away.altColor : away.mainColor;

		homeScheme = homeKitScheme;
		homeColor = homeKitColor;
		awayScheme = awayKitScheme;
		awayColor = awayKitColor;
		if (DataManager.GetTeamHUDColor(homeColor) == DataManager.GetTeamHUDColor(awayColor)) {
			awayScheme = clash ? ColorScheme.Main : ColorScheme.Alternative;
			awayColor = clash ? away.mainColor : away.altColor;
		}
	}

	/// <summary>Whether two kits would be mistaken for each other.</summary>
	public static bool Clash(ColorID a, ColorID b) {
		TeamColors.ColorRule ra = Rule(a), rb = Rule(b);
		if (ra == null || rb == null) return a == b;
		return Same(ra.mainColor, rb.mainColor) || Same(ra.excludeColor, rb.mainColor) || Same(rb.excludeColor, ra.mainColor);
	}

	static bool Same(string x, string y) {
		return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
	}

	static TeamColors.ColorRule Rule(ColorID id) {
		foreach (var rule in TeamColors.data)
			if (rule != null && rule.ID == id) return rule;
		return null;
	}
}
