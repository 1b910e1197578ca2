/*
 * Holds a fixed table of 61 sides, 60 national teams plus CustomTeam, each with display text, a
 * three-letter code, outfield and keeper colors, asset names for kits, sprites, flags, crowds and
 * pitch markers, eight ratings between 0 and 1 and a tactic string. The TeamID enum names the
 * rows, and TeamDatabase.data stores them so that each row's position equals the integer value of
 * the ID it holds, from Austria at 0 to CustomTeam at 60. Because of that shared numbering, the
 * enum order and the array order must always change together. The array is filled once by its
 * static initializer, before the field is first used. It and its Team objects stay public and
 * writable, so a change made through any reference is seen by every later reader.
 */
using UnityEngine;

/// <summary>
/// Names one row of TeamDatabase.data. Apart from Unknown, each member's integer value is its row
/// index, which is how 60 countries plus CustomTeam fill exactly the 61 slots the array declares.
/// Members after Unknown get their values implicitly by counting up from -1. Inserting, removing or
/// reordering a name therefore shifts every later value, and the table must get the same change.
/// Unknown's -1 lies outside 0 to 60, so using it as an array index would throw
/// IndexOutOfRangeException; test for it before any lookup by value.
/// </summary>
public enum TeamID
{
	/// <summary>
	/// No team chosen; outside the table.
	/// </summary>
	Unknown = -1,
	/// <summary>
	/// Gets 0 implicitly, one more than Unknown's -1, which is why the table's first row is Austria
	/// and why no number is needed on any member below.
	/// </summary>
	Austria,
	/// <summary>
	/// Value 1. The matching row has 0 for pace, stamina, aggression, resilience, passing and
	/// tackling, so zero is a legal rating, not a sign of a missing entry.
	/// </summary>
	Albania,
	Belgium,
	/// <summary>
	/// Value 3. Its display name is shortened to "Czech Rep.", and its asset stem is
	/// "czech_republic" everywhere except the crowd textures, which use "czech-republic".
	/// </summary>
	CzechRepublic,
	Croatia,
	England,
	France,
	/// <summary>
	/// Value 7, so data[7] is the Germany row. That row holds 1.0 for pace, stamina, aggression,
	/// passing and shooting, the top of the 0 to 1 range the table keeps.
	/// </summary>
	Germany,
	Hungary,
	Iceland,
	Italy,
	/// <summary>
	/// Value 11. Its row rates shooting at exactly 0 and keeping at about .058, and its crowd
	/// textures use the hyphenated stem "northern-ireland".
	/// </summary>
	NorthernIreland,
	Poland,
	Portugal,
	/// <summary>
	/// Value 14. The row shows "Rep. Of Ireland" with code "IRL", and its assets drop the "of":
	/// kits use "republic_ireland" and crowds use "republic-ireland".
	/// </summary>
	RepublicOfIreland,
	Romania,
	Russia,
	Slovakia,
	/// <summary>
	/// Value 18. Its row gives 1.0 to both tackling and keeping.
	/// </summary>
	Spain,
	Sweden,
	Switzerland,
	Turkey,
	Ukraine,
	/// <summary>
	/// Value 23, the last of the 24 rows, Austria through Wales, that set pitch-marker names and
	/// their own stamina, aggression, resilience and average ratings.
	/// </summary>
	Wales,
	/// <summary>
	/// Value 24. This row and every later one leave all four pitchMarker fields unset, so they are
	/// null. These rows also store exactly .50 for stamina, aggression, resilience and average,
	/// whatever the other ratings are.
	/// </summary>
	Argentina,
	Bolivia,
	Brazil,
	Chile,
	Colombia,
	/// <summary>
	/// Value 29. Its row is one of three, with Andorra and Finland, that use the "532" tactic.
	/// </summary>
	CostaRica,
	Ecuador,
	Guatemala,
	Honduras,
	Jamaica,
	Mexico,
	Panama,
	Paraguay,
	Peru,
	/// <summary>
	/// Value 38, with code "SKN". Its kit stem "st_kitts_and_nevis" differs from its flag stem
	/// "saint_kitts_and_nevis", so the flag name can't be built from the kit name.
	/// </summary>
	StKittsAndNevis,
	/// <summary>
	/// Value 39. The display name is cut to "Trin. &amp; Tobago", while the asset stems spell out
	/// "trinidad_and_tobago", or "trinidad-and-tobago" for crowds.
	/// </summary>
	TrinidadAndTobago,
	Uruguay,
	/// <summary>
	/// Value 41. Here the display name and the country code are the same text, "USA".
	/// </summary>
	USA,
	Venezuela,
	/// <summary>
	/// Value 43. Its row rates pace, shooting and keeping at exactly 0.
	/// </summary>
	Andorra,
	Armenia,
	Azerbaijan,
	Belarus,
	Denmark,
	Estonia,
	Finland,
	/// <summary>
	/// Value 50. Its row has 0 for pace, shooting, tackling and keeping, and .25 for passing.
	/// </summary>
	Gibraltar,
	Greece,
	Israel,
	Luxembourg,
	Netherlands,
	Norway,
	/// <summary>
	/// Value 56. The matching row takes its altColor from the ColorID keeper range, KEEPER1, rather
	/// than an outfield color.
	/// </summary>
	Scotland,
	/// <summary>
	/// Value 57. Its row uses one number, .23, for pace, passing, shooting, tackling and keeping.
	/// </summary>
	Canada,
	/// <summary>
	/// Value 58. Like Canada's row, this row repeats one value, .20, across pace, passing,
	/// shooting, tackling and keeping.
	/// </summary>
	Australia,
	/// <summary>
	/// Value 59, the last country. A member added right here would push CustomTeam from 60 to 61,
	/// so its row would have to move down one place as well and the array length would have to grow
	/// to 62.
	/// </summary>
	NewZealand,
	/// <summary>
	/// The neutral side whose ratings online and tutorial matches use, so that both sides start
	/// equal.
	/// </summary>
	CustomTeam
}

/// <summary>
/// Static holder for the team table. Its only members are the nested Team type and the data array,
/// and it keeps no per-instance state.
/// </summary>
public class TeamDatabase
{
	/// <summary>
	/// One row of the table: plain public fields set through object initializers, with no
	/// constructor logic or checks. Any field an entry leaves out keeps its default, null for
	/// strings and 0 for floats. Rows are shared references held by data, so editing a field
	/// through one reference changes it for every holder.
	/// </summary>
	public class Team
	{
		/// <summary>
		/// Must be the TeamID whose integer value equals this row's index in data. The table
		/// depends on that match, and nothing checks it, so a misplaced row keeps a correct ID
		/// while index lookups return the wrong side.
		/// </summary>
		public TeamID ID;
		
		/// <summary>
		/// Display text, which may be shortened or spaced differently from the enum name ("Czech
		/// Rep.", "St Kitts &amp; Nevis", "NewZealand"). It can't be rebuilt from the ID or used to
		/// find one.
		/// </summary>
		public string name;
		/// <summary>
		/// Three capital letters in every row, and the 61 rows use 61 different codes, with "CUS"
		/// for CustomTeam, so a code picks out a single row as well as the ID does.
		/// </summary>
		public string countryCode; // FIFA code
		
		/// <summary>
		/// Outfield color from ColorID. The table mixes single values such as RED with paired ones
		/// such as WHITE_BLACK, and both kinds appear as main and as alternate colors.
		/// </summary>
		public ColorID mainColor;
		/// <summary>
		/// Second outfield color. In every row it is a different ColorID from mainColor.
		/// </summary>
		public ColorID altColor;
		
		/// <summary>
		/// In the table, keeper colors follow the keeper kit strings below: Austria's KEEPER8 and
		/// KEEPER6 go with "keeper8" and "keeper6". Change a color and its kit name together, or
		/// they stop naming the same keeper outfit.
		/// </summary>
		public ColorID keeperMainColor;
		/// <summary>
		/// The table uses only KEEPER1 to KEEPER8 for the two keeper colors, and in each row they
		/// are two different numbers.
		/// </summary>
		public ColorID keeperAltColor;
		
		/// <summary>
		/// Asset name made of the side's lower-case stem, words joined by underscores, plus
		/// "_home". In the table it matches kitSpriteHome letter for letter, for example
		/// "czech_republic_home".
		/// </summary>
		public string playerKitHome;
		/// <summary>
		/// Same stem as playerKitHome, ending in "_away" instead of "_home".
		/// </summary>
		public string playerKitAway;
		/// <summary>
		/// Keeper kits are numbered outfits shared between sides, not named per side. "keeper4",
		/// for instance, serves Belgium, Croatia, Germany and several others.
		/// </summary>
		public string keeperKitHome;
		/// <summary>
		/// Numbered like keeperKitHome and, in each row, different from it.
		/// </summary>
		public string keeperKitAway;
		
		/// <summary>
		/// A separate field from playerKitHome even though the table gives both the same text, so
		/// one side's sprite and kit names can be changed apart without touching the other.
		/// </summary>
		public string kitSpriteHome;
		/// <summary>
		/// Same text as playerKitAway in the table; like the home pair, it can be changed on its
		/// own.
		/// </summary>
		public string kitSpriteAway;
		
		/// <summary>
		/// Base flag name, usually the same stem as the kits. St Kitts &amp; Nevis is the
		/// exception, using "saint_kitts_and_nevis" against its "st_kitts_and_nevis" kits.
		/// </summary>
		public string flagTexture;
		/// <summary>
		/// Every row sets this to flagTexture plus "_static", so "austria" becomes
		/// "austria_static". A new row needs both names, since nothing here derives one from the
		/// other.
		/// </summary>
		public string flagTextureVita;
		
		/// <summary>
		/// Multi-word stems are joined with hyphens here instead of the underscores used for the
		/// other asset names: "czech-republic_home", "new-zealand_home", "costa-rica_home".
		/// One-word stems look the same either way.
		/// </summary>
		public string crowdTextureHome;
		/// <summary>
		/// Same hyphen rule as crowdTextureHome, ending in "_away".
		/// </summary>
		public string crowdTextureAway;
		
		/// <summary>
		/// Set only in the 24 rows from Austria to Wales, as stem plus "_home1". The rows from
		/// Argentina through CustomTeam omit it, so it holds null there and readers must handle
		/// null.
		/// </summary>
		public string pitchMarkerHome;
		/// <summary>
		/// Same stem ending in "_home2" wherever pitchMarkerHome is set, and null in the same rows
		/// where that field is null.
		/// </summary>
		public string pitchMarkerHomeSelected;
		
		/// <summary>
		/// Stem plus "_away1" in the first 24 rows, null from Argentina onward, matching the home
		/// markers row for row.
		/// </summary>
		public string pitchMarkerAway;
		/// <summary>
		/// Stem plus "_away2" in the same 24 rows; null wherever pitchMarkerAway is null.
		/// </summary>
		public string pitchMarkerAwaySelected;

		/// <summary>
		/// Every rating in the table lies between 0 and 1 inclusive. Pace, for example, runs from 0
		/// (Albania, Andorra, Gibraltar) to 1.0 (Germany).
		/// </summary>
		public float ta_pace;
		/// <summary>
		/// From Argentina onward every row, CustomTeam included, holds exactly .50 here. Only the
		/// first 24 rows give stamina a value of their own, from about .13 (Hungary, Romania) to
		/// 1.0 (Germany).
		/// </summary>
		public float ta_stamina;
		/// <summary>
		/// Same split as stamina: its own value in the first 24 rows, from about .011 (Wales) to
		/// 1.0 (Germany), and exactly .50 in every later row.
		/// </summary>
		public float ta_aggression;
		/// <summary>
		/// Its own value in the first 24 rows, from about .062 (Slovakia) to 1.0 (France), and
		/// exactly .50 from Argentina onward.
		/// </summary>
		public float ta_resilience;
		/// <summary>
		/// Varies in every row, unlike the four fixed .50 fields. Values run from 0 (Albania) to
		/// 1.0, and some carry three decimals, such as Wales's .448.
		/// </summary>
		public float ta_passing;
		/// <summary>
		/// Varies in every row, from 0 (Northern Ireland, Andorra, Gibraltar) to 1.0 (Germany).
		/// </summary>
		public float ta_shooting;
		/// <summary>
		/// Varies in every row, from 0 (Albania, Hungary, Bolivia, Gibraltar) to 1.0 (Spain,
		/// Brazil).
		/// </summary>
		public float ta_tackling;
		/// <summary>
		/// Varies in every row, from 0 (Slovakia, Andorra, Estonia, Gibraltar, Luxembourg) to 1.0
		/// (Spain).
		/// </summary>
		public float ta_keeping;
		/// <summary>
		/// Stored, not worked out: nothing here derives it from the eight other ratings, so
		/// changing one of them leaves this value as it was. From Argentina onward it stays .50
		/// even where the others are far above, as in Brazil's row with passing and tackling at
		/// 1.0.
		/// </summary>
		public float ta_average;

		/// <summary>
		/// Held as a digit string, not a number. The table uses four values, "442", "433", "424"
		/// and "532", and in each the digits add up to 10; "532" gives 5 + 3 + 2.
		/// </summary>
		public string tactic;
	}
	
	/// <summary>
	/// The length is fixed at 61, and C# refuses to compile if the initializer holds more or fewer
	/// elements. Adding a TeamID therefore means raising this count and putting the row at the
	/// position equal to the new value. Lookup by ID is plain indexing: data[(int)TeamID.Germany]
	/// is data[7]. The field is static, public and writable, so any code can swap the array or edit
	/// its rows.
	/// </summary>
	public static Team[] data = new Team[61]
	{
		new Team()
		{
			// Row 0, matching Austria's implicit value. From here on, each row's position must
			// equal (int)ID, so moving one row out of place makes index lookups return the wrong
			// side while its ID field still names the right one.
			ID = TeamID.Austria,
			
			name = "Austria",
			countryCode = "AUT",
			
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE_BLACK,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER6,
			
			playerKitHome = "austria_home",
			playerKitAway = "austria_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper6",
			
			kitSpriteHome = "austria_home",
			kitSpriteAway = "austria_away",
			
			flagTexture = "austria",
			flagTextureVita = "austria_static",
			
			crowdTextureHome = "austria_home",
			crowdTextureAway = "austria_away",
			
			pitchMarkerHome = "austria_home1",
			pitchMarkerHomeSelected = "austria_home2",
			
			pitchMarkerAway = "austria_away1",
			pitchMarkerAwaySelected = "austria_away2",
			
			ta_pace = .39795917f,
			ta_stamina = .45454547f,
			ta_aggression = .47191012f,
			ta_resilience = .2345679f,
			ta_passing = .11f,
			ta_shooting = .14864865f,
			ta_tackling = .33846155f,
			ta_keeping = .2753623f,
			ta_average = .25408635f,
			
			tactic = "442"
		},
		
		new Team()
		{
			ID = TeamID.Albania,
			
			name = "Albania",
			countryCode = "ALB",
			mainColor = ColorID.BLACK,
			altColor = ColorID.RED_BLACK,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER4,
			
			playerKitHome = "albania_home",
			playerKitAway = "albania_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper4",
			
			kitSpriteHome = "albania_home",
			kitSpriteAway = "albania_away",
			
			flagTexture = "albania",
			flagTextureVita = "albania_static",
			
			crowdTextureHome = "albania_home",
			crowdTextureAway = "albania_away",
			
			pitchMarkerHome = "albania_home1",
			pitchMarkerHomeSelected = "albania_home2",
			
			pitchMarkerAway = "albania_away1",
			pitchMarkerAwaySelected = "albania_away2",
			
			ta_pace = 0,
			ta_stamina = 0,
			ta_aggression = 0,
			ta_resilience = 0,
			ta_passing = 0,
			ta_shooting = .10810811f,
			ta_tackling = 0,
			ta_keeping = .49275362f,
			ta_average = .120172344f,

			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Belgium,
			
			name = "Belgium",
			countryCode = "BEL",
			mainColor = ColorID.BLACK_RED,
			altColor = ColorID.RED,

			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "belgium_home",
			playerKitAway = "belgium_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "belgium_home",
			kitSpriteAway = "belgium_away",
			
			flagTexture = "belgium",
			flagTextureVita = "belgium_static",
			
			crowdTextureHome = "belgium_home",
			crowdTextureAway = "belgium_away",
			
			pitchMarkerHome = "belgium_home1",
			pitchMarkerHomeSelected = "belgium_home2",
			
			pitchMarkerAway = "belgium_away1",
			pitchMarkerAwaySelected = "belgium_away2",
			
			ta_pace = .41836736f,
			ta_stamina = .42857143f,
			ta_aggression = .37078652f,
			ta_resilience = .24691358f,
			ta_passing = .46f,
			ta_shooting = .44594595f,
			ta_tackling = .30769232f,
			ta_keeping = .85507244f,
			ta_average = .4974156f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.CzechRepublic,
			
			name = "Czech Rep.",
			countryCode = "CZE",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE,

			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "czech_republic_home",
			playerKitAway = "czech_republic_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "czech_republic_home",
			kitSpriteAway = "czech_republic_away",
			
			flagTexture = "czech_republic",
			flagTextureVita = "czech_republic_static",
			
			crowdTextureHome = "czech-republic_home",
			crowdTextureAway = "czech-republic_away",
			
			pitchMarkerHome = "czech_republic_home1",
			pitchMarkerHomeSelected = "czech_republic_home2",
			
			pitchMarkerAway = "czech_republic_away1",
			pitchMarkerAwaySelected = "czech_republic_away2",
			
			ta_pace = .37755102f,
			ta_stamina = .2987013f,
			ta_aggression = .3258427f,
			ta_resilience = .19753087f,
			ta_passing = .36f,
			ta_shooting = .2027027f,
			ta_tackling = .61538464f,
			ta_keeping = .6376812f,
			ta_average = .4386639f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Croatia,
			
			name = "Croatia",
			countryCode = "CRO",
			mainColor = ColorID.RED_WHITE,
			altColor = ColorID.BLUE_BLACK,

			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "croatia_home",
			playerKitAway = "croatia_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "croatia_home",
			kitSpriteAway = "croatia_away",
			
			flagTexture = "croatia",
			flagTextureVita = "croatia_static",
			
			crowdTextureHome = "croatia_home",
			crowdTextureAway = "croatia_away",
			
			pitchMarkerHome = "croatia_home1",
			pitchMarkerHomeSelected = "croatia_home2",
			
			pitchMarkerAway = "croatia_away1",
			pitchMarkerAwaySelected = "croatia_away2",
			
			ta_pace = .48979592f,
			ta_stamina = .6103896f,
			ta_aggression = .53932583f,
			ta_resilience = .38271606f,
			ta_passing = .6f,
			ta_shooting = .43243244f,
			ta_tackling = .5846154f,
			ta_keeping = .85507244f,
			ta_average = .59238327f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.England,
			
			name = "England",
			countryCode = "ENG",
			mainColor = ColorID.WHITE,
			altColor = ColorID.RED,

			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER6,
			
			playerKitHome = "england_home",
			playerKitAway = "england_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper6",
			
			kitSpriteHome = "england_home",
			kitSpriteAway = "england_away",
			
			flagTexture = "england",
			flagTextureVita = "england_static",
			
			crowdTextureHome = "england_home",
			crowdTextureAway = "england_away",
			
			pitchMarkerHome = "england_home1",
			pitchMarkerHomeSelected = "england_home2",
			
			pitchMarkerAway = "england_away1",
			pitchMarkerAwaySelected = "england_away2",
			
			ta_pace = .6632653f,
			ta_stamina = .5974026f,
			ta_aggression = .5955056f,
			ta_resilience = .33333334f,
			ta_passing = .48f,
			ta_shooting = .5810811f,
			ta_tackling = .61538464f,
			ta_keeping = .92753625f,
			ta_average = .65345347f,

			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.France,
			
			name = "France",
			countryCode = "FRA",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.GREY,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "france_home",
			playerKitAway = "france_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "france_home",
			kitSpriteAway = "france_away",
			
			flagTexture = "france",
			flagTextureVita = "france_static",
			
			crowdTextureHome = "france_home",
			crowdTextureAway = "france_away",
			
			pitchMarkerHome = "france_home1",
			pitchMarkerHomeSelected = "france_home2",
			
			pitchMarkerAway = "france_away1",
			pitchMarkerAwaySelected = "france_away2",
			
			ta_pace = .93877554f,
			ta_stamina = .8961039f,
			ta_aggression = .5303371f,
			ta_resilience = 1.0f,
			ta_passing = .7f,
			ta_shooting = .43243244f,
			ta_tackling = .73846155f,
			ta_keeping = .76811594f,
			ta_average = .7155571f,

			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Germany,
			
			name = "Germany",
			countryCode = "GER",
			mainColor = ColorID.WHITE_BLACK,
			altColor = ColorID.GREEN_WHITE,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "germany_home",
			playerKitAway = "germany_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "germany_home",
			kitSpriteAway = "germany_away",
			
			flagTexture = "germany",
			flagTextureVita = "germany_static",
			
			crowdTextureHome = "germany_home",
			crowdTextureAway = "germany_away",
			
			pitchMarkerHome = "germany_home1",
			pitchMarkerHomeSelected = "germany_home2",
			
			pitchMarkerAway = "germany_away1",
			pitchMarkerAwaySelected = "germany_away2",
			
			ta_pace = 1.0f,
			ta_stamina = 1.0f,
			ta_aggression = 1.0f,
			ta_resilience = .7407407f,
			ta_passing = 1.0f,
			ta_shooting = 1.0f,
			ta_tackling = .84615386f,
			ta_keeping = .92753625f,
			ta_average = .954738f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Hungary,
			
			name = "Hungary",
			countryCode = "HUN",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "hungary_home",
			playerKitAway = "hungary_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "hungary_home",
			kitSpriteAway = "hungary_away",
			
			flagTexture = "hungary",
			flagTextureVita = "hungary_static",
			
			crowdTextureHome = "hungary_home",
			crowdTextureAway = "hungary_away",
			
			pitchMarkerHome = "hungary_home1",
			pitchMarkerHomeSelected = "hungary_home2",
			
			pitchMarkerAway = "hungary_away1",
			pitchMarkerAwaySelected = "hungary_away2",
			
			ta_pace = .36734694f,
			ta_stamina = .12987013f,
			ta_aggression = .25842696f,
			ta_resilience = .7037037f,
			ta_passing = .27f,
			ta_shooting = .16216215f,
			ta_tackling = 0,
			ta_keeping = .13043478f,
			ta_average = .18598878f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Iceland,
			
			name = "Iceland",
			countryCode = "ISL",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "iceland_home",
			playerKitAway = "iceland_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "iceland_home",
			kitSpriteAway = "iceland_away",
			
			flagTexture = "iceland",
			flagTextureVita = "iceland_static",
			
			crowdTextureHome = "iceland_home",
			crowdTextureAway = "iceland_away",
			
			pitchMarkerHome = "iceland_home1",
			pitchMarkerHomeSelected = "iceland_home2",
			
			pitchMarkerAway = "iceland_away1",
			pitchMarkerAwaySelected = "iceland_away2",
			
			ta_pace = .13265306f,
			ta_stamina = .36363637f,
			ta_aggression = .24719101f,
			ta_resilience = .13580246f,
			ta_passing = .08f,
			ta_shooting = .013513514f,
			ta_tackling = .13846155f,
			ta_keeping = .14855072f,
			ta_average = .10263577f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Italy,
			
			name = "Italy",
			countryCode = "ITA",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.WHITE_BLUE,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER7,
			
			playerKitHome = "italy_home",
			playerKitAway = "italy_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper7",
			
			kitSpriteHome = "italy_home",
			kitSpriteAway = "italy_away",
			
			flagTexture = "italy",
			flagTextureVita = "italy_static",
			
			crowdTextureHome = "italy_home",
			crowdTextureAway = "italy_away",
			
			pitchMarkerHome = "italy_home1",
			pitchMarkerHomeSelected = "italy_home2",
			
			pitchMarkerAway = "italy_away1",
			pitchMarkerAwaySelected = "italy_away2",
			
			ta_pace = .4387755f,
			ta_stamina = .2857143f,
			ta_aggression = .42696628f,
			ta_resilience = .19753087f,
			ta_passing = .5f,
			ta_shooting = .5f,
			ta_tackling = .36923078f,
			ta_keeping = .92753625f,
			ta_average = .54710853f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.NorthernIreland,
			
			name = "Northern Ireland",
			countryCode = "NIR",
			mainColor = ColorID.GREEN_WHITE,
			altColor = ColorID.WHITE_GREEN,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "northern_ireland_home",
			playerKitAway = "northern_ireland_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "northern_ireland_home",
			kitSpriteAway = "northern_ireland_away",
			
			flagTexture = "northern_ireland",
			flagTextureVita = "northern_ireland_static",
			
			crowdTextureHome = "northern-ireland_home",
			crowdTextureAway = "northern-ireland_away",
			
			pitchMarkerHome = "northern_ireland_home1",
			pitchMarkerHomeSelected = "northern_ireland_home2",
			
			pitchMarkerAway = "northern_ireland_away1",
			pitchMarkerAwaySelected = "northern_ireland_away2",
			
			ta_pace = .30612245f,
			ta_stamina = .27272728f,
			ta_aggression = .42696628f,
			ta_resilience = .24691358f,
			ta_passing = .22f,
			ta_shooting = 0,
			ta_tackling = .2769231f,
			ta_keeping = .057971016f,
			ta_average = .1722033f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Poland,
			
			name = "Poland",
			countryCode = "POL",
			mainColor = ColorID.WHITE_RED,
			altColor = ColorID.RED,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER7,
			
			playerKitHome = "poland_home",
			playerKitAway = "poland_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper7",
			
			kitSpriteHome = "poland_home",
			kitSpriteAway = "poland_away",
			
			flagTexture = "poland",
			flagTextureVita = "poland_static",
			
			crowdTextureHome = "poland_home",
			crowdTextureAway = "poland_away",
			
			pitchMarkerHome = "poland_home1",
			pitchMarkerHomeSelected = "poland_home2",
			
			pitchMarkerAway = "poland_away1",
			pitchMarkerAwaySelected = "poland_away2",
			
			ta_pace = .21428572f,
			ta_stamina = .35064936f,
			ta_aggression = .53932583f,
			ta_resilience = .086419754f,
			ta_passing = .24f,
			ta_shooting = .0945946f,
			ta_tackling = .47692308f,
			ta_keeping = .4746377f,
			ta_average = .30008823f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Portugal,
			
			name = "Portugal",
			countryCode = "POR",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE_BLUE,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER4,
			
			playerKitHome = "portugal_home",
			playerKitAway = "portugal_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper4",
			
			kitSpriteHome = "portugal_home",
			kitSpriteAway = "portugal_away",
			
			flagTexture = "portugal",
			flagTextureVita = "portugal_static",
			
			crowdTextureHome = "portugal_home",
			crowdTextureAway = "portugal_away",
			
			pitchMarkerHome = "portugal_home1",
			pitchMarkerHomeSelected = "portugal_home2",
			
			pitchMarkerAway = "portugal_away1",
			pitchMarkerAwaySelected = "portugal_away2",
			
			ta_pace = .59183675f,
			ta_stamina = .4935065f,
			ta_aggression = .6292135f,
			ta_resilience = .39506173f,
			ta_passing = .65f,
			ta_shooting = .14864865f,
			ta_tackling = .43076923f,
			ta_keeping = .42028984f,
			ta_average = .44830889f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.RepublicOfIreland,
			
			name = "Rep. Of Ireland",
			countryCode = "IRL",
			mainColor = ColorID.GREEN,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER7,
			
			playerKitHome = "republic_ireland_home",
			playerKitAway = "republic_ireland_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper7",
			
			kitSpriteHome = "republic_ireland_home",
			kitSpriteAway = "republic_ireland_away",
			
			flagTexture = "republic_ireland",
			flagTextureVita = "republic_ireland_static",
			
			crowdTextureHome = "republic-ireland_home",
			crowdTextureAway = "republic-ireland_away",
			
			pitchMarkerHome = "republic_ireland_home1",
			pitchMarkerHomeSelected = "republic_ireland_home2",
			
			pitchMarkerAway = "republic_ireland_away1",
			pitchMarkerAwaySelected = "republic_ireland_away2",
			
			ta_pace = .24489796f,
			ta_stamina = .5714286f,
			ta_aggression = .49438202f,
			ta_resilience = .45679012f,
			ta_passing = .35f,
			ta_shooting = .16216215f,
			ta_tackling = .33846155f,
			ta_keeping = .3478261f,
			ta_average = .28866956f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Romania,
			
			name = "Romania",
			countryCode = "ROU",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.RED_BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER4,
			
			playerKitHome = "romania_home",
			playerKitAway = "romania_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper4",
			
			kitSpriteHome = "romania_home",
			kitSpriteAway = "romania_away",
			
			flagTexture = "romania",
			flagTextureVita = "romania_static",
			
			crowdTextureHome = "romania_home",
			crowdTextureAway = "romania_away",
			
			pitchMarkerHome = "romania_home1",
			pitchMarkerHomeSelected = "romania_home2",
			
			pitchMarkerAway = "romania_away1",
			pitchMarkerAwaySelected = "romania_away2",
			
			ta_pace = .2244898f,
			ta_stamina = .12987013f,
			ta_aggression = .40449437f,
			ta_resilience = .12345679f,
			ta_passing = .16f,
			ta_shooting = .27027026f,
			ta_tackling = .18461539f,
			ta_keeping = .49275362f,
			ta_average = .26642582f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Russia,
			
			name = "Russia",
			countryCode = "RUS",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE_RED,
			
			keeperMainColor = ColorID.KEEPER3,
			keeperAltColor = ColorID.KEEPER4,
			
			playerKitHome = "russia_home",
			playerKitAway = "russia_away",
			
			keeperKitHome = "keeper3",
			keeperKitAway = "keeper4",
			
			kitSpriteHome = "russia_home",
			kitSpriteAway = "russia_away",
			
			flagTexture = "russia",
			flagTextureVita = "russia_static",
			
			crowdTextureHome = "russia_home",
			crowdTextureAway = "russia_away",
			
			pitchMarkerHome = "russia_home1",
			pitchMarkerHomeSelected = "russia_home2",
			
			pitchMarkerAway = "russia_away1",
			pitchMarkerAwaySelected = "russia_away2",
			
			ta_pace = .53061223f,
			ta_stamina = .5064935f,
			ta_aggression = .43820226f,
			ta_resilience = .67901236f,
			ta_passing = .475f,
			ta_shooting = .054054055f,
			ta_tackling = .15384616f,
			ta_keeping = .2753623f,
			ta_average = .29777494f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Slovakia,
			
			name = "Slovakia",
			countryCode = "SVK",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLUE_BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "slovakia_home",
			playerKitAway = "slovakia_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "slovakia_home",
			kitSpriteAway = "slovakia_away",
			
			flagTexture = "slovakia",
			flagTextureVita = "slovakia_static",
			
			crowdTextureHome = "slovakia_home",
			crowdTextureAway = "slovakia_away",
			
			pitchMarkerHome = "slovakia_home1",
			pitchMarkerHomeSelected = "slovakia_home2",
			
			pitchMarkerAway = "slovakia_away1",
			pitchMarkerAwaySelected = "slovakia_away2",
			
			ta_pace = .071428575f,
			ta_stamina = .3116883f,
			ta_aggression = .30337077f,
			ta_resilience = .061728396f,
			ta_passing = .02f,
			ta_shooting = .0945946f,
			ta_tackling = .44615385f,
			ta_keeping = 0,
			ta_average = .1264354f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Spain,
			
			name = "Spain",
			countryCode = "ESP",
			mainColor = ColorID.RED_BLUE,
			altColor = ColorID.BLACK,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "spain_home",
			playerKitAway = "spain_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "spain_home",
			kitSpriteAway = "spain_away",
			
			flagTexture = "spain",
			flagTextureVita = "spain_static",
			
			crowdTextureHome = "spain_home",
			crowdTextureAway = "spain_away",
			
			pitchMarkerHome = "spain_home1",
			pitchMarkerHomeSelected = "spain_home2",
			
			pitchMarkerAway = "spain_away1",
			pitchMarkerAwaySelected = "spain_away2",
			
			ta_pace = .67346936f,
			ta_stamina = .6103896f,
			ta_aggression = .74157304f,
			ta_resilience = .34567901f,
			ta_passing = .95f,
			ta_shooting = .7702703f,
			ta_tackling = 1.0f,
			ta_keeping = 1.0f,
			ta_average = .87874794f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Sweden,
			
			name = "Sweden",
			countryCode = "SWE",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "sweden_home",
			playerKitAway = "sweden_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "sweden_home",
			kitSpriteAway = "sweden_away",
			
			flagTexture = "sweden",
			flagTextureVita = "sweden_static",
			
			crowdTextureHome = "sweden_home",
			crowdTextureAway = "sweden_away",
			
			pitchMarkerHome = "sweden_home1",
			pitchMarkerHomeSelected = "sweden_home2",
			
			pitchMarkerAway = "sweden_away1",
			pitchMarkerAwaySelected = "sweden_away2",
			
			ta_pace = .1122449f,
			ta_stamina = .25974026f,
			ta_aggression = .30337077f,
			ta_resilience = .28395063f,
			ta_passing = .24f,
			ta_shooting = .23243243f,
			ta_tackling = .24615385f,
			ta_keeping = .20289855f,
			ta_average = .20674595f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Switzerland,
			
			name = "Switzerland",
			countryCode = "SUI",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE_RED,
			
			keeperMainColor = ColorID.KEEPER7,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "switzerland_home",
			playerKitAway = "switzerland_away",
			
			keeperKitHome = "keeper7",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "switzerland_home",
			kitSpriteAway = "switzerland_away",
			
			flagTexture = "switzerland",
			flagTextureVita = "switzerland_static",
			
			crowdTextureHome = "switzerland_home",
			crowdTextureAway = "switzerland_away",
			
			pitchMarkerHome = "switzerland_home1",
			pitchMarkerHomeSelected = "switzerland_home2",
			
			pitchMarkerAway = "switzerland_away1",
			pitchMarkerAwaySelected = "switzerland_away2",
			
			ta_pace = .6530612f,
			ta_stamina = .7012987f,
			ta_aggression = .5955056f,
			ta_resilience = .50617284f,
			ta_passing = .58f,
			ta_shooting = .36486486f,
			ta_tackling = .4923077f,
			ta_keeping = .5652174f,
			ta_average = .53109026f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Turkey,
			
			name = "Turkey",
			countryCode = "TUR",
			mainColor = ColorID.WHITE,
			altColor = ColorID.RED,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "turkey_home",
			playerKitAway = "turkey_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "turkey_home",
			kitSpriteAway = "turkey_away",
			
			flagTexture = "turkey",
			flagTextureVita = "turkey_static",
			
			crowdTextureHome = "turkey_home",
			crowdTextureAway = "turkey_away",
			
			pitchMarkerHome = "turkey_home1",
			pitchMarkerHomeSelected = "turkey_home2",
			
			pitchMarkerAway = "turkey_away1",
			pitchMarkerAwaySelected = "turkey_away2",
			
			ta_pace = .43061224f,
			ta_stamina = .42857143f,
			ta_aggression = .58426964f,
			ta_resilience = .13580246f,
			ta_passing = .37f,
			ta_shooting = .21621622f,
			ta_tackling = .41538462f,
			ta_keeping = .2753623f,
			ta_average = .34151506f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Ukraine,
			
			name = "Ukraine",
			countryCode = "UKR",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.BLUE_BLACK,
			
			keeperMainColor = ColorID.KEEPER5,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "ukraine_home",
			playerKitAway = "ukraine_away",
			
			keeperKitHome = "keeper5",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "ukraine_home",
			kitSpriteAway = "ukraine_away",
			
			flagTexture = "ukraine",
			flagTextureVita = "ukraine_static",
			
			crowdTextureHome = "ukraine_home",
			crowdTextureAway = "ukraine_away",
			
			pitchMarkerHome = "ukraine_home1",
			pitchMarkerHomeSelected = "ukraine_home2",
			
			pitchMarkerAway = "ukraine_away1",
			pitchMarkerAwaySelected = "ukraine_away2",
			
			ta_pace = .29591838f,
			ta_stamina = .45454547f,
			ta_aggression = .80898875f,
			ta_resilience = .5308642f,
			ta_passing = .21f,
			ta_shooting = .08108108f,
			ta_tackling = .5692308f,
			ta_keeping = .3478261f,
			ta_average = .30081126f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Wales,
			
			name = "Wales",
			countryCode = "WAL",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "wales_home",
			playerKitAway = "wales_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "wales_home",
			kitSpriteAway = "wales_away",
			
			flagTexture = "wales",
			flagTextureVita = "wales_static",
			
			crowdTextureHome = "wales_home",
			crowdTextureAway = "wales_away",
			
			pitchMarkerHome = "wales_home1",
			pitchMarkerHomeSelected = "wales_home2",
			
			pitchMarkerAway = "wales_away1",
			pitchMarkerAwaySelected = "wales_away2",
			
			ta_pace = .52040815f,
			ta_stamina = .5584416f,
			ta_aggression = .011235955f,
			ta_resilience = .28395063f,
			ta_passing = .448f,
			ta_shooting = .17567568f,
			ta_tackling = .33384615f,
			ta_keeping = .057971016f,
			ta_average = .3071802f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Argentina,
			
			name = "Argentina",
			countryCode = "ARG",
			mainColor = ColorID.WHITE_BLUE,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER6,
			
			playerKitHome = "argentina_home",
			playerKitAway = "argentina_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper6",
			
			kitSpriteHome = "argentina_home",
			kitSpriteAway = "argentina_away",
			
			flagTexture = "argentina",
			flagTextureVita = "argentina_static",
			
			crowdTextureHome = "argentina_home",
			crowdTextureAway = "argentina_away",
			
			ta_pace = .92f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = 1.0f,
			ta_shooting = .97f,
			ta_tackling = .94f,
			ta_keeping = .91f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Bolivia,
			
			name = "Bolivia",
			countryCode = "BOL",
			mainColor = ColorID.GREEN_RED,
			altColor = ColorID.RED_GREEN,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "bolivia_home",
			playerKitAway = "bolivia_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "bolivia_home",
			kitSpriteAway = "bolivia_away",
			
			flagTexture = "bolivia",
			flagTextureVita = "bolivia_static",
			
			crowdTextureHome = "bolivia_home",
			crowdTextureAway = "bolivia_away",
			
			ta_pace = .05f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .25f,
			ta_shooting = .15f,
			ta_tackling = 0,
			ta_keeping = .18f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Brazil,
			
			name = "Brazil",
			countryCode = "BRA",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "brazil_home",
			playerKitAway = "brazil_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "brazil_home",
			kitSpriteAway = "brazil_away",
			
			flagTexture = "brazil",
			flagTextureVita = "brazil_static",
			
			crowdTextureHome = "brazil_home",
			crowdTextureAway = "brazil_away",
			
			ta_pace = .77f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = 1.0f,
			ta_shooting = .94f,
			ta_tackling = 1.0f,
			ta_keeping = .93f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Chile,
			
			name = "Chile",
			countryCode = "CHI",
			mainColor = ColorID.RED_BLUE,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "chile_home",
			playerKitAway = "chile_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "chile_home",
			kitSpriteAway = "chile_away",
			
			flagTexture = "chile",
			flagTextureVita = "chile_static",
			
			crowdTextureHome = "chile_home",
			crowdTextureAway = "chile_away",
			
			ta_pace = .85f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .94f,
			ta_shooting = .88f,
			ta_tackling = .94f,
			ta_keeping = .98f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Colombia,
			
			name = "Colombia",
			countryCode = "COL",
			mainColor = ColorID.WHITE_BLACK,
			altColor = ColorID.BLACK_BLUE,
			
			keeperMainColor = ColorID.KEEPER5,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "colombia_home",
			playerKitAway = "colombia_away",
			
			keeperKitHome = "keeper5",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "colombia_home",
			kitSpriteAway = "colombia_away",
			
			flagTexture = "colombia",
			flagTextureVita = "colombia_static",
			
			crowdTextureHome = "colombia_home",
			crowdTextureAway = "colombia_away",
			
			ta_pace = .62f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .81f,
			ta_shooting = .85f,
			ta_tackling = .88f,
			ta_keeping = .85f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.CostaRica,
			
			name = "Costa Rica",
			countryCode = "CRC",
			mainColor = ColorID.RED_BLUE,
			altColor = ColorID.WHITE_RED,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "costa_rica_home",
			playerKitAway = "costa_rica_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "costa_rica_home",
			kitSpriteAway = "costa_rica_away",
			
			flagTexture = "costa_rica",
			flagTextureVita = "costa_rica_static",
			
			crowdTextureHome = "costa-rica_home",
			crowdTextureAway = "costa-rica_away",
			
			ta_pace = .62f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .78f,
			ta_shooting = .64f,
			ta_tackling = .75f,
			ta_keeping = .87f,
			ta_average = .50f,
			
			tactic = "532"
		},

		new Team()
		{
			ID = TeamID.Ecuador,
			
			name = "Ecuador",
			countryCode = "ECU",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.BLACK_WHITE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "ecuador_home",
			playerKitAway = "ecuador_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "ecuador_home",
			kitSpriteAway = "ecuador_away",
			
			flagTexture = "ecuador",
			flagTextureVita = "ecuador_static",
			
			crowdTextureHome = "ecuador_home",
			crowdTextureAway = "ecuador_away",
			
			ta_pace = .46f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .91f,
			ta_shooting = .64f,
			ta_tackling = .63f,
			ta_keeping = .67f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Guatemala,
			
			name = "Guatemala",
			countryCode = "GUA",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER3,
			keeperAltColor = ColorID.KEEPER6,
			
			playerKitHome = "guatemala_home",
			playerKitAway = "guatemala_away",
			
			keeperKitHome = "keeper3",
			keeperKitAway = "keeper6",
			
			kitSpriteHome = "guatemala_home",
			kitSpriteAway = "guatemala_away",
			
			flagTexture = "guatemala",
			flagTextureVita = "guatemala_static",
			
			crowdTextureHome = "guatemala_home",
			crowdTextureAway = "guatemala_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .22f,
			ta_shooting = .18f,
			ta_tackling = .34f,
			ta_keeping = .24f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Honduras,
			
			name = "Honduras",
			countryCode = "HON",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER3,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "honduras_home",
			playerKitAway = "honduras_away",
			
			keeperKitHome = "keeper3",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "honduras_home",
			kitSpriteAway = "honduras_away",
			
			flagTexture = "honduras",
			flagTextureVita = "honduras_static",
			
			crowdTextureHome = "honduras_home",
			crowdTextureAway = "honduras_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .56f,
			ta_shooting = .12f,
			ta_tackling = .56f,
			ta_keeping = .33f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Jamaica,
			
			name = "Jamaica",
			countryCode = "JAM",
			mainColor = ColorID.YELLOW_RED,
			altColor = ColorID.GREEN,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER8,
			
			playerKitHome = "jamaica_home",
			playerKitAway = "jamaica_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper8",
			
			kitSpriteHome = "jamaica_home",
			kitSpriteAway = "jamaica_away",
			
			flagTexture = "jamaica",
			flagTextureVita = "jamaica_static",
			
			crowdTextureHome = "jamaica_home",
			crowdTextureAway = "jamaica_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .41f,
			ta_shooting = .18f,
			ta_tackling = .22f,
			ta_keeping = .55f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Mexico,
			
			name = "Mexico",
			countryCode = "MEX",
			mainColor = ColorID.GREEN_WHITE,
			altColor = ColorID.BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER4,
			
			playerKitHome = "mexico_home",
			playerKitAway = "mexico_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper4",
			
			kitSpriteHome = "mexico_home",
			kitSpriteAway = "mexico_away",
			
			flagTexture = "mexico",
			flagTextureVita = "mexico_static",
			
			crowdTextureHome = "mexico_home",
			crowdTextureAway = "mexico_away",
			
			ta_pace = .54f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .91f,
			ta_shooting = .85f,
			ta_tackling = .88f,
			ta_keeping = .78f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Panama,
			
			name = "Panama",
			countryCode = "PAN",
			mainColor = ColorID.RED,
			altColor = ColorID.BLUE_WHITE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "panama_home",
			playerKitAway = "panama_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "panama_home",
			kitSpriteAway = "panama_away",
			
			flagTexture = "panama",
			flagTextureVita = "panama_static",
			
			crowdTextureHome = "panama_home",
			crowdTextureAway = "panama_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .41f,
			ta_shooting = .24f,
			ta_tackling = .31f,
			ta_keeping = .60f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Paraguay,
			
			name = "Paraguay",
			countryCode = "PAR",
			mainColor = ColorID.RED_WHITE,
			altColor = ColorID.GREY_BLUE,
			
			keeperMainColor = ColorID.KEEPER5,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "paraguay_home",
			playerKitAway = "paraguay_away",
			
			keeperKitHome = "keeper5",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "paraguay_home",
			kitSpriteAway = "paraguay_away",
			
			flagTexture = "paraguay",
			flagTextureVita = "paraguay_static",
			
			crowdTextureHome = "paraguay_home",
			crowdTextureAway = "paraguay_away",
			
			ta_pace = .31f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .59f,
			ta_shooting = .30f,
			ta_tackling = .25f,
			ta_keeping = .71f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Peru,
			
			name = "Peru",
			countryCode = "PER",
			mainColor = ColorID.WHITE_RED,
			altColor = ColorID.RED,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "peru_home",
			playerKitAway = "peru_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "peru_home",
			kitSpriteAway = "peru_away",
			
			flagTexture = "peru",
			flagTextureVita = "peru_static",
			
			crowdTextureHome = "peru_home",
			crowdTextureAway = "peru_away",
			
			ta_pace = .62f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .63f,
			ta_shooting = .76f,
			ta_tackling = .38f,
			ta_keeping = .67f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.StKittsAndNevis,
			
			name = "St Kitts & Nevis",
			countryCode = "SKN",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.GREEN,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "st_kitts_and_nevis_home",
			playerKitAway = "st_kitts_and_nevis_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "st_kitts_and_nevis_home",
			kitSpriteAway = "st_kitts_and_nevis_away",
			
			flagTexture = "saint_kitts_and_nevis",
			flagTextureVita = "saint_kitts_and_nevis_static",
			
			crowdTextureHome = "st-kitts-and-nevis_home",
			crowdTextureAway = "st-kitts-and-nevis_away",
			
			ta_pace = .12f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .16f,
			ta_shooting = .12f,
			ta_tackling = .28f,
			ta_keeping = .20f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.TrinidadAndTobago,
			
			name = "Trin. & Tobago",
			countryCode = "TRI",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE_BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "trinidad_and_tobago_home",
			playerKitAway = "trinidad_and_tobago_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "trinidad_and_tobago_home",
			kitSpriteAway = "trinidad_and_tobago_away",
			
			flagTexture = "trinidad_and_tobago",
			flagTextureVita = "trinidad_and_tobago_static",
			
			crowdTextureHome = "trinidad-and-tobago_home",
			crowdTextureAway = "trinidad-and-tobago_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .34f,
			ta_shooting = .18f,
			ta_tackling = .59f,
			ta_keeping = .33f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Uruguay,
			
			name = "Uruguay",
			countryCode = "URU",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER6,
			
			playerKitHome = "uruguay_home",
			playerKitAway = "uruguay_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper6",
			
			kitSpriteHome = "uruguay_home",
			kitSpriteAway = "uruguay_away",
			
			flagTexture = "uruguay",
			flagTextureVita = "uruguay_static",
			
			crowdTextureHome = "uruguay_home",
			crowdTextureAway = "uruguay_away",
			
			ta_pace = .62f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .84f,
			ta_shooting = .82f,
			ta_tackling = .97f,
			ta_keeping = .93f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.USA,
			
			name = "USA",
			countryCode = "USA",
			mainColor = ColorID.WHITE_BLUE,
			altColor = ColorID.BLACK,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "usa_home",
			playerKitAway = "usa_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "usa_home",
			kitSpriteAway = "usa_away",
			
			flagTexture = "usa",
			flagTextureVita = "usa_static",
			
			crowdTextureHome = "usa_home",
			crowdTextureAway = "usa_away",
			
			ta_pace = .46f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .75f,
			ta_shooting = .42f,
			ta_tackling = .66f,
			ta_keeping = .85f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Venezuela,
			
			name = "Venezuela",
			countryCode = "VEN",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.YELLOW,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "venezuela_home",
			playerKitAway = "venezuela_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "venezuela_home",
			kitSpriteAway = "venezuela_away",
			
			flagTexture = "venezuela",
			flagTextureVita = "venezuela_static",
			
			crowdTextureHome = "venezuela_home",
			crowdTextureAway = "venezuela_away",
			
			ta_pace = .12f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .59f,
			ta_shooting = .33f,
			ta_tackling = .16f,
			ta_keeping = .55f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Andorra,
			
			name = "Andorra",
			countryCode = "AND",
			mainColor = ColorID.RED,
			altColor = ColorID.BLUE_RED,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "andorra_home",
			playerKitAway = "andorra_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "andorra_home",
			kitSpriteAway = "andorra_away",
			
			flagTexture = "andorra",
			flagTextureVita = "andorra_static",
			
			crowdTextureHome = "andorra_home",
			crowdTextureAway = "andorra_away",
			
			ta_pace = 0,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .06f,
			ta_shooting = 0,
			ta_tackling = .06f,
			ta_keeping = 0,
			ta_average = .50f,
			
			tactic = "532"
		},

		new Team()
		{
			ID = TeamID.Armenia,
			
			name = "Armenia",
			countryCode = "ARM",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER5,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "armenia_home",
			playerKitAway = "armenia_away",
			
			keeperKitHome = "keeper5",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "armenia_home",
			kitSpriteAway = "armenia_away",
			
			flagTexture = "armenia",
			flagTextureVita = "armenia_static",
			
			crowdTextureHome = "armenia_home",
			crowdTextureAway = "armenia_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .47f,
			ta_shooting = .21f,
			ta_tackling = .34f,
			ta_keeping = .15f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Azerbaijan,
			
			name = "Azerbaijan",
			countryCode = "AZE",
			mainColor = ColorID.RED,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "azerbaijan_home",
			playerKitAway = "azerbaijan_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "azerbaijan_home",
			kitSpriteAway = "azerbaijan_away",
			
			flagTexture = "azerbaijan",
			flagTextureVita = "azerbaijan_static",
			
			crowdTextureHome = "azerbaijan_home",
			crowdTextureAway = "azerbaijan_away",
			
			ta_pace = .11f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .25f,
			ta_shooting = .15f,
			ta_tackling = .47f,
			ta_keeping = .24f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Belarus,
			
			name = "Belarus",
			countryCode = "BLR",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "belarus_home",
			playerKitAway = "belarus_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "belarus_home",
			kitSpriteAway = "belarus_away",
			
			flagTexture = "belarus",
			flagTextureVita = "belarus_static",
			
			crowdTextureHome = "belarus_home",
			crowdTextureAway = "belarus_away",
			
			ta_pace = .14f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .59f,
			ta_shooting = .18f,
			ta_tackling = .44f,
			ta_keeping = .38f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Denmark,
			
			name = "Denmark",
			countryCode = "DEN",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE_BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "denmark_home",
			playerKitAway = "denmark_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "denmark_home",
			kitSpriteAway = "denmark_away",
			
			flagTexture = "denmark",
			flagTextureVita = "denmark_static",
			
			crowdTextureHome = "denmark_home",
			crowdTextureAway = "denmark_away",
			
			ta_pace = .23f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .69f,
			ta_shooting = .36f,
			ta_tackling = .47f,
			ta_keeping = .71f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Estonia,
			
			name = "Estonia",
			countryCode = "EST",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "estonia_home",
			playerKitAway = "estonia_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "estonia_home",
			kitSpriteAway = "estonia_away",
			
			flagTexture = "estonia",
			flagTextureVita = "estonia_static",
			
			crowdTextureHome = "estonia_home",
			crowdTextureAway = "estonia_away",
			
			ta_pace = .03f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .41f,
			ta_shooting = .03f,
			ta_tackling = .19f,
			ta_keeping = 0,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Finland,
			
			name = "Finland",
			countryCode = "FIN",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER7,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "finland_home",
			playerKitAway = "finland_away",
			
			keeperKitHome = "keeper7",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "finland_home",
			kitSpriteAway = "finland_away",
			
			flagTexture = "finland",
			flagTextureVita = "finland_static",
			
			crowdTextureHome = "finland_home",
			crowdTextureAway = "finland_away",
			
			ta_pace = .07f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .31f,
			ta_shooting = .06f,
			ta_tackling = .31f,
			ta_keeping = .65f,
			ta_average = .50f,
			
			tactic = "532"
		},

		new Team()
		{
			ID = TeamID.Gibraltar,
			
			name = "Gibraltar",
			countryCode = "GIB",
			mainColor = ColorID.RED,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER5,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "gibraltar_home",
			playerKitAway = "gibraltar_away",
			
			keeperKitHome = "keeper5",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "gibraltar_home",
			kitSpriteAway = "gibraltar_away",
			
			flagTexture = "gibraltar",
			flagTextureVita = "gibraltar_static",
			
			crowdTextureHome = "gibraltar_home",
			crowdTextureAway = "gibraltar_away",
			
			ta_pace = 0,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .25f,
			ta_shooting = 0,
			ta_tackling = 0,
			ta_keeping = 0,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Greece,
			
			name = "Greece",
			countryCode = "GRE",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER3,
			
			playerKitHome = "greece_home",
			playerKitAway = "greece_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper3",
			
			kitSpriteHome = "greece_home",
			kitSpriteAway = "greece_away",
			
			flagTexture = "greece",
			flagTextureVita = "greece_static",
			
			crowdTextureHome = "greece_home",
			crowdTextureAway = "greece_away",
			
			ta_pace = .23f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .66f,
			ta_shooting = .21f,
			ta_tackling = .50f,
			ta_keeping = .82f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Israel,
			
			name = "Israel",
			countryCode = "ISR",
			mainColor = ColorID.BLUE_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "israel_home",
			playerKitAway = "israel_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "israel_home",
			kitSpriteAway = "israel_away",
			
			flagTexture = "israel",
			flagTextureVita = "israel_static",
			
			crowdTextureHome = "israel_home",
			crowdTextureAway = "israel_away",
			
			ta_pace = .17f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .66f,
			ta_shooting = .24f,
			ta_tackling = .41f,
			ta_keeping = .65f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Luxembourg,
			
			name = "Luxembourg",
			countryCode = "LUX",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE_BLUE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER1,
			
			playerKitHome = "luxembourg_home",
			playerKitAway = "luxembourg_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper1",
			
			kitSpriteHome = "luxembourg_home",
			kitSpriteAway = "luxembourg_away",
			
			flagTexture = "luxembourg",
			flagTextureVita = "luxembourg_static",
			
			crowdTextureHome = "luxembourg_home",
			crowdTextureAway = "luxembourg_away",
			
			ta_pace = .02f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .34f,
			ta_shooting = .03f,
			ta_tackling = .28f,
			ta_keeping = 0,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Netherlands,
			
			name = "Netherlands",
			countryCode = "NED",
			mainColor = ColorID.RED_YELLOW,
			altColor = ColorID.BLUE,
			
			keeperMainColor = ColorID.KEEPER6,
			keeperAltColor = ColorID.KEEPER3,
			
			playerKitHome = "netherlands_home",
			playerKitAway = "netherlands_away",
			
			keeperKitHome = "keeper6",
			keeperKitAway = "keeper3",
			
			kitSpriteHome = "netherlands_home",
			kitSpriteAway = "netherlands_away",
			
			flagTexture = "netherlands",
			flagTextureVita = "netherlands_static",
			
			crowdTextureHome = "netherlands_home",
			crowdTextureAway = "netherlands_away",
			
			ta_pace = .54f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = 1.0f,
			ta_shooting = .67f,
			ta_tackling = .88f,
			ta_keeping = .80f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.Norway,
			
			name = "Norway",
			countryCode = "NOR",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER8,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "norway_home",
			playerKitAway = "norway_away",
			
			keeperKitHome = "keeper8",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "norway_home",
			kitSpriteAway = "norway_away",
			
			flagTexture = "norway",
			flagTextureVita = "norway_static",
			
			crowdTextureHome = "norway_home",
			crowdTextureAway = "norway_away",
			
			ta_pace = .15f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .53f,
			ta_shooting = .21f,
			ta_tackling = .47f,
			ta_keeping = .71f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.Scotland,
			
			name = "Scotland",
			countryCode = "SCO",
			mainColor = ColorID.BLUE,
			altColor = ColorID.KEEPER1,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER7,
			
			playerKitHome = "scotland_home",
			playerKitAway = "scotland_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper7",
			
			kitSpriteHome = "scotland_home",
			kitSpriteAway = "scotland_away",
			
			flagTexture = "scotland",
			flagTextureVita = "scotland_static",
			
			crowdTextureHome = "scotland_home",
			crowdTextureAway = "scotland_away",
			
			ta_pace = .46f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .72f,
			ta_shooting = .27f,
			ta_tackling = .38f,
			ta_keeping = .62f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Canada,
			
			name = "Canada",
			countryCode = "CAN",
			mainColor = ColorID.RED_BLACK,
			altColor = ColorID.WHITE,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER5,
			
			playerKitHome = "canada_home",
			playerKitAway = "canada_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper5",
			
			kitSpriteHome = "canada_home",
			kitSpriteAway = "canada_away",
			
			flagTexture = "canada",
			flagTextureVita = "canada_static",
			
			crowdTextureHome = "canada_home",
			crowdTextureAway = "canada_away",
			
			ta_pace = .23f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .23f,
			ta_shooting = .23f,
			ta_tackling = .23f,
			ta_keeping = .23f,
			ta_average = .50f,
			
			tactic = "424"
		},

		new Team()
		{
			ID = TeamID.Australia,
			
			name = "Australia",
			countryCode = "AUS",
			mainColor = ColorID.YELLOW_GREEN,
			altColor = ColorID.BLUE_BLACK,
			
			keeperMainColor = ColorID.KEEPER4,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "australia_home",
			playerKitAway = "australia_away",
			
			keeperKitHome = "keeper4",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "australia_home",
			kitSpriteAway = "australia_away",
			
			flagTexture = "australia",
			flagTextureVita = "australia_static",
			
			crowdTextureHome = "australia_home",
			crowdTextureAway = "australia_away",
			
			ta_pace = .20f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .20f,
			ta_shooting = .20f,
			ta_tackling = .20f,
			ta_keeping = .20f,
			ta_average = .50f,
			
			tactic = "433"
		},

		new Team()
		{
			ID = TeamID.NewZealand,
			
			name = "NewZealand",
			countryCode = "NZL",
			mainColor = ColorID.WHITE,
			altColor = ColorID.BLACK,
			
			keeperMainColor = ColorID.KEEPER2,
			keeperAltColor = ColorID.KEEPER3,
			
			playerKitHome = "new_zealand_home",
			playerKitAway = "new_zealand_away",
			
			keeperKitHome = "keeper2",
			keeperKitAway = "keeper3",
			
			kitSpriteHome = "new_zealand_home",
			kitSpriteAway = "new_zealand_away",
			
			flagTexture = "new_zealand",
			flagTextureVita = "new_zealand_static",
			
			crowdTextureHome = "new-zealand_home",
			crowdTextureAway = "new-zealand_away",
			
			ta_pace = .18f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .18f,
			ta_shooting = .18f,
			ta_tackling = .18f,
			ta_keeping = .18f,
			ta_average = .50f,
			
			tactic = "442"
		},

		new Team()
		{
			ID = TeamID.CustomTeam,
			
			name = "Custom Team",
			countryCode = "CUS",
			mainColor = ColorID.WHITE_BLUE,
			altColor = ColorID.RED_WHITE,
			
			keeperMainColor = ColorID.KEEPER1,
			keeperAltColor = ColorID.KEEPER2,
			
			playerKitHome = "custom_home",
			playerKitAway = "custom_away",
			
			keeperKitHome = "keeper1",
			keeperKitAway = "keeper2",
			
			kitSpriteHome = "custom_home",
			kitSpriteAway = "custom_away",
			
			flagTexture = "custom",
			flagTextureVita = "custom_static",
			
			crowdTextureHome = "custom_home",
			crowdTextureAway = "custom_away",
			
			ta_pace = .50f,
			ta_stamina = .50f,
			ta_aggression = .50f,
			ta_resilience = .50f,
			ta_passing = .50f,
			ta_shooting = .50f,
			ta_tackling = .50f,
			ta_keeping = .50f,
			ta_average = .50f,
			
			tactic = "442"
		},
	};
}
