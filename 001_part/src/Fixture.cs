using System.IO;

/// <summary>
/// A fixture represents a scheduled match inside the cup. Each fixture has an order ID, a phase, 
/// the 2 team slots to be launched into game and the recorded score.
/// </summary>
public class Fixture {

    /// <summary>
    /// Reference of the cup this fixture belongs to
    /// </summary>
    private Cup cup;

    /// <summary>
    /// The unique ID assigned to this fixture inside the competition schema
    /// </summary>
    public int orderID { get; private set; }
    /// <summary>
    /// The phase of the cup to which the fixture belongs.
    /// </summary>
    public CupPhase phase { get; private set; }
    /// <summary>
    /// Home team CupSlot ID that is passed to the cup to fetch the actual team that is playing.
    /// </summary>
    public CupSlotID homeSlot { get; private set; }
    /// <summary>
    /// Home score recorded in regulation time.
    /// </summary>
    public int homeScore { get; private set; }
    /// <summary>
    /// Home score recorded in shootout time.
    /// </summary>
    public int homeShootoutScore { get; private set; }
    /// <summary>
    /// Home team that has been assigned to this fixture.
    /// NOTE: this value is auto-fetched from the referenced cup object each time and is always up 
    /// to date with the last resolution of the corresponding CupSlot.
    /// </summary>
    public TeamID homeTeam { get { return cup.GetTeamBySlot(homeSlot, false); } }
    /// <summary>
    /// Away team CupSlot ID that is passed to the cup to fetch the actual team that is playing.
    /// </summary>
    public CupSlotID awaySlot { get; private set; }
    /// <summary>
    /// Away score recorded in regulation time.
    /// </summary>
    public int awayScore { get; private set; }
    /// <summary>
    /// Away score recorded in shootout time.
    /// </summary>
    public int awayShootoutScore { get; private set; }
    /// <summary>
    /// Away team that has been assigned to this fixture.
    /// NOTE: this value is auto-fetched from the referenced cup object each time and is always up 
    /// to date with the last resolution of the corresponding CupSlot.
    /// </summary>
    public TeamID awayTeam { get { return cup.GetTeamBySlot(awaySlot, false); } }
    /// <summary>
    /// Winner is a bit complex as it does not depend solely on the score but also on whether
    /// the fixture went to shootout or it auto-calculates the winner team ID based on that.
    /// NOTE 2: result of this getter are auto-calculated at each request, it is recommended to store 
    /// its value in an auxiliary variable for multiple checks.
    /// </summary>
    public TeamID winner {
        get {
            // Unplayed fixtures have no winner even though scores default to -1 each.
            if (!played) return TeamID.Unknown;
            if (homeScore > awayScore) return cup.GetTeamBySlot(homeSlot, false);
            if (homeScore < awayScore) return cup.GetTeamBySlot(awaySlot, false);
            // A level regulation score with no shootout, or a level shootout, returns Unknown.
            if (playedShootout) {
                if (homeShootoutScore > awayShootoutScore) return cup.GetTeamBySlot(homeSlot, false);
                if (homeShootoutScore < awayShootoutScore) return cup.GetTeamBySlot(awaySlot, false);
            }
            return TeamID.Unknown;
        }
    }
    /// <summary>
    /// Does either or both slot have human control? True or false must be passed to the 
    /// <see cref="MatchStarter"/> in order to launch either a PvP or PvCPU match.
    /// NOTE: result of this getter are auto-calculated at each request, it is recommended to store 
    /// its value in an auxiliary variable for multiple checks.
    /// </summary>
    public bool humanControl {
        get {
            SlotControl homeControl = cup.GetSlotControl(homeSlot);
            SlotControl awayControl = cup.GetSlotControl(awaySlot);
            // True only when at least one side is human and the sides differ, so P1 against P1 or
            // CPU against CPU is false.
            return (homeControl != SlotControl.CPU || awayControl != SlotControl.CPU) && (homeControl != awayControl);
        }
    }
    /// <summary>
    /// Has this fixture already been played?
    /// </summary>
    public bool played { get; private set; }
    /// <summary>
    /// Has the match played reached a shootout?
    /// </summary>
    public bool playedShootout { get { return played && homeShootoutScore >= 0 && awayShootoutScore >= 0; } }

    /// <summary>
    /// Constructor of a fixture requires order ID, cup phase and team slots.
    /// </summary>
    public Fixture(Cup cup, int orderID, CupPhase phase, CupSlotID homeSlot, CupSlotID awaySlot) {
        this.cup = cup;
        this.orderID = orderID;
        this.phase = phase;
        this.homeSlot = homeSlot;
        // -1 marks a score as not yet recorded; played stays false until RegisterResult.
        this.homeScore = -1;
        this.homeShootoutScore = -1;
        this.awaySlot = awaySlot;
        this.awayScore = -1;
        this.awayShootoutScore = -1;
        this.played = false;
    }

    /// <summary>
    /// Store the scores for this fixture.
    /// </summary>
    /// <param name="homeScore">Home score</param>
    /// <param name="awayScore">Away score</param>
    /// <param name="homeShootout">Home score in shootout</param>
    /// <param name="awayShootout">Away score in shootout</param>
    public void RegisterResult(int homeScore, int awayScore, int homeShootout = -1, int awayShootout = -1) {
        this.homeScore = homeScore;
        this.awayScore = awayScore;
        this.homeShootoutScore = homeShootout;
        this.awayShootoutScore = awayShootout;
        this.played = true;
    }

    /// <summary>
    /// Serialize a fixture, usually when saving cup data to disk.
    /// </summary>
    /// <param name="bw">Serialized data is written here</param>
    public void Serialise(BinaryWriter bw) {
        // Field order here must match Deserialise; the two shootout fields come last so they can
        // be skipped.
        bw.Write(orderID);
        bw.Write((int)phase);
        bw.Write((int)homeSlot);
        bw.Write((int)awaySlot);
        bw.Write(played);
        bw.Write(homeScore);
        bw.Write(awayScore);
        bw.Write(homeShootoutScore);
        bw.Write(awayShootoutScore);
    }

    /// <summary>
    /// De-serialize a fixture that has been previously saved to disk.
    /// </summary>
    /// <param name="br">Reader stream containing saved fixture info</param>
    /// <param name="cup">Reference to the parent cup of this fixture's save</param>
    /// <param name="considerShootouts">If true shootout data will be read, otherwise if this save file belongs to an older version it should be set to false</param>
    /// <returns>Fixture instance with values overwritten from save</returns>
    public static Fixture Deserialise(BinaryReader br, Cup cup, bool considerShootouts = true) {
        Fixture ret = new Fixture(cup, br.ReadInt32(), (CupPhase)br.ReadInt32(), (CupSlotID)br.ReadInt32(), (CupSlotID)br.ReadInt32());

        bool played = br.ReadBoolean();
        // Without shootout data both shootout scores stay -1, so playedShootout reads false.
        int homeScore = br.ReadInt32(), awayScore = br.ReadInt32(), homeShootoutScore = -1, awayShootoutScore = -1;
        if (considerShootouts) {
            homeShootoutScore = br.ReadInt32();
            awayShootoutScore = br.ReadInt32();
        }

        // Unplayed fixtures skip RegisterResult, keeping the -1 defaults whatever values were
        // read.
        if (played) ret.RegisterResult(homeScore, awayScore, homeShootoutScore, awayShootoutScore);

        return ret;
    }

    /// <summary>
    /// Start a match using this fixture as source of truth for configuration.
    /// NOTE: invalid fixtures won't launch a match, slot without team ID and duplicated fixture.
    /// </summary>
    public void StartMatch() {
        // Fixtures needing no human, already played or with unresolved teams are silently skipped.
        if (played || homeTeam == TeamID.Unknown || awayTeam == TeamID.Unknown || !humanControl) return;

        DataManager.homeTeam = homeTeam;
        DataManager.awayTeam = awayTeam;

        SlotControl homeControl = cup.GetSlotControl(homeSlot), awayControl = cup.GetSlotControl(awaySlot);
        if (homeControl != SlotControl.CPU && awayControl != SlotControl.CPU) { //PvP match
            // Index 0 is used for P1 and 1 for anything else that is not CPU.
            ConfigurationModes.PvP(true, homeControl == SlotControl.P1 ? 0 : 1, awayControl == SlotControl.P1 ? 0 : 1);
        } else { //PvC match
            bool isHome = homeControl != SlotControl.CPU;
            int playerIndex = isHome ? (homeControl == SlotControl.P1 ? 0 : 1) : (awayControl == SlotControl.P1 ? 0 : 1);
            // A human on index 1 needs a second controller; the match is refused with a warning
            // dialog.
            if (playerIndex > 0 && UInput.numberOfConnectedControllers < 2) {
                UnityEngine.Debug.LogWarning("Not enough controllers to start match");
                DialogBox._.content.Format("ControllersNeeded", 2);
                DialogBox._.SetCallbacks(null, null);
                DialogBox._.Show(DialogBox.MsgType.Warning, DialogBox.BoxType.Simple);
                return;
            }

            ConfigurationModes.PvC(true, playerIndex, isHome);
        }

        // These flags tell the match scene which cup fixture to report back to; shootouts start
        // off.
        Configuration.Manager.Data.isCupMatch = true;
        Configuration.Manager.Data.cupFixtureID = orderID;
        Configuration.Manager.Data.penaltyShootOut = false;

        MatchStarter.StartMatch(true);
    }

}
