using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

public class Cup : ISavable
{
    // constants
    private const int VERSION_TOKEN = 267592191;
    private const string CURRENT_VERSION = "1.0";

    //////////
    // PROPERTIES
    // current phase of the cup
    public CupPhase phase { get; private set; }

    // winner of the cup
    public TeamID winner { get { return GetTeamBySlot(winnerSlot); } }

    // slot of the cup winner
    public CupSlotID winnerSlot { get { return CupSlotID.K0; } }

    // whether or not one single match has been played
    public bool started { get; private set; }

    // whether or not the cup has been changed since it was selected
    public bool customised { get; private set; }
    public bool changed { get; private set; }

    // whether or not the cup is finished
    public bool over { get { return winner != TeamID.Unknown; } }

    public AISkillLevel AIDifficulty { get; private set; }
    public AISkillLevel keeperDifficulty { get; private set; }

    //////////
    // DATA
    private List<Fixture> m_fixtures;
    private Dictionary<CupSlotID, CupSlot> m_slots;

    //////////
    // CONSTRUCTION
    public Cup()
    {
        m_fixtures = new List<Fixture>();
        m_slots = new Dictionary<CupSlotID, CupSlot>();
        for (int i = 0; i < EuroCupDatabase.slotsData.Length; i++)
        {
            EuroCupDatabase.Slot slot = EuroCupDatabase.slotsData[i];
            CupSlot cSlot = new CupSlot(this, slot.assigner);
            // Only slots with no assigner get a team up front; the rest are filled later by
            // FetchValue as the tournament advances.
            if (slot.assigner == SlotAssigner.None)
                cSlot.SetValue(slot.team);
            m_slots.Add(slot.slot, cSlot);
        }

        for (int i = 0; i < EuroCupDatabase.fixturesData.Length; i++)
        {
            EuroCupDatabase.Fixture f = EuroCupDatabase.fixturesData[i];
            m_fixtures.Add(new Fixture(this, f.ID, f.phase, f.homeSlot, f.awaySlot));
        }
        // Fixtures are kept sorted by orderID so that FindNextFixture and FindLastPlayedFixture
        // can treat list order as chronological order.
        m_fixtures.Sort((f1, f2) =>
        {
            if (f1 == null && f2 == null)   return 0;
            if (f1 == null)                 return -1;
            if (f2 == null)                 return 1;
            return f1.orderID.CompareTo(f2.orderID);
        });
        phase = CupPhase.GroupStage;
        AIDifficulty = SessionData.AIDifficulty;
        keeperDifficulty = SessionData.keeperDifficulty;
        started = false;
        customised = false;
        changed = false;
    }
    public Cup(BinaryReader br, string saveVersion)
    {
        // A null or empty version means the data predates the version header; the reader was
        // rewound to the start and the old layout has no difficulty fields.
        bool createdOldFormat = string.IsNullOrEmpty(saveVersion);
        
        // Field order here must mirror Serialise exactly: phase, slots, fixtures, difficulties,
        // started, customised. The version header is consumed by Deserialise before this
        // constructor runs.
        phase = (CupPhase)br.ReadInt32();

        // slots
        int slotsCount = br.ReadInt32();
        m_slots = new Dictionary<CupSlotID, CupSlot>(slotsCount);
        for (int i = 0; i < slotsCount; i++)
        {
            CupSlotID slotID = (CupSlotID)br.ReadInt32();
            CupSlot slot = CupSlot.Deserialise(br, this);
            m_slots.Add(slotID, slot);
        }

        // matches
        int matchesCount = br.ReadInt32();
        m_fixtures = new List<Fixture>(matchesCount);
        
        bool loadShootout = true;
        // Old saves may or may not hold shootout scores per fixture. The first fixture is read
        // once with shootout fields to probe: if both read as -1 (the unplayed marker), shootout
        // data is assumed present; otherwise the bytes belonged to the next field and all fixtures
        // are read without them.
        if (createdOldFormat)
        {
            long pos = br.BaseStream.Position;
            Fixture firstFixture = Fixture.Deserialise(br, this, true);
            loadShootout = firstFixture.homeShootoutScore == -1 && firstFixture.awayShootoutScore == -1;
            // Rewind so the loop below reads the first fixture again with the decided layout;
            // without this the first fixture would be consumed twice.
            br.BaseStream.Seek(pos, SeekOrigin.Begin);
        }

        for (int i = 0; i < matchesCount; i++)
        {
            Fixture match = Fixture.Deserialise(br, this, loadShootout);
            m_fixtures.Add(match);
        }

        // AI difficulty
        if (createdOldFormat)
        {
            AIDifficulty = AISkillLevel.Amateur;
            keeperDifficulty = AISkillLevel.Amateur;
        }
        else
        {
            AIDifficulty = (AISkillLevel)br.ReadInt32();
            keeperDifficulty = (AISkillLevel)br.ReadInt32();
        }

        started = br.ReadBoolean();
        customised = br.ReadBoolean();
        // Marking an old-format cup as changed forces a resave, which rewrites it in the current
        // layout.
        changed = createdOldFormat; // old format save will be erased upon saving process, so the cup is changed

        Debug.Log("Cup created from save (" + (createdOldFormat ? "old format" : "v" + saveVersion) + ")");
        Log();
    }

    //////////
    // PUBLIC METHODS
    // find team stored in given slot
    public TeamID GetTeamBySlot(CupSlotID slotID, bool evaluate = false)
    {
        CupSlot slot;
        if (m_slots.TryGetValue(slotID, out slot))
            return slot.value;

        return TeamID.Unknown;
    }
    // find control type of given slot
    public SlotControl GetSlotControl(CupSlotID slotID)
    {
        CupSlot slot;
        if (m_slots.TryGetValue(slotID, out slot))
            return slot.control;
        return SlotControl.P1;
    }

    // find a fixture by its ID
    // (params) fixtureID : the ID of the fixture
    // (return) the fixture matching the given ID, or null if not found
    public Fixture FindFixtureByID(int fixtureID)
    {
        return m_fixtures.Find((f) => f.orderID == fixtureID);
    }

    // find a fixture between two teams
    // (params) homeTeam : competitor set as playing home - awayTeam : competitor set as playing away - strict : whether or not home and away teams should be in place in the fixture
    // (return) the fixture matching the given criteria, or null if not found
    public Fixture FindFixtureBetween(CupSlotID homeTeam, CupSlotID awayTeam, bool strict = true)
    {
        return m_fixtures.Find((f) => (f.homeSlot == homeTeam && f.awaySlot == awayTeam) || (!strict && (f.awaySlot == homeTeam && f.homeSlot == awayTeam)));
    }

    // find a fixture between two teams
    // (params) homeTeam : competitor set as playing home - awayTeam : competitor set as playing away - strict : whether or not home and away teams should be in place in the fixture
    // (return) the fixture matching the given criteria, or null if not found
    public Fixture FindFixtureBetween(TeamID homeTeam, TeamID awayTeam, bool strict = true)
    {
        return m_fixtures.Find((f) => (f.homeTeam == homeTeam && f.awayTeam == awayTeam) || (!strict && (f.awayTeam == homeTeam && f.homeTeam == awayTeam)));
    }

    // finds the next unplayed fixture in chronological order
    // (return) next fixture in the cup
    public Fixture FindNextFixture()
    {
        return m_fixtures.FirstOrDefault((f) => !f.played);
    }

    public Fixture FindLastPlayedFixture()
    {
        return m_fixtures.LastOrDefault((f) => f.played);
    }

    // find all fixtures in given phase
    // (params) phase : the phase in which to look - playedOnly : whether non played fixtures should be counted in results
    // (return) the fixtures matching the given phase
    public Fixture[] GetPhaseFixtures(CupPhase phase, bool playedOnly = false)
    {
        return m_fixtures.Where((f) => f.phase == phase && (!playedOnly || f.played)).ToArray();
    }

    // find the fixtures a team has played
    // (params) team : the competitor to look for
    // (return) the fixtures of the given competitor
    public Fixture[] GetTeamFixtures(TeamID team, bool playedOnly = true)
    {
        return m_fixtures.Where((f) => (!playedOnly || f.played) && (f.homeTeam == team || f.awayTeam == team)).ToArray();
    }



    // notice that the given fixture has been played
    public void PlayedMatch(int matchID, int homeScore, int awayScore, int homeShootout = -1, int awayShootout = -1)
    {
        var fixture = FindFixtureByID(matchID);
        PlayedMatch(fixture, homeScore, awayScore, homeShootout, awayShootout);
    }
    public void PlayedMatch(Fixture f, int homeScore, int awayScore, int homeShootout = -1, int awayShootout = -1)
    {
        if (f == null) return;
        f.RegisterResult(homeScore, awayScore, homeShootout, awayShootout);
        started = true;
        changed = true;
        UpdateCupStatus();
    }

    /// <summary>
    /// Runs after every result. When no unplayed fixture remains the cup is over and the winner
    /// slot K0 is resolved. When the next fixture belongs to a different phase, that phase's slots
    /// are filled first, so the teams are known before the fixture is shown or played.
    /// </summary>
    public void UpdateCupStatus()
    {
        Fixture nextFixture = FindNextFixture();
        if (nextFixture == null)
        {
            // Cup is over, let's update the winner
            m_slots[CupSlotID.K0].FetchValue();
            return;
        }

        if (nextFixture.phase != this.phase)
        {
            // Eliminatory phase is starting, let's generate it
            StartPhase(nextFixture.phase);
        }
    }

    // open the next phase of the tournament, feed it with teams coming from the previous one
    // (params) newPhase : the new phase being opened
    public void StartPhase(CupPhase newPhase)
    {
        // Slots are fetched before phase is updated. Best-third resolution reads the Round of 16
        // fixtures as they stand, so the order in which these slots are fetched affects which
        // third-placed team lands where.
        Fixture[] fixtures = GetPhaseFixtures(newPhase);
        foreach (var f in fixtures)
        {
            m_slots[f.homeSlot].FetchValue();
            m_slots[f.awaySlot].FetchValue();
        }

        phase = newPhase;
    }

    public CupStats GetTeamStats(TeamID team)
    {
        Fixture[] played = GetTeamFixtures(team);
        return new CupStats(this, team, played);
    }
    public CupStats GetTeamStatsInSlot(CupSlotID slot)
    {
        var team = GetTeamBySlot(slot);
        if (team == TeamID.Unknown)  return null;
        return GetTeamStats(team);
    }

    // create a new balanced random cup
    public void RandomiseGroups()
    {
        List<CupSlotID> all = new List<CupSlotID>();
        var groupIDs = (CupGroupID[])Enum.GetValues(typeof(CupGroupID));
        for (int i = 0; i < groupIDs.Length; i++)
            all.AddRange(GetGroupSlotsSorted(groupIDs[i]));
        
        List<TeamID> reordered = new List<TeamID>();
        foreach (CupSlotID s in all)
            reordered.Add(GetTeamBySlot(s));
        reordered = Randomizer.Shuffle(reordered).ToList();

        for (int i = 0; i < all.Count; i++)
            m_slots[all[i]].SetValue(reordered[i]);
        
        customised = true;
    }

    public void FillSlot(CupSlotID slot, TeamID team, SlotControl control)
    {
        ChangeTeam(slot, team);
        ChangeControl(slot, control);
    }

    public void ChangeTeam(CupSlotID slot, TeamID team)
    {
        changed |= (team != m_slots[slot].value);
        m_slots[slot].SetValue(team);
    }

    public void ChangeControl(CupSlotID slot, SlotControl control)
    {
        changed |= (control != m_slots[slot].control);
        m_slots[slot].control = control;
    }

    public void Log(bool slots = true, bool fixtures = true, bool stats = true)
    {
        string log = "European Cup 2016 :";
        log += "\nstarted : " + started;
        log += "\ncustomised : " + customised;
        log += "\nchanged since loaded : " + changed;
        log += "\nAI difficulty level : " + AIDifficulty;
        log += "\nKeeper difficulty level : " + keeperDifficulty;
        log += "\n";

        if (slots)
        {
            log += "\nSLOTS :\n";
            foreach (var p in m_slots)
                log += string.Format("{0,3} => ({1,5}) {2}\n", p.Key, p.Value.valueSet, p.Value.value);
        }

        if (fixtures)
        {
            log += "\nFIXTURES :\n";
            foreach (var f in m_fixtures)
            {
                log += string.Format("[{0,2}] ({1,13}) - <{2,3}> ({3,3}) {4,20} {8,14} {5,20} ({6,3}) <{7,3}>"
                                       , f.orderID, f.phase, f.homeSlot, GetSlotControl(f.homeSlot), f.homeTeam.ToString().ToUpper()
                                       , f.awayTeam.ToString().ToUpper(), GetSlotControl(f.awaySlot), f.awaySlot, "VS");
                if (f.played)
                {
                    log += string.Format("\tresult : {0,2} - {1,2}", f.homeScore, f.awayScore);
                    if (f.playedShootout)
                        log += string.Format(" (shootout : {0,2} - {1,2})", f.homeShootoutScore, f.awayShootoutScore);
                }
                log += "\n";
            }
        }

        if(stats)
        {
            log += "\nSTATS :\n";
            List<CupSlotID> allgroups = new List<CupSlotID>();
            allgroups.AddRange(GetGroupSlots(CupGroupID.A));
            allgroups.AddRange(GetGroupSlots(CupGroupID.B));
            allgroups.AddRange(GetGroupSlots(CupGroupID.C));
            allgroups.AddRange(GetGroupSlots(CupGroupID.D));
            allgroups.AddRange(GetGroupSlots(CupGroupID.E));
            allgroups.AddRange(GetGroupSlots(CupGroupID.F));
            foreach (var gs in allgroups)
            {
                var stat = GetTeamStatsInSlot(gs);
                log += stat.ToString() + "\n";
            }
        }

        Debug.Log(log);
    }

    //////////
    // SERIALISATION AND DESERIALISATION

    public void Serialise(BinaryWriter bw)
    {
        // identifier and version
        SaveSystem.WriteVersion(VERSION_TOKEN, CURRENT_VERSION, bw);

        bw.Write((int)phase);
        
        // slots
        bw.Write(m_slots.Count);
        foreach (var p in m_slots)
        {
            bw.Write((int)p.Key);
            p.Value.Serialise(bw);
        }

        // matches
        bw.Write(m_fixtures.Count);
        foreach (var f in m_fixtures)
            f.Serialise(bw);

        bw.Write((int)AIDifficulty);
        bw.Write((int)keeperDifficulty);
        
        bw.Write(started);
        bw.Write(customised);
    }

    public byte[] Serialise()
    {
        MemoryStream msData = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(msData);
        Serialise(bw);
        // GetBuffer returns the whole internal buffer, which can be longer than the data written.
        // Readers rely on the version header and counts rather than on the array length.
        return msData.GetBuffer();
    }

    public static Cup Deserialise(BinaryReader br)
    {
        // A missing reader or an empty stream starts a fresh cup from the database rather than
        // failing.
        if (br == null || br.BaseStream.Length <= 0)
            return new Cup();   // no data, create a new one
        
        // identifier and version
        string saveVersion = SaveSystem.ReadVersion(VERSION_TOKEN, br);
        if (string.IsNullOrEmpty(saveVersion))
        {
            Debug.Log("Cup save has no save version.");
            // Data without a version header is read from offset 0, so the header probe must not
            // consume bytes.
            br.BaseStream.Seek(0, SeekOrigin.Begin);
        }
        else
        {
            Debug.Log("Cup save version is " + saveVersion + ", current is " + CURRENT_VERSION);
        }

        return new Cup(br, saveVersion);
    }

    public void OnSaved()
    {
        changed = false;
    }

    /// <summary>
    /// The trophy is awarded only when the cup is over, K0 is not CPU-controlled, and exactly one
    /// of the 24 group slots is human. Any hot-seat setup with two or more humans earns nothing.
    /// </summary>
    public void CheckTrophy()
    {
        if (!over) return;
        // the winner must be controlled by a human
        if (GetSlotControl(CupSlotID.K0) == SlotControl.CPU) return;
        // one single human = won with single player
        int humanCount = 0;
        var groupSlots = GetAllGroupSlots();
        for (int i = 0; i < groupSlots.Length; i++)
            humanCount += GetSlotControl(groupSlots[i]) != SlotControl.CPU ? 1 : 0;
        if (humanCount != 1) return;

        // WIN
        TrophyManager.AwardTrophy(KORTrophy.EuroCupChampion);
    }

    //////////
    // FUTURE TEAMS ASSIGNMENT

    // check if given team is registered in the cup
    // (params) team : the competitor to look for - (out) slot : the slot where the competitor lays
    // (return) whether or not the team is in the cup already
    public bool IsTeamEnlisted(TeamID team, out CupSlotID slot)
    {
        foreach (KeyValuePair<CupSlotID, CupSlot> p in m_slots)
        {
            if (p.Value.value == team)
            {
                slot = p.Key;
                return true;
            }
        }
        slot = CupSlotID.K0;
        return false;
    }

    /// <summary>
    /// Maps each knockout slot's assigner to the slot whose team it should copy. Group placings are
    /// read from the live standings. For knockout winners, null is returned until the deciding
    /// fixture is played and has a winner.
    /// </summary>
    public CupSlot FetchValue(SlotAssigner algo)
    {
        switch (algo)
        {
            case SlotAssigner.RA1:      return GetRunnerUp(CupGroupID.A);
            case SlotAssigner.RC1:      return GetRunnerUp(CupGroupID.C);
            
            case SlotAssigner.RB0:      return GetWinner(CupGroupID.B);
            case SlotAssigner.RTACD:    return GetBestThird(CupGroupID.A, CupGroupID.C, CupGroupID.D);
            
            case SlotAssigner.RD0:      return GetWinner(CupGroupID.D);
            case SlotAssigner.RTBEF:    return GetBestThird(CupGroupID.B, CupGroupID.E, CupGroupID.F);
            
            case SlotAssigner.RA0:      return GetWinner(CupGroupID.A);
            case SlotAssigner.RTCDE:    return GetBestThird(CupGroupID.C, CupGroupID.D, CupGroupID.E);

            case SlotAssigner.RC0:      return GetWinner(CupGroupID.C);
            case SlotAssigner.RTABF:    return GetBestThird(CupGroupID.A, CupGroupID.B, CupGroupID.F);
            
            case SlotAssigner.RF0:      return GetWinner(CupGroupID.F);
            case SlotAssigner.RE1:      return GetRunnerUp(CupGroupID.E);
            
            case SlotAssigner.RE0:      return GetWinner(CupGroupID.E);
            case SlotAssigner.RD1:      return GetRunnerUp(CupGroupID.D);
            
            case SlotAssigner.RB1:      return GetRunnerUp(CupGroupID.B);
            case SlotAssigner.RF1:      return GetRunnerUp(CupGroupID.F);
            
            case SlotAssigner.WG0:      return WinnerOf(CupSlotID.G0, CupSlotID.G1);
            case SlotAssigner.WG4:      return WinnerOf(CupSlotID.G4, CupSlotID.G5);
            case SlotAssigner.WG2:      return WinnerOf(CupSlotID.G2, CupSlotID.G3);
            case SlotAssigner.WG10:     return WinnerOf(CupSlotID.G10, CupSlotID.G11);
            case SlotAssigner.WG8:      return WinnerOf(CupSlotID.G8, CupSlotID.G9);
            case SlotAssigner.WG12:     return WinnerOf(CupSlotID.G12, CupSlotID.G13);
            case SlotAssigner.WG6:      return WinnerOf(CupSlotID.G6, CupSlotID.G7);
            case SlotAssigner.WG14:     return WinnerOf(CupSlotID.G14, CupSlotID.G15);
            
            case SlotAssigner.WH0:      return WinnerOf(CupSlotID.H0, CupSlotID.H1);
            case SlotAssigner.WH2:      return WinnerOf(CupSlotID.H2, CupSlotID.H3);
            case SlotAssigner.WH4:      return WinnerOf(CupSlotID.H4, CupSlotID.H5);
            case SlotAssigner.WH6:      return WinnerOf(CupSlotID.H6, CupSlotID.H7);
            
            case SlotAssigner.WI0:      return WinnerOf(CupSlotID.I0, CupSlotID.I1);
            case SlotAssigner.WI2:      return WinnerOf(CupSlotID.I2, CupSlotID.I3);
            
            case SlotAssigner.WJ0:      return WinnerOf(CupSlotID.J0, CupSlotID.J1);
        }
        return null;
    }

    private CupSlot GetWinner(CupGroupID groupID)
    {
        var ordered = GetGroupSlotsSorted(groupID);
        return m_slots[ordered[0]];
    }

    private CupSlot GetRunnerUp(CupGroupID groupID)
    {
        var ordered = GetGroupSlotsSorted(groupID);
        return m_slots[ordered[1]];
    }

    /// <summary>
    /// Each group contributes its third-placed slot, at index 2 of the sorted standings. Among
    /// those three, the best one not already placed in the Round of 16 is chosen.
    /// </summary>
    private CupSlot GetBestThird(CupGroupID group1, CupGroupID group2, CupGroupID group3)
    {
        CupSlotID bestThird;

        List<CupSlotID> allThirds = new List<CupSlotID>();
        allThirds.Add(GetGroupSlotsSorted(group1)[2]);
        allThirds.Add(GetGroupSlotsSorted(group2)[2]);
        allThirds.Add(GetGroupSlotsSorted(group3)[2]);

        bestThird = GetBestUnselectedThird(allThirds);

        return m_slots[bestThird];
    }
    /// <summary>
    /// Teams already placed in a Round of 16 fixture are skipped, so one third-placed team can
    /// never fill two slots. If every candidate is already placed, statsList is empty and the else
    /// branch indexes past its end.
    /// </summary>
    private CupSlotID GetBestUnselectedThird(List<CupSlotID> thirds)
    {
        var preRound = GetPhaseFixtures(CupPhase.RoundOf16);
        List<TeamID> placedTeams = new List<TeamID>();
        foreach (var f in preRound)
        {
            if (f.homeTeam != TeamID.Unknown)   placedTeams.Add(f.homeTeam);
            if (f.awayTeam != TeamID.Unknown)   placedTeams.Add(f.awayTeam);
        }

        Dictionary<TeamID, CupSlotID> mapping = new Dictionary<TeamID, CupSlotID>();
        List<CupStats> statsList = new List<CupStats>();
        for (int i = 0; i < thirds.Count; i++)
        {
            TeamID team = GetTeamBySlot(thirds[i]);
            if (placedTeams.Contains(team))     continue;
            statsList.Add(GetTeamStats(team));
            mapping.Add(team, thirds[i]);
        }
        TeamID best = TeamID.Unknown;
        if (statsList.Count == 1)
        {
            best = statsList[0].team;
        }
        else
        {
            // Points first, then goal difference, then goals for.
            Comparison<CupStats> order = (a, b) => a.points != b.points ? CupStats.SortByPoints(a, b)
                : a.goalDiff != b.goalDiff ? CupStats.SortByGoalDiff(a, b) : CupStats.SortByGoalsFor(a, b);
            statsList.Sort(order);

            // On a remaining tie, the candidate with the lowest CupSlotID enum value wins, giving
            // a fixed result independent of sort stability.
            if (order(statsList[0], statsList[1]) == 0)
            {
                best = statsList[0].team;
                for (int i = 1; i < statsList.Count; i++)
                {
                    TeamID competitor = statsList[i].team;
                    // Only the candidates level with the best on all three are compared.
                    if (order(statsList[i], statsList[0]) == 0 && mapping[competitor] < mapping[best])
                        best = competitor;
                }
            }
            else
            {
                best = statsList[0].team;
            }
        }
        return mapping[best];
    }

    private CupSlot WinnerOf(CupSlotID slotA, CupSlotID slotB)
    {
        Fixture f = FindFixtureBetween(slotA, slotB);
        if (f == null)                                  return null;
        if (f.played == false)                          return null;
        if (f.winner == TeamID.Unknown)                 return null;

        // Returns the slot that holds the winner, not a copy of the team, so the caller reads its
        // value from that slot.
        return f.winner == f.homeTeam ? m_slots[f.homeSlot] : m_slots[f.awaySlot];
    }

    //////////
    // GROUPS
    // get all slots linked to one group
    // (params) groupID : the group to search for
    // (return) all the slots matching criteria, in the order of definition in enum
    public static CupSlotID[] GetGroupSlots(CupGroupID groupID)
    {
        CupSlotID[] slots = null;
        switch (groupID)
        {
            case CupGroupID.A:  slots = new CupSlotID[] { CupSlotID.A0, CupSlotID.A1, CupSlotID.A2, CupSlotID.A3 };    break;
            case CupGroupID.B:  slots = new CupSlotID[] { CupSlotID.B0, CupSlotID.B1, CupSlotID.B2, CupSlotID.B3 };    break;
            case CupGroupID.C:  slots = new CupSlotID[] { CupSlotID.C0, CupSlotID.C1, CupSlotID.C2, CupSlotID.C3 };    break;
            case CupGroupID.D:  slots = new CupSlotID[] { CupSlotID.D0, CupSlotID.D1, CupSlotID.D2, CupSlotID.D3 };    break;
            case CupGroupID.E:  slots = new CupSlotID[] { CupSlotID.E0, CupSlotID.E1, CupSlotID.E2, CupSlotID.E3 };    break;
            case CupGroupID.F:  slots = new CupSlotID[] { CupSlotID.F0, CupSlotID.F1, CupSlotID.F2, CupSlotID.F3 };    break;
        }
        return slots;
    }
    /// <summary>
    /// Sorts the four slots by points, splits them into runs of equal points, then breaks each run
    /// with head-to-head stats. For example, points 7,4,4,1 give the runs [7],[4,4],[1], and only
    /// the middle run needs resolving.
    /// </summary>
    public CupSlotID[] GetGroupSlotsSorted(CupGroupID groupID)
    {
        CupSlotID[] slots = GetGroupSlots(groupID);
        Array.Sort(slots, SortGroupByPoints);
        // GetRepartition relies on slots being already sorted, since it only compares neighbours.
        var repartition = GetRepartition(slots, (slotA, slotB) => GetTeamStatsInSlot(slotA).points == GetTeamStatsInSlot(slotB).points);

        List<CupSlotID> reordering = new List<CupSlotID>();
        for (int i = 0; i < repartition.Count; i++)
        {
            List<CupSlotID> manyEqualities = repartition[i];
            reordering.AddRange(ResolveEqualities(manyEqualities));
        }
        slots = reordering.ToArray();

        return slots;
    }
    public CupGroupID GetGroupFromSlot(CupSlotID slotID)
    {
        switch (slotID)
        {
            case CupSlotID.A0:
            case CupSlotID.A1:
            case CupSlotID.A2:
            case CupSlotID.A3:      return CupGroupID.A;
            
            case CupSlotID.B0:
            case CupSlotID.B1:
            case CupSlotID.B2:
            case CupSlotID.B3:      return CupGroupID.B;
            
            case CupSlotID.C0:
            case CupSlotID.C1:
            case CupSlotID.C2:
            case CupSlotID.C3:      return CupGroupID.C;
            
            case CupSlotID.D0:
            case CupSlotID.D1:
            case CupSlotID.D2:
            case CupSlotID.D3:      return CupGroupID.D;
            
            case CupSlotID.E0:
            case CupSlotID.E1:
            case CupSlotID.E2:
            case CupSlotID.E3:      return CupGroupID.E;
            
            case CupSlotID.F0:
            case CupSlotID.F1:
            case CupSlotID.F2:
            case CupSlotID.F3:      return CupGroupID.F;
        }
        // Knockout slots fall through to group A.
        return CupGroupID.A;
    }
    // orders two competitor slots, depending on the group stats
    // ! not very efficient : calls method to compute stats two times per slot
    // (params) t1 & t2 : slots to sort
    private int SortGroupByPoints(CupSlotID t1, CupSlotID t2)
    {
        CupStats aStats = GetTeamStatsInSlot(t1);
        CupStats bStats = GetTeamStatsInSlot(t2);
        return CupStats.SortByPoints(aStats, bStats);
    }

    private static CupSlotID[] GetAllGroupSlots()
    {
        return new CupSlotID[] {
                                CupSlotID.A0, CupSlotID.A1, CupSlotID.A2, CupSlotID.A3,
                                CupSlotID.B0, CupSlotID.B1, CupSlotID.B2, CupSlotID.B3,
                                CupSlotID.C0, CupSlotID.C1, CupSlotID.C2, CupSlotID.C3,
                                CupSlotID.D0, CupSlotID.D1, CupSlotID.D2, CupSlotID.D3,
                                CupSlotID.E0, CupSlotID.E1, CupSlotID.E2, CupSlotID.E3,
                                CupSlotID.F0, CupSlotID.F1, CupSlotID.F2, CupSlotID.F3
        };
    }

    //////////
    // MATH FUNCTIONS

    // For an ordered set of elements, constructs equal parts, meaning every group of elements for which the given
    // method says they are equal will be joint together.
    public List<List<T>> GetRepartition<T>(IEnumerable<T> elements, Func<T, T, bool> sameValue)
    {
        List<List<T>> repartition = new List<List<T>>();
        repartition.Add(new List<T>());
        // Count() and ElementAt() re-walk a non-list enumerable on every call, so this loop is
        // quadratic for such inputs.
        for (int i = 0; i < elements.Count(); i++)
        {
            T element = elements.ElementAt(i);
            repartition.Last().Add(element);

            if (i + 1 < elements.Count() && !sameValue(element, elements.ElementAt(i + 1)))
                repartition.Add(new List<T>());
        }
        return repartition;
    }
    /// <summary>
    /// Same partitioning as above, but it stores getElement(item) while comparing the original
    /// items. It is used to group stats while returning their slots.
    /// </summary>
    public List<List<T>> GetRepartition<T, U>(IEnumerable<U> elements, Func<U, U, bool> sameValue, Func<U, T> getElement)
    {
        List<List<T>> repartition = new List<List<T>>();
        repartition.Add(new List<T>());
        for (int i = 0; i < elements.Count(); i++)
        {
            U element = elements.ElementAt(i);
            repartition.Last().Add(getElement(element));

            if (i + 1 < elements.Count() && !sameValue(element, elements.ElementAt(i + 1)))
                repartition.Add(new List<T>());
        }
        return repartition;
    }

    /// <summary>
    /// Head-to-head resolution: each tied team's stats count only the fixtures against the other
    /// tied teams. Points are compared first, then goal difference, then goals for.
    /// </summary>
    public List<CupSlotID> ResolveEqualities(List<CupSlotID> equalities)
    {
        if (equalities == null || equalities.Count <= 0)
            return new List<CupSlotID>();

        if (equalities.Count == 1)
            return equalities;

        Dictionary<TeamID, CupSlotID> mapping = new Dictionary<TeamID, CupSlotID>();
        List<CupStats> teamStats = new List<CupStats>(equalities.Count);
        for (int i = 0; i < equalities.Count; i++)
        {
            TeamID team = GetTeamBySlot(equalities[i]);
            mapping.Add(team, equalities[i]);

            List<Fixture> fixtures = new List<Fixture>(equalities.Count - 1);
            for (int fi = 0; fi < equalities.Count; fi++)
            {
                if (i == fi)    continue;
                // Non-strict lookup finds the meeting whichever side was home. Group pairs are
                // assumed to meet exactly once.
                fixtures.Add(FindFixtureBetween(equalities[i], equalities[fi], false));
            }

            teamStats.Add(new CupStats(this, team, fixtures.ToArray()));
        }

        // A single part means the criterion separated nobody. A part count equal to the tie size
        // means everyone was separated.
        var repartition = SortTeamsByPoints(equalities, teamStats, mapping);
        if (repartition.Count == 1)
        {
            // still equalities => check in goal diff
            repartition = SortTeamsByGoalDiff(equalities, teamStats, mapping);
            if (repartition.Count == 1)
            {
                // still equalities => check in scored
                repartition = SortTeamsByGoalsFor(equalities, teamStats, mapping);
            }
        }

        // When head-to-head leaves everyone tied, this falls back to overall goal difference, then
        // overall goals for. Points are skipped because the teams are already level on them.
        if (repartition.Count == 1)
        {
            // EXCEPTIONAL : there are some ex aequo within the same team
            //  => check in relation group stats
            List<CupStats> globalTeamStats = new List<CupStats>(equalities.Count);
            for (int i = 0; i < equalities.Count; i++)
                globalTeamStats.Add(GetTeamStatsInSlot(equalities[i]));
            repartition = SortTeamsByGoalDiff(equalities, globalTeamStats, mapping);
            if (repartition.Count == 1)
            {
                repartition = SortTeamsByGoalsFor(equalities, globalTeamStats, mapping);
            }
        }
        else if (repartition.Count != equalities.Count)
        {
            // some equalities are left => recursive call of equalities resolution
            List<CupSlotID> sorted = new List<CupSlotID>();
            foreach (var r in repartition)
            {
                sorted.AddRange(ResolveEqualities(r));
            }
            return sorted;
        }

        // Any tie still left is ordered by CupSlotID enum value, giving a fixed order; a split the
        // criteria made is kept.
        if (repartition.Count != equalities.Count)
        {
            // Take the teams in a deterministic order => alphabetical order within each part
            //  to make the behaviour as fair as a ready-to-go solution as possible
            List<CupSlotID> ordered = new List<CupSlotID>();
            foreach (var r in repartition)
            {
                r.Sort();
                ordered.AddRange(r);
            }
            return ordered;
        }

        List<CupSlotID> result = new List<CupSlotID>();
        foreach (var r in repartition)
        {
            result.AddRange(r);
        }
        return result;
    }

    private List<List<CupSlotID>> SortTeamsByPoints(List<CupSlotID> slots, List<CupStats> teamStats, Dictionary<TeamID, CupSlotID> mapping)
    {
        return SortTeamsByCriteria(slots, teamStats, mapping, CupStats.SortByPoints, (statA, statB) => statA.points == statB.points);
    }

    private List<List<CupSlotID>> SortTeamsByGoalDiff(List<CupSlotID> slots, List<CupStats> teamStats, Dictionary<TeamID, CupSlotID> mapping)
    {
        return SortTeamsByCriteria(slots, teamStats, mapping, CupStats.SortByGoalDiff, (statA, statB) => statA.goalDiff == statB.goalDiff);
    }

    private List<List<CupSlotID>> SortTeamsByGoalsFor(List<CupSlotID> slots, List<CupStats> teamStats, Dictionary<TeamID, CupSlotID> mapping)
    {
        return SortTeamsByCriteria(slots, teamStats, mapping, CupStats.SortByGoalsFor, (statA, statB) => statA.goalsFor == statB.goalsFor);
    }

    /// <summary>
    /// The stats list is sorted in place, and the parts come back as slots through the mapping. A
    /// single slot is returned as one part without sorting.
    /// </summary>
    private List<List<CupSlotID>> SortTeamsByCriteria(List<CupSlotID> slots, List<CupStats> teamStats, Dictionary<TeamID, CupSlotID> mapping,
                                                      Comparison<CupStats> sorter, Func<CupStats, CupStats, bool> partitioner)
    {
        List<List<CupSlotID>> repartition;
        if (slots.Count == 1)
        {
            repartition = new List<List<CupSlotID>>();
            repartition.Add(slots);
            return repartition;
        }
        teamStats.Sort(sorter);
        repartition = GetRepartition(teamStats, partitioner, (stat) => mapping[stat.team]);
        return repartition;
    }
}
