// Online play: the menu scene's online screens (the online screen with its quick match and team
// buttons, the matchmaking status, the online team choice) with the matchmaking service, and the
// netplay debug scene, where the matcher connects to an address and port.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        public const int NetplayDebugScene = 5;

        static void AddNetplayScreens(MenuScreenManager menus)
        {
            new GameObject("Matchmaking").AddComponent<Matchmaking>();

            var netplay = Screen<NetPlayScreen>(menus, "NetPlay");
            var list = Buttons(netplay);
            Button(list, "NetPlayQuickMatch", b => netplay.FindMatch(Loader(b, ScreenID.Matchmaking, ScreenTransition.SlideRight)));
            Button(list, "NetPlayTeam", b => Loader(b, ScreenID.TeamSelectionNetplay, ScreenTransition.SlideRight).ExecuteSelf());

            var matchmaking = Screen<MatchMakingScreen>(menus, "Matchmaking");
            matchmaking.primaryInfo = Label(matchmaking.gameObject, "Primary", 0, 40, string.Empty);
            matchmaking.secondaryInfo = Label(matchmaking.gameObject, "Secondary", 0, -40, string.Empty);

            var team = Screen<TeamSelectionScreenNetplay>(menus, "TeamSelectionNetplay");
            team.team = TeamPicker(team.gameObject, "Team", 0, TeamSelectionHandler.Side.Netplay, false);
        }

        /// The netplay debug scene: the matcher with its log, and its form (address, port, team,
        /// rank, Connect and Host). The player's entries are the settings the code reads
        /// (Configuration remoteHost, port, isHost, and the home team for a host, the away team for a
        /// guest); Host or Connect is posted as the matcher's request, which it takes up once ready.
        static void NetplayDebug()
        {
            GameConfiguration.Init();
            Configuration.Manager.Deserialise();

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var matcher = new GameObject("NetplayMatcher").AddComponent<NetplayMatcher>();
            var log = UI(canvas, "Log", 0, 200, typeof(Text));
            matcher.log = log.AddComponent<Logger>();
            matcher.log.output = log.GetComponent<Text>();

            var form = UI(canvas, "Form", 0, 0).AddComponent<NetplayMatcherUI>();
            InputField Field(string name, float y, string text)
            {
                var field = UI(form.gameObject, name, 0, y).AddComponent<InputField>();
                field.textComponent = UI(field.gameObject, "Text", 0, 0, typeof(Text)).GetComponent<Text>();
                field.text = text;
                return field;
            }
            TeamID team = Configuration.Manager.Data.isHost ? Configuration.Manager.Data.homeTeam : Configuration.Manager.Data.awayTeam;
            form.IPField = Field("IP", 60, Configuration.Manager.Data.remoteHost);
            form.portField = Field("Port", 30, Configuration.Manager.Data.port.ToString());
            form.teamDrop = UI(form.gameObject, "Team", 0, 0).AddComponent<Dropdown>();
            form.rankField = Field("Rank", -30, RankManager.OwnRanking.ToString());
            form.connectButton = UI(form.gameObject, "Connect", -100, -80).AddComponent<Button>();
            form.hostButton = UI(form.gameObject, "Host", 100, -80).AddComponent<Button>();

            NetplayMatcher.StartNetplayRequest(Configuration.Manager.Data.isHost, form.IPField.text, ushort.Parse(form.portField.text),
                team, RankManager.OwnRanking, false, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
