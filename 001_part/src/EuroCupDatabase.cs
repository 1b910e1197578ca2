/*
 * Static tables describe a whole cup bracket as plain data: fixturesData lists 51 matches by
 * phase, and slotsData says how each bracket position gets its team. Fixtures never name teams;
 * they name two CupSlotID positions, and the team for a position is found by matching that ID
 * against the slot field in slotsData. The 24 group slots come with a team already set, while
 * every later slot carries a SlotAssigner instead and no team. Both arrays are public, static and
 * mutable, so any caller shares and can change the same instances.
 */
using UnityEngine;

/// <summary>
/// Holds no instance state; every member is a nested type or a static table built once when the
/// class is first used.
/// </summary>
public class EuroCupDatabase
{
	/// <summary>
	/// One scheduled match, linking a stage of the cup to the two bracket positions that meet in
	/// it.
	/// </summary>
	public class Fixture
	{
		/// <summary>
		/// Every entry in fixturesData sets ID equal to its array index (0 to 50), so adding,
		/// removing or reordering entries breaks that match.
		/// </summary>
		public int ID;
		/// <summary>
		/// Stage the match belongs to; fixturesData has 36 GroupStage, 8 RoundOf16, 4
		/// QuarterFinals, 2 SemiFinals and 1 Final entry.
		/// </summary>
		public CupPhase phase;
		/// <summary>
		/// Refers to a Slot by its CupSlotID, not to a team, so the home side is only known once
		/// that slot holds a team.
		/// </summary>
		public CupSlotID homeSlot;
		/// <summary>
		/// Same lookup as homeSlot for the away side; no fixture in the table uses one slot on both
		/// sides.
		/// </summary>
		public CupSlotID awaySlot;
	}

	/// <summary>
	/// One bracket position, filled either up front through team or through the rule named by
	/// assigner.
	/// </summary>
	public class Slot
	{
		/// <summary>
		/// Key that Fixture.homeSlot and awaySlot point at; each CupSlotID appears only once in
		/// slotsData.
		/// </summary>
		public CupSlotID slot;
		/// <summary>
		/// None appears only on the 24 group slots A0 to F3, which have their team set directly;
		/// every other slot names an assigner and leaves team unset.
		/// </summary>
		public SlotAssigner assigner;
		/// <summary>
		/// Set only where assigner is None; on the other slots it keeps the enum's default value
		/// until something else writes it.
		/// </summary>
		public TeamID team;
	}

	public static Fixture[] fixturesData = {
		new Fixture(){ID = 0, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A0, awaySlot = CupSlotID.A1},
		new Fixture(){ID = 1, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A2, awaySlot = CupSlotID.A3},
		new Fixture(){ID = 2, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B2, awaySlot = CupSlotID.B3},
		new Fixture(){ID = 3, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B0, awaySlot = CupSlotID.B1},
		new Fixture(){ID = 4, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D2, awaySlot = CupSlotID.D3},
		new Fixture(){ID = 5, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C2, awaySlot = CupSlotID.C3},
		new Fixture(){ID = 6, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C0, awaySlot = CupSlotID.C1},
		new Fixture(){ID = 7, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D0, awaySlot = CupSlotID.D1},
		new Fixture(){ID = 8, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E2, awaySlot = CupSlotID.E3},
		new Fixture(){ID = 9, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E0, awaySlot = CupSlotID.E1},
		new Fixture(){ID = 10, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F2, awaySlot = CupSlotID.F3},
		new Fixture(){ID = 11, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F0, awaySlot = CupSlotID.F1},
		new Fixture(){ID = 12, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B1, awaySlot = CupSlotID.B3},
		new Fixture(){ID = 13, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A1, awaySlot = CupSlotID.A3},
		new Fixture(){ID = 14, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A0, awaySlot = CupSlotID.A2},
		new Fixture(){ID = 15, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B0, awaySlot = CupSlotID.B2},
		new Fixture(){ID = 16, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C1, awaySlot = CupSlotID.C3},
		new Fixture(){ID = 17, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C0, awaySlot = CupSlotID.C2},
		new Fixture(){ID = 18, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E1, awaySlot = CupSlotID.E3},
		new Fixture(){ID = 19, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D1, awaySlot = CupSlotID.D3},
		new Fixture(){ID = 20, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D0, awaySlot = CupSlotID.D2},
		new Fixture(){ID = 21, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E0, awaySlot = CupSlotID.E2},
		new Fixture(){ID = 22, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F1, awaySlot = CupSlotID.F3},
		new Fixture(){ID = 23, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F0, awaySlot = CupSlotID.F2},
		new Fixture(){ID = 24, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A0, awaySlot = CupSlotID.A3},
		new Fixture(){ID = 25, phase = CupPhase.GroupStage, homeSlot = CupSlotID.A1, awaySlot = CupSlotID.A2},
		new Fixture(){ID = 26, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B3, awaySlot = CupSlotID.B0},
		new Fixture(){ID = 27, phase = CupPhase.GroupStage, homeSlot = CupSlotID.B1, awaySlot = CupSlotID.B2},
		new Fixture(){ID = 28, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C3, awaySlot = CupSlotID.C0},
		new Fixture(){ID = 29, phase = CupPhase.GroupStage, homeSlot = CupSlotID.C1, awaySlot = CupSlotID.C2},
		new Fixture(){ID = 30, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D3, awaySlot = CupSlotID.D0},
		new Fixture(){ID = 31, phase = CupPhase.GroupStage, homeSlot = CupSlotID.D1, awaySlot = CupSlotID.D2},
		new Fixture(){ID = 32, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F1, awaySlot = CupSlotID.F2},
		new Fixture(){ID = 33, phase = CupPhase.GroupStage, homeSlot = CupSlotID.F3, awaySlot = CupSlotID.F0},
		new Fixture(){ID = 34, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E3, awaySlot = CupSlotID.E0},
		new Fixture(){ID = 35, phase = CupPhase.GroupStage, homeSlot = CupSlotID.E1, awaySlot = CupSlotID.E2},
		new Fixture(){ID = 36, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G0, awaySlot = CupSlotID.G1},
		new Fixture(){ID = 37, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G2, awaySlot = CupSlotID.G3},
		new Fixture(){ID = 38, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G4, awaySlot = CupSlotID.G5},
		new Fixture(){ID = 39, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G6, awaySlot = CupSlotID.G7},
		new Fixture(){ID = 40, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G8, awaySlot = CupSlotID.G9},
		new Fixture(){ID = 41, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G10, awaySlot = CupSlotID.G11},
		new Fixture(){ID = 42, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G12, awaySlot = CupSlotID.G13},
		new Fixture(){ID = 43, phase = CupPhase.RoundOf16, homeSlot = CupSlotID.G14, awaySlot = CupSlotID.G15},
		new Fixture(){ID = 44, phase = CupPhase.QuarterFinals, homeSlot = CupSlotID.H0, awaySlot = CupSlotID.H1},
		new Fixture(){ID = 45, phase = CupPhase.QuarterFinals, homeSlot = CupSlotID.H2, awaySlot = CupSlotID.H3},
		new Fixture(){ID = 46, phase = CupPhase.QuarterFinals, homeSlot = CupSlotID.H4, awaySlot = CupSlotID.H5},
		new Fixture(){ID = 47, phase = CupPhase.QuarterFinals, homeSlot = CupSlotID.H6, awaySlot = CupSlotID.H7},
		new Fixture(){ID = 48, phase = CupPhase.SemiFinals, homeSlot = CupSlotID.I0, awaySlot = CupSlotID.I1},
		new Fixture(){ID = 49, phase = CupPhase.SemiFinals, homeSlot = CupSlotID.I2, awaySlot = CupSlotID.I3},
		new Fixture(){ID = 50, phase = CupPhase.Final, homeSlot = CupSlotID.J0, awaySlot = CupSlotID.J1},
	};

	public static Slot[] slotsData = {
		new Slot(){slot = CupSlotID.A0, assigner = SlotAssigner.None,team = TeamID.France},
		new Slot(){slot = CupSlotID.A1, assigner = SlotAssigner.None,team = TeamID.Romania},
		new Slot(){slot = CupSlotID.A2, assigner = SlotAssigner.None,team = TeamID.Albania},
		new Slot(){slot = CupSlotID.A3, assigner = SlotAssigner.None,team = TeamID.Switzerland},
		new Slot(){slot = CupSlotID.B0, assigner = SlotAssigner.None,team = TeamID.England},
		new Slot(){slot = CupSlotID.B1, assigner = SlotAssigner.None,team = TeamID.Russia},
		new Slot(){slot = CupSlotID.B2, assigner = SlotAssigner.None,team = TeamID.Wales},
		new Slot(){slot = CupSlotID.B3, assigner = SlotAssigner.None,team = TeamID.Slovakia},
		new Slot(){slot = CupSlotID.C0, assigner = SlotAssigner.None,team = TeamID.Germany},
		new Slot(){slot = CupSlotID.C1, assigner = SlotAssigner.None,team = TeamID.Ukraine},
		new Slot(){slot = CupSlotID.C2, assigner = SlotAssigner.None,team = TeamID.Poland},
		new Slot(){slot = CupSlotID.C3, assigner = SlotAssigner.None,team = TeamID.NorthernIreland},
		new Slot(){slot = CupSlotID.D0, assigner = SlotAssigner.None,team = TeamID.Spain},
		new Slot(){slot = CupSlotID.D1, assigner = SlotAssigner.None,team = TeamID.CzechRepublic},
		new Slot(){slot = CupSlotID.D2, assigner = SlotAssigner.None,team = TeamID.Turkey},
		new Slot(){slot = CupSlotID.D3, assigner = SlotAssigner.None,team = TeamID.Croatia},
		new Slot(){slot = CupSlotID.E0, assigner = SlotAssigner.None,team = TeamID.Belgium},
		new Slot(){slot = CupSlotID.E1, assigner = SlotAssigner.None,team = TeamID.Italy},
		new Slot(){slot = CupSlotID.E2, assigner = SlotAssigner.None,team = TeamID.RepublicOfIreland},
		new Slot(){slot = CupSlotID.E3, assigner = SlotAssigner.None,team = TeamID.Sweden},
		new Slot(){slot = CupSlotID.F0, assigner = SlotAssigner.None,team = TeamID.Portugal},
		new Slot(){slot = CupSlotID.F1, assigner = SlotAssigner.None,team = TeamID.Iceland},
		new Slot(){slot = CupSlotID.F2, assigner = SlotAssigner.None,team = TeamID.Austria},
		new Slot(){slot = CupSlotID.F3, assigner = SlotAssigner.None,team = TeamID.Hungary},
		new Slot(){slot = CupSlotID.G0, assigner = SlotAssigner.RA1},
		new Slot(){slot = CupSlotID.G1, assigner = SlotAssigner.RC1},
		new Slot(){slot = CupSlotID.G2, assigner = SlotAssigner.RB0},
		new Slot(){slot = CupSlotID.G3, assigner = SlotAssigner.RTACD},
		new Slot(){slot = CupSlotID.G4, assigner = SlotAssigner.RD0},
		new Slot(){slot = CupSlotID.G5, assigner = SlotAssigner.RTBEF},
		new Slot(){slot = CupSlotID.G6, assigner = SlotAssigner.RA0},
		new Slot(){slot = CupSlotID.G7, assigner = SlotAssigner.RTCDE},
		new Slot(){slot = CupSlotID.G8, assigner = SlotAssigner.RC0},
		new Slot(){slot = CupSlotID.G9, assigner = SlotAssigner.RTABF},
		new Slot(){slot = CupSlotID.G10, assigner = SlotAssigner.RF0},
		new Slot(){slot = CupSlotID.G11, assigner = SlotAssigner.RE1},
		new Slot(){slot = CupSlotID.G12, assigner = SlotAssigner.RE0},
		new Slot(){slot = CupSlotID.G13, assigner = SlotAssigner.RD1},
		new Slot(){slot = CupSlotID.G14, assigner = SlotAssigner.RB1},
		new Slot(){slot = CupSlotID.G15, assigner = SlotAssigner.RF1},
		new Slot(){slot = CupSlotID.H0, assigner = SlotAssigner.WG0},
		new Slot(){slot = CupSlotID.H1, assigner = SlotAssigner.WG4},
		new Slot(){slot = CupSlotID.H2, assigner = SlotAssigner.WG2},
		new Slot(){slot = CupSlotID.H3, assigner = SlotAssigner.WG10},
		new Slot(){slot = CupSlotID.H4, assigner = SlotAssigner.WG8},
		new Slot(){slot = CupSlotID.H5, assigner = SlotAssigner.WG12},
		new Slot(){slot = CupSlotID.H6, assigner = SlotAssigner.WG6},
		new Slot(){slot = CupSlotID.H7, assigner = SlotAssigner.WG14},
		new Slot(){slot = CupSlotID.I0, assigner = SlotAssigner.WH0},
		new Slot(){slot = CupSlotID.I1, assigner = SlotAssigner.WH2},
		new Slot(){slot = CupSlotID.I2, assigner = SlotAssigner.WH4},
		new Slot(){slot = CupSlotID.I3, assigner = SlotAssigner.WH6},
		new Slot(){slot = CupSlotID.J0, assigner = SlotAssigner.WI0},
		new Slot(){slot = CupSlotID.J1, assigner = SlotAssigner.WI2},
		new Slot(){slot = CupSlotID.K0, assigner = SlotAssigner.WJ0},
	};
}
