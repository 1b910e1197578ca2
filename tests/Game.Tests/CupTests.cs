using System.IO;
using Xunit;

namespace Game.Tests
{
    public class CupTests
    {
        /// A new cup, in a game whose saves go to the host's folder.
        static Cup NewCup()
        {
            SaveSystem.Init();
            SessionData.Init(null);
            return new Cup();
        }

        /// The group fixture between two slots, whichever is at home, given the slots' goals.
        static void Play(Cup cup, CupSlotID a, CupSlotID b, int goalsA, int goalsB)
        {
            Fixture f = cup.FindFixtureBetween(a, b, false);
            if (f.homeSlot == a) cup.PlayedMatch(f, goalsA, goalsB);
            else cup.PlayedMatch(f, goalsB, goalsA);
        }

        /// Every group fixture: the lower slot of a group beats the higher 1-0, unless given.
        static void PlayGroups(Cup cup, params (CupSlotID a, CupSlotID b, int ga, int gb)[] results)
        {
            foreach (CupGroupID group in System.Enum.GetValues(typeof(CupGroupID)))
            {
                CupSlotID[] slots = Cup.GetGroupSlots(group);
                System.Array.Sort(slots);
                for (int i = 0; i < slots.Length; i++)
                    for (int j = i + 1; j < slots.Length; j++)
                    {
                        int k = System.Array.FindIndex(results, x => x.a == slots[i] && x.b == slots[j]);
                        if (k >= 0) Play(cup, slots[i], slots[j], results[k].ga, results[k].gb);
                        else Play(cup, slots[i], slots[j], 1, 0);
                    }
            }
        }

        [Fact]
        public void AGroupIsOrderedByPointsThenHeadToHeadThenGoalDifference()
        {
            using (new Host())
            {
                Cup cup = NewCup();
                // A: A1 and A2 level on 4 points; A1 won their meeting, A2 has the better goal difference.
                Play(cup, CupSlotID.A0, CupSlotID.A1, 1, 0);
                Play(cup, CupSlotID.A0, CupSlotID.A2, 0, 0);
                Play(cup, CupSlotID.A0, CupSlotID.A3, 1, 0);
                Play(cup, CupSlotID.A1, CupSlotID.A2, 1, 0);
                Play(cup, CupSlotID.A1, CupSlotID.A3, 0, 0);
                Play(cup, CupSlotID.A2, CupSlotID.A3, 5, 0);
                Assert.Equal(new[] { CupSlotID.A0, CupSlotID.A1, CupSlotID.A2, CupSlotID.A3 }, cup.GetGroupSlotsSorted(CupGroupID.A));

                // B: B0, B1, B2 level on 5 points, all their meetings 1-1: goal difference against B3
                // puts B2 first; B0 and B1, level on it too, stay in slot order.
                Play(cup, CupSlotID.B0, CupSlotID.B1, 1, 1);
                Play(cup, CupSlotID.B0, CupSlotID.B2, 1, 1);
                Play(cup, CupSlotID.B1, CupSlotID.B2, 1, 1);
                Play(cup, CupSlotID.B0, CupSlotID.B3, 1, 0);
                Play(cup, CupSlotID.B1, CupSlotID.B3, 1, 0);
                Play(cup, CupSlotID.B2, CupSlotID.B3, 3, 0);
                Assert.Equal(new[] { CupSlotID.B2, CupSlotID.B0, CupSlotID.B1, CupSlotID.B3 }, cup.GetGroupSlotsSorted(CupGroupID.B));
            }
        }

        [Fact]
        public void TheBestThirdIsChosenByPointsBeforeGoalDifference()
        {
            using (new Host())
            {
                Cup cup = NewCup();
                PlayGroups(cup,
                    // A's third: 4 points, goal difference 0.
                    (CupSlotID.A1, CupSlotID.A2, 0, 0),
                    // C's third: 4 points, goal difference +1.
                    (CupSlotID.C1, CupSlotID.C2, 0, 0), (CupSlotID.C1, CupSlotID.C3, 2, 0), (CupSlotID.C2, CupSlotID.C3, 2, 0),
                    // D's third: 3 points, goal difference +4.
                    (CupSlotID.D2, CupSlotID.D3, 6, 0));
                Assert.Equal(CupSlotID.C2, cup.GetGroupSlotsSorted(CupGroupID.C)[2]);
                Assert.Equal(CupPhase.RoundOf16, cup.phase);
                // Round of 16 fixture 37: winner of B against the best third of A, C and D.
                Assert.Equal(cup.GetTeamBySlot(CupSlotID.C2), cup.FindFixtureByID(37).awayTeam);
            }
        }

        [Fact]
        public void KnockoutWinnersFillTheNextRoundAndADrawGoesToTheShootOut()
        {
            using (new Host())
            {
                Cup cup = NewCup();
                PlayGroups(cup);
                Fixture first = cup.FindFixtureByID(36);
                TeamID shootoutWinner = first.awayTeam;
                cup.PlayedMatch(36, 1, 1, 3, 4);
                Assert.Equal(shootoutWinner, first.winner);
                for (int id = 37; id <= 50; id++)
                {
                    Fixture f = cup.FindFixtureByID(id);
                    Assert.NotEqual(TeamID.Unknown, f.homeTeam);
                    Assert.NotEqual(TeamID.Unknown, f.awayTeam);
                    cup.PlayedMatch(f, 2, 0);
                }
                // Quarter-final 44 is the winner of 36 against the winner of 38, and so on to the final.
                Assert.Equal(shootoutWinner, cup.FindFixtureByID(44).homeTeam);
                Assert.Equal(cup.FindFixtureByID(44).winner, cup.FindFixtureByID(48).homeTeam);
                Assert.Equal(cup.FindFixtureByID(48).winner, cup.FindFixtureByID(50).homeTeam);
                Assert.True(cup.over);
                Assert.Equal(cup.FindFixtureByID(50).winner, cup.winner);
            }
        }

        [Fact]
        public void ASavedCupLoadsBackWithItsFixturesAndResults()
        {
            using (new Host())
            {
                Cup cup = NewCup();
                cup.ChangeControl(CupSlotID.A0, SlotControl.P1);
                for (int id = 0; id < 12; id++) cup.PlayedMatch(id, id % 3, 1);
                Assert.True(SaveSystem.SaveCup(cup, null, null));
                Cup loaded = null;
                SaveSystem.LoadCup(br => loaded = Cup.Deserialise(br), null, null);
                Assert.NotNull(loaded);
                Assert.Equal(SlotControl.P1, loaded.GetSlotControl(CupSlotID.A0));
                for (int id = 0; id <= 50; id++)
                {
                    Fixture a = cup.FindFixtureByID(id), b = loaded.FindFixtureByID(id);
                    Assert.Equal((a.homeTeam, a.awayTeam, a.played, a.homeScore, a.awayScore), (b.homeTeam, b.awayTeam, b.played, b.homeScore, b.awayScore));
                }
                Assert.Equal(cup.FindNextFixture().orderID, loaded.FindNextFixture().orderID);
            }
        }
    }
}
