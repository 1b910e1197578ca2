using System.IO;

/// <summary>
/// Represents one of the 2 teams to be matched in a cup match.
/// At cup's start they receive a slot ID position, ex. Week 1 Home
/// The CupSlot itself only handles finding the value assigned to these slots from the <see cref="Cup"/> instance
/// </summary>
public class CupSlot {

    /// <summary>
    /// Reference to the parent <see cref="Cup"/> from which the CupSlot receives its value
    /// </summary>
    private Cup cup;
    /// <summary>
    /// The team name
    /// </summary>
    private TeamID team;
    /// <summary>
    /// Method by which this slot's team should be determined based on the previous team scores in <see cref="Cup"/>
    /// </summary>
    private SlotAssigner algo;
    /// <summary>
    /// Should this slot's team be controlled by the player (human) or the computer AI?
    /// </summary>
    public SlotControl control;
    /// <summary>
    /// Has this CupSlot been initialized?
    /// </summary>
    public bool valueSet { get; private set; }
    /// <summary>
    /// Value assigned to this slot
    /// </summary>
    public TeamID value { get { return team; } private set { valueSet = true; team = value; } }

    /// <summary>
    /// CupSlot constructor requiring cup reference and matching algorithm
    /// </summary>
    public CupSlot(Cup cup, SlotAssigner algo) {
        this.cup = cup;
        this.algo = algo;
        valueSet = false;
        team = TeamID.Unknown;
        control = SlotControl.CPU;
    }

    /// <summary>
    /// Gets this slot's assigned team from the parent cup object. If this CupSlot has already been 
    /// initialized once it will return this pre-cached value.
    /// </summary>
    /// <returns>Team this slot has been assigned according to the cup's results</returns>
    public TeamID FetchValue() {
        // A cached value is returned even if the cup's results change later; only SetValue can
        // replace it.
        if (valueSet) return team;

        // A null slot from the cup means the assigner could not resolve a team yet; it is asked
        // again next time.
        CupSlot slot = cup.FetchValue(algo);
        if (slot == null) {
            // When unresolved, control falls back to P1 rather than CPU, so the slot is treated as
            // human-controlled.
            control = SlotControl.P1;
            return TeamID.Unknown;
        }

        value = slot.team;
        control = slot.control;

        return value;
    }

    /// <summary>
    /// Directly set the value of this cup slot, this only happens if the assigning algorithm has been discarded
    /// or if the game state has been loaded from save.
    /// </summary>
    public void SetValue(TeamID teamID) {
        value = teamID;
        // Clearing the assigner makes the directly set value permanent; a later FetchValue never
        // consults the cup again.
        algo = SlotAssigner.None;
    }

    /// <summary>
    /// Serialize this cup slot's values to file, usually when saving cup data to disk.
    /// </summary>
    /// <param name="bw">Serialized data is written here</param>
    public void Serialise(BinaryWriter bw) {
        // Field order here must match Deserialise exactly: assigner, valueSet flag, team, control.
        bw.Write((int)algo);
        bw.Write(valueSet);
        bw.Write((int)team);
        bw.Write((int)control);
    }

    /// <summary>
    /// De-serialize a cup slot that has been previously saved to disk.
    /// </summary>
    /// <param name="br">Reader stream containing saved slot info</param>
    /// <param name="cup">Reference to the parent cup of this slot's save</param>
    /// <returns>CupSlot instance with values overwritten from save</returns>
    public static CupSlot Deserialise(BinaryReader br, Cup cup) {
        SlotAssigner a = (SlotAssigner)br.ReadInt32();
        CupSlot slot = new CupSlot(cup, a);
        bool hasValue = br.ReadBoolean();
        // The team is always read, even when unset, so the stream stays aligned for the control
        // field.
        TeamID savedTeam = (TeamID)br.ReadInt32();
        // SetValue clears the assigner, so a restored slot with a value loses its saved assigner.
        if (hasValue) slot.SetValue(savedTeam);
        slot.control = (SlotControl)br.ReadInt32();
        return slot;
    }
}
