// The cup's screens of the menu scene: the cup's home, the groups set-up, the team pick for a
// slot, and the cup view (group tables, knockout rounds, next match, winner), with the prefabs
// their code makes rows and groups from. Art that is missing is blank.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static void AddCupScreens(MenuScreenManager menus)
        {
            // Home: a new cup goes to the groups set-up, a saved one to the cup view.
            var home = Screen<EuroCupHomeScreen>(menus, "EuroCupHome");
            var list = Buttons(home);
            Button(list, "NewCup", b => home.StartNewCup());
            Button(list, "ContinueCup", b => home.ContinueCup());
            home.newCup = list.transform.GetChild(0).GetComponent<ExtendedButton>();
            Loader(home.newCup.gameObject, ScreenID.EuroCupGroups, ScreenTransition.SlideRight);
            home.continueCup = list.transform.GetChild(1).GetComponent<ExtendedButton>();
            Loader(home.continueCup.gameObject, ScreenID.EuroCupFinals, ScreenTransition.SlideRight);
            home.continueCup.gameObject.AddComponent<DisableWhenSaving>();

            // Groups: the computer's levels, a button to draw the groups again, and the six groups
            // in three columns; the screen's own loader takes it on (its code sets the target).
            var groups = Screen<EuroCupGroupsScreen>(menus, "EuroCupGroups");
            groups.AISettingDisplayer = AISettings(groups.gameObject, 0, 340);
            var draw = UI(groups.gameObject, "RandomiseGroups", 0, 290).AddComponent<ExtendedButton>();
            draw.label = Label(draw.gameObject, "Label", 0, 0, "RandomiseGroups").textComponent;
            draw.onClick.AddListener(groups.RandomiseGroups);
            groups.groupGrid = UI(groups.gameObject, "Groups", 0, 180).AddComponent<GridLayoutGroup>();
            groups.groupGrid.cellSize = new Vector2(400f, 270f);
            Layout(groups.groupGrid.gameObject, 3, 400f, 270f);
            groups.groupPrefab = GroupPrefab();
            Loader(groups.gameObject, ScreenID.EuroCupFinals, ScreenTransition.SlideRight);

            // The team of the slot being changed: one list, the cup's code writes the choice.
            var pick = Screen<TeamSelectionScreenEuroCup>(menus, "TeamSelectionEuroCup");
            pick.team = TeamPicker(pick.gameObject, "Team", 0, TeamSelectionHandler.Side.None, false);

            AddCupView(menus);
        }

        /// The cup view: the group stage (group buttons, the shown group's table, the last match),
        /// the knockout rounds' tables and the next match in one panel, the winner in another, and a
        /// button that plays the computers' matches up to the next human one.
        static void AddCupView(MenuScreenManager menus)
        {
            var view = Screen<EuroCupFinalsScreen>(menus, "EuroCupFinals");
            var stats = UI(view.gameObject, "Stats", 0, 0, typeof(CanvasGroup));
            view.statsGroup = stats.GetComponent<CanvasGroup>();

            var groupStage = UI(stats, "GroupStage", 0, 0).AddComponent<GroupStageDisplayer>();
            groupStage.buttonsTable = (RectTransform)UI(groupStage.gameObject, "GroupButtons", 0, 300).transform;
            Layout(groupStage.buttonsTable.gameObject, 6, 100f, 0f);
            var groupButton = PrefabUI("GroupButton");
            groupButton.AddComponent<ExtendedButton>().label = Label(groupButton, "Label", 0, 0, string.Empty).textComponent;
            groupStage.groupButtonPrefab = Prefab(groupButton).GetComponent<ExtendedButton>();
            StatsRow(UI(groupStage.gameObject, "Header", 0, 250), true);
            groupStage.statsTable = (RectTransform)UI(groupStage.gameObject, "Tables", 0, 210).transform;
            groupStage.statsTablePrefab = StatsTablePrefab();
            var lastMatch = UI(groupStage.gameObject, "LastMatch", 0, 0);
            Label(lastMatch, "Title", 0, 40, "CupLastMatch");
            groupStage.lastMatch = FixtureRow(lastMatch);

            var finals = UI(stats, "FinalsStage", 0, 250).AddComponent<FinalsStageDisplayer>();
            finals.fixturesTablePrefab = FixturesTablePrefab();
            view.finalsStageInfo = finals;
            view.groupStageInfo = groupStage;

            var next = UI(stats, "NextMatch", 0, -180).AddComponent<NextFixtureDisplayer>();
            Label(next.gameObject, "Title", 0, 40, "CupNextMatch");
            next.group = Label(next.gameObject, "Group", -40, 0, string.Empty);
            next.groupLetter = Label(next.gameObject, "GroupLetter", 40, 0, string.Empty);
            next.homeColumn = (RectTransform)UI(next.gameObject, "Home", -200, -40, typeof(HorizontalLayoutGroup)).transform;
            next.homeTeam = Label(next.homeColumn.gameObject, "Team", 0, 0, string.Empty);
            next.homeControl = Label(next.homeColumn.gameObject, "Control", 0, -30, string.Empty);
            next.awayColumn = (RectTransform)UI(next.gameObject, "Away", 200, -40, typeof(HorizontalLayoutGroup)).transform;
            next.awayTeam = Label(next.awayColumn.gameObject, "Team", 0, 0, string.Empty);
            next.awayControl = Label(next.awayColumn.gameObject, "Control", 0, -30, string.Empty);
            view.nextMatch = next;
            AISettings(stats, 0, -290);

            var winner = UI(view.gameObject, "Winner", 0, 0).AddComponent<CupWinnerDisplayer>();
            Label(winner.gameObject, "Title", 0, 200, "CupWinner");
            winner.finalFixture = UI(winner.gameObject, "Final", 0, 120).AddComponent<FixturesTable>();
            winner.finalFixture.itemPrefab = FixtureRowPrefab();
            winner.teamFlag = UI(winner.gameObject, "Flag", 0, 40).AddComponent<AnimatedFlagImage>();
            winner.teamName = Label(winner.gameObject, "Team", 0, -20, string.Empty);
            winner.playerData = Label(winner.gameObject, "Control", 0, -60, string.Empty);
            view.cupWinner = winner;

            // Above the NavBar's Play, with the stats that give way to the winner: simulates the
            // computers' matches one a second.
            var auto = UI(stats, "AutoResolve", 300, -330).AddComponent<ExtendedButton>();
            auto.label = Label(auto.gameObject, "Label", 0, 0, "CupAutoResolve").textComponent;
            auto.onClick.AddListener(view.AutoResolve);
        }

        /// The computer's level and the keeper's, as the cup plays them.
        static AISettingsDisplayer AISettings(GameObject parent, float x, float y)
        {
            var go = UI(parent, "AISettings", x, y);
            var settings = go.AddComponent<AISettingsDisplayer>();
            Label(go, "AITitle", -300, 0, "CupAILevel");
            settings.AILevel = Label(go, "AILevel", -150, 0, string.Empty);
            Label(go, "KeeperTitle", 150, 0, "CupKeeperLevel");
            settings.keeperLevel = Label(go, "KeeperLevel", 300, 0, string.Empty);
            return settings;
        }

        /// A group of the set-up screen: its letter over its slots, one under another; each slot is
        /// the team's flag, its button (opens the team pick) and who plays it (submit steps
        /// through Player 1, Player 2, CPU).
        static CupGroup GroupPrefab()
        {
            var item = PrefabUI("Slot");
            var slot = item.AddComponent<CupGroupItem>();
            slot.flag = UI(item, "Flag", -150, 0).AddComponent<AnimatedFlagImage>();
            slot.countryButton = UI(item, "Country", -60, 0).AddComponent<ExtendedButton>();
            slot.countryButton.label = Label(slot.countryButton.gameObject, "Label", 0, 0, string.Empty).textComponent;
            slot.controlSwitch = UI(item, "Control", 100, 0, typeof(KOCursorTarget)).AddComponent<Switcher>();
            slot.controlSwitch.cursorTarget.allowed = InputSource.Player1 | InputSource.Player2;
            slot.controlSwitch.label = Label(slot.controlSwitch.gameObject, "Label", 0, 0, string.Empty);
            Prefab(item);

            var go = PrefabUI("Group");
            var group = go.AddComponent<CupGroup>();
            group.title = Label(go, "Title", 0, 0, string.Empty);
            group.items = UI(go, "Slots", 0, -40).transform;
            Layout(group.items.gameObject, 1, 0f, 50f);
            group.itemPrefab = slot;
            return Prefab(go).GetComponent<CupGroup>();
        }

        /// A group's table: a row a team, in standing order.
        static CupGroupStatsTable StatsTablePrefab()
        {
            var row = PrefabUI("Team");
            var item = row.AddComponent<CupGroupStatsTableItem>();
            item.flag = UI(row, "Flag", -330, 0).AddComponent<AnimatedFlagImage>();
            item.teamName = Label(row, "Name", -220, 0, string.Empty);
            StatsRow(row, false);
            Text[] cells = row.GetComponentsInChildren<Text>(true).Where(t => t.name.StartsWith("Cell")).ToArray();
            item.played = cells[0]; item.won = cells[1]; item.draws = cells[2]; item.lost = cells[3];
            item.goalsFor = cells[4]; item.goalsAgainst = cells[5]; item.goalDiff = cells[6]; item.points = cells[7];
            Prefab(row);

            var go = PrefabUI("GroupTable", typeof(CanvasGroup));
            var table = go.AddComponent<CupGroupStatsTable>();
            Layout(go, 1, 0f, 40f);
            table.itemPrefab = item;
            return Prefab(go).GetComponent<CupGroupStatsTable>();
        }

        /// The eight number columns of a group table: played, won, drawn, lost, goals for and
        /// against, goal difference, points; the header's are labels.
        static void StatsRow(GameObject row, bool header)
        {
            string[] keys = { "CupPlayed", "CupWon", "CupDrawn", "CupLost", "CupGoalsFor", "CupGoalsAgainst", "CupGoalDiff", "CupPoints" };
            for (int i = 0; i < keys.Length; i++)
            {
                if (header) Label(row, keys[i], -60 + 55 * i, 0, keys[i]);
                else UI(row, "Cell" + i, -60 + 55 * i, 0, typeof(Text));
            }
        }

        /// A knockout round's table: a row a fixture.
        static FixturesTable FixturesTablePrefab()
        {
            var go = PrefabUI("Round");
            go.AddComponent<FixturesTable>().itemPrefab = FixtureRowPrefab();
            Layout(go, 1, 0f, 40f);
            return Prefab(go).GetComponent<FixturesTable>();
        }

        static FixtureTableItem FixtureRowPrefab()
        {
            var go = PrefabUI("Fixture");
            FixtureRow(go);
            return Prefab(go).GetComponent<FixtureTableItem>();
        }

        /// A fixture: home flag, name, score and shoot-out score, then the away side's, mirrored.
        static FixtureTableItem FixtureRow(GameObject go)
        {
            var row = go.AddComponent<FixtureTableItem>();
            row.homeFlag = UI(go, "HomeFlag", -250, 0).AddComponent<AnimatedFlagImage>();
            row.homeTeam = Label(go, "HomeTeam", -150, 0, string.Empty);
            row.homeScore = Label(go, "HomeScore", -50, 0, string.Empty);
            row.homeShootoutScore = Label(go, "HomeShootout", -20, 0, string.Empty);
            row.awayShootoutScore = Label(go, "AwayShootout", 20, 0, string.Empty);
            row.awayScore = Label(go, "AwayScore", 50, 0, string.Empty);
            row.awayTeam = Label(go, "AwayTeam", 150, 0, string.Empty);
            row.awayFlag = UI(go, "AwayFlag", 250, 0).AddComponent<AnimatedFlagImage>();
            return row;
        }

        /// The root of a UI prefab; its parts are added as children, then Prefab makes it an asset.
        static GameObject PrefabUI(string name, params System.Type[] components) =>
            new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());

        /// Gives the object a Stack, which lays its shown children out as Unity's layout groups do.
        static void Layout(GameObject go, int columns, float width, float height)
        {
            var stack = go.AddComponent<Stack>();
            stack.columns = columns;
            stack.cell = new Vector2(width, height);
        }

        /// Places the active children of its object on a grid, in sibling order: rows of columns
        /// cells, left to right and downwards from its origin, centred across. It plays the part of
        /// the layout pass of a GridLayoutGroup or a vertical or horizontal layout group (which the
        /// stand-in does not run), so the cursor finds the rows and groups the code instantiates
        /// where they are shown.
        public class Stack : MonoBehaviour
        {
            public int columns = 1;
            public Vector2 cell;

            void LateUpdate()
            {
                int i = 0;
                foreach (Transform child in transform)
                {
                    if (!child.gameObject.activeSelf) continue;
                    int col = i % columns, row = i / columns;
                    child.localPosition = new Vector3((col - (columns - 1) * 0.5f) * cell.x, -row * cell.y, 0f);
                    i++;
                }
            }
        }
    }
}
