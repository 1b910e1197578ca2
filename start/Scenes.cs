// The scenes the game loads, built as the Unity scene files would hold them: the objects, their
// components and the inspector values the code needs. Art that is missing is a blank object.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// A pad name that UInput keeps.
        public const string DefaultPad = "Controller (XBOX 360 For Windows)";
        public const int BootScene = 0, MenuScene = 1, MatchScene = 2, TutorialScene = 3, CupScene = 4;

        /// Print each change of the open menu screen (--show).
        public static bool show;
        static object shownScreen, shownSelection;
        static string shownLabel, shownTexts;

        /// After a frame, with --show: a line for a new menu screen, or new texts on it, with the
        /// texts it shows, and one for a new cursor selection, or a new label on it, with its label.
        public static void ShowChanges()
        {
            if (!show || MenuScreenManager._ == null) return;
            INavigable screen = MenuScreenManager._.current;
            string texts = screen != null ? Texts(((Component)screen).gameObject) : null;
            if (screen != null && (screen != shownScreen || texts != shownTexts))
            {
                shownScreen = screen;
                shownTexts = texts;
                System.Console.WriteLine("SCREEN " + screen.screenID + ": " + texts);
            }
            KOCursorTarget selected = KOCursorManager._ != null ? KOCursorManager._.GetSelected(InputSource.Player1) : null;
            string label = selected != null ? Texts(selected.gameObject) : null;
            if (selected != null && (selected != shownSelection || label != shownLabel))
            {
                shownSelection = selected;
                shownLabel = label;
                System.Console.WriteLine("SELECT " + label);
            }
        }

        /// The non-empty texts of the active UI under an object, in order.
        static string Texts(GameObject root) =>
            string.Join(" | ", root.GetComponentsInChildren<Text>().Select(t => Cut(t.text.Replace("\n", " "))).Where(t => !string.IsNullOrEmpty(t)));

        static string Cut(string text) => text.Length > 60 ? text.Substring(0, 60) + "..." : text;

        /// The scene the boot opens (build index 1; --scene): the menus, or a scene that trades
        /// places with them in the build list.
        public static string first = "MainScreen";
        /// Settings the boot's copy of the settings file takes before the first scene reads it
        /// (--set KEY=VALUE).
        public static readonly List<string> settings = new List<string>();
        /// The match scene's Global has its tacticEditor flag on (--tactic-editor).
        public static bool tacticEditor;
        /// The practice pitch's debug pads are ordinary pads, not debug-only (--debug-pads).
        public static bool debugPads;
        /// Components of the game, by class name, that the first scene places on objects of their
        /// own, kept across scenes (--add): the development tools, which start themselves.
        public static readonly List<string> tools = new List<string>();

        public static void Register()
        {
            Engine.RegisterScene(BootScene, "Boot", Boot);
            var scenes = new List<(int index, string name, System.Action build)>
            {
                (MenuScene, "MainScreen", () => Menu(ScreenID.Main)),
                (MatchScene, MatchStarter.matchScene, Match),
                (TutorialScene, "Tutorial", () => Menu(ScreenID.Tutorial)),
                (CupScene, "EuroCupFinals", () => Menu(ScreenID.EuroCupFinals)),
                (NetplayDebugScene, "NetplayDebug", NetplayDebug),
            };
            int swap = scenes.Find(s => s.name == first).index;
            foreach (var (index, name, build) in scenes)
                Engine.RegisterScene(name == first ? MenuScene : index == MenuScene ? swap : index, name,
                    name == first ? () => { ApplySettings(); build(); AddTools(); } : build);
        }

        /// The --add components, once, after the first scene's own, so they start after them.
        static void AddTools()
        {
            foreach (string name in tools)
            {
                var go = new GameObject(name);
                Object.DontDestroyOnLoad(go);
                Blank(go.AddComponent(typeof(Global).Assembly.GetType(name, true)));
            }
            tools.Clear();
        }

        /// Writes the --set values into the settings file, once, through Configuration.Manager.
        static void ApplySettings()
        {
            if (settings.Count == 0) return;
            GameConfiguration.Init();
            Configuration.Manager.Deserialise();
            foreach (string setting in settings)
            {
                int eq = setting.IndexOf('=');
                Configuration.Manager.configData[setting.Substring(0, eq)].val = setting.Substring(eq + 1);
            }
            settings.Clear();
            Configuration.Manager.Serialise();
        }

        /// Scene 0: PreInitialisation copies the settings file and loads scene 1.
        static void Boot()
        {
            new GameObject("PreInitialisation").AddComponent<PreInitialisation>();
        }

        /// Seconds the menus wait before the attract mode starts a computer match.
        public const float AttractTime = 30f;

        /// The menu scenes, each opening its screen: scene 1 (MainScreen), and the two others the
        /// match returns to by name. A new game opens on the Disclaimer.
        static void Menu(ScreenID firstScreen)
        {
            new GameObject("InitGame").AddComponent<InitGame>();
            AddTactics();
            new GameObject("Input").AddComponent<UInput>();
            Blank(new GameObject("AudioManager").AddComponent<AudioManager>());
            new GameObject("MenuMaster").AddComponent<MenuMaster>();
            new GameObject("Cursors").AddComponent<KOCursorManager>();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            AddNavBar(canvas);
            AddDialog(canvas);

            var menus = UI(canvas, "Menus", 0, 0).AddComponent<MenuScreenManager>();
            menus.firstScreen = firstScreen == ScreenID.Main ? ScreenID.Disclaimer : firstScreen;

            var disclaimer = Screen<DisclaimerScreen>(menus, "Disclaimer");
            disclaimer.version = UI(disclaimer.gameObject, "Version", 0, 100, typeof(Text)).GetComponent<Text>();
            disclaimer.platformText = Label(disclaimer.gameObject, "Text", 0, 0, string.Empty);
            new GameObject("VersionText", typeof(GUIText)).AddComponent<VersionGUIText>();
            Loader(disclaimer.gameObject, ScreenID.Main, ScreenTransition.Fade);

            var main = Screen<MainScreen>(menus, "Main");
            var list = Buttons(main);
            Button(list, "MenuButtonPlay", b => main.CheckBeforePlay(Loader(b, ScreenID.Play, ScreenTransition.Fade)));
            Button(list, "MenuButtonPractice", b => main.CheckBeforePractice(b.AddComponent<MatchStarterExecutor>()));
            Button(list, "MenuButtonTutorial", b => Loader(b, ScreenID.Tutorial, ScreenTransition.SlideRight).ExecuteSelf());
            Button(list, "MenuButtonCredits", b => Loader(b, ScreenID.Credits, ScreenTransition.SlideRight).ExecuteSelf());
            Button(list, "Quit", b => main.QuitGame());

            var play = Screen<PlayScreen>(menus, "Play");
            list = Buttons(play);
            Button(list, "MenuButtonMatch", b => Loader(b, ScreenID.PlayType, ScreenTransition.Fade).ExecuteSelf());
            Button(list, "MenuButtonEuroCup", b => Loader(b, ScreenID.EuroCupHome, ScreenTransition.SlideRight).ExecuteSelf());
            Button(list, "MenuButtonOnline", b => Loader(b, ScreenID.NetPlay, ScreenTransition.Fade).ExecuteSelf());

            var playType = Screen<PlayTypeScreen>(menus, "PlayType");
            list = Buttons(playType);
            Button(list, "PlayType1PMatch", b => playType.ChooseMatch(Loader(b, ScreenID.TeamSelection1P, ScreenTransition.SlideRight)));
            Button(list, "PlayType2PMatch", b => playType.ChooseMatch(Loader(b, ScreenID.TeamSelection2P, ScreenTransition.SlideRight)));
            Button(list, "PlayType1PShootout", b => playType.ChooseShootout(Loader(b, ScreenID.TeamSelection1P, ScreenTransition.SlideRight)));
            Button(list, "PlayType2PShootout", b => playType.ChooseShootout(Loader(b, ScreenID.TeamSelection2P, ScreenTransition.SlideRight)));

            var credits = Screen<CreditsScreen>(menus, "Credits");
            credits.scroller = UI(credits.gameObject, "Scroller", 0, 0, typeof(ScrollRect)).GetComponent<ScrollRect>();
            credits.content = UI(credits.scroller.gameObject, "Content", 0, 0, typeof(Text)).GetComponent<Text>();
            credits.scroller.content = credits.content.rectTransform;

            var oneP = Screen<TeamSelectionScreen1P>(menus, "TeamSelection1P");
            oneP.homeTeam = TeamPicker(oneP.gameObject, "Home", -200, TeamSelectionHandler.Side.Home, false);
            oneP.awayTeam = TeamPicker(oneP.gameObject, "Away", 200, TeamSelectionHandler.Side.Away, false);

            var twoP = Screen<TeamSelectionScreen2P>(menus, "TeamSelection2P");
            twoP.homeTeam = TeamPicker(twoP.gameObject, "Home", -200, TeamSelectionHandler.Side.Home, true);
            twoP.awayTeam = TeamPicker(twoP.gameObject, "Away", 200, TeamSelectionHandler.Side.Away, true);

            new GameObject("DebugActions").AddComponent<DebugActionHandler>();
            AddCupScreens(menus);
            AddTutorialScreen(menus);
            AddNetplayScreens(menus);

            // The attract mode: a computer match after the first screen has been left alone for
            // its time (the reloader runs only while that screen is on show).
            var attract = UI(disclaimer.gameObject, "Attract", 0, 0).AddComponent<Reloader>();
            attract.startMatch = true;
            attract.time = AttractTime;
        }

        /// A screen under the menus' object, with a blank background.
        static T Screen<T>(MenuScreenManager menus, string name) where T : MenuScreen
        {
            var screen = UI(menus.gameObject, name, 0, 0).AddComponent<T>();
            screen.background = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            return screen;
        }

        static MenuButtonList Buttons(MenuScreen screen) => UI(screen.gameObject, "Buttons", 0, 0).AddComponent<MenuButtonList>();

        /// A menu button at the bottom of its list; its click runs click with the button's object.
        static void Button(MenuButtonList list, string key, System.Action<GameObject> click)
        {
            var go = UI(list.gameObject, key, 0, -60 * list.transform.childCount);
            var button = go.AddComponent<ExtendedButton>();
            button.label = Label(go, "Label", 0, 0, key).textComponent;
            button.onClick.AddListener(() => click(go));
        }

        static MenuLoader Loader(GameObject go, ScreenID target, ScreenTransition transition)
        {
            var loader = go.GetComponent<MenuLoader>() ?? go.AddComponent<MenuLoader>();
            loader.targetScreen = target;
            loader.transition = transition;
            return loader;
        }

        /// A team picker: the list the cursor enters (the picker's own object), the team's name, flag
        /// and kit, and on the two-player screen a ready button below.
        static TeamSelectionHandler TeamPicker(GameObject screen, string name, float x, TeamSelectionHandler.Side side, bool ready)
        {
            var go = UI(screen, name, x, 0);
            var picker = go.AddComponent<TeamSelectionHandler>();
            picker.side = side;
            picker.countries = go.AddComponent<ModalListControler>();
            picker.teamName = Label(go, "Team", 0, 0, string.Empty);
            picker.flag = UI(go, "Flag", 0, 60).AddComponent<AnimatedFlagImage>();
            picker.kit = UI(go, "Kit", 0, -60, typeof(Image)).GetComponent<Image>();
            if (ready)
            {
                var button = UI(go, "Ready", 0, -150);
                picker.readyButton = button.AddComponent<ReadyButton>();
                picker.readyButton.label = Label(button, "Label", 0, 0, "Ready").textComponent;
                picker.readyButton.countDownText = UI(button, "CountDown", 0, -30, typeof(Text)).GetComponent<Text>();
                picker.readyMark = UI(go, "ReadyMark", 0, 100);
            }
            return picker;
        }

        /// The navigation bar along the bottom: Back, and the screen's primary and secondary actions
        /// on the pad's B, A and Y.
        static void AddNavBar(GameObject canvas)
        {
            var go = UI(canvas, "NavBar", 0, -400);
            NavButtonData Nav(string name, float x, InputActions shortcut)
            {
                var b = UI(go, name, x, 0);
                var data = new NavButtonData { button = b.AddComponent<NavButton>(), shortcut = shortcut };
                data.button.label = Label(b, "Label", 0, 0, string.Empty);
                data.button.icon = UI(b, "Icon", -40, 0, typeof(Image)).GetComponent<Image>();
                return data;
            }
            var back = Nav("Back", -300, InputActions.UICancel);
            var primary = Nav("Primary", 300, InputActions.UISubmit);
            // Row 6 of the action tables: the Y button.
            var secondary = Nav("Secondary", 100, (InputActions)6);
            var bar = go.AddComponent<NavBar>();
            bar._backButton = back;
            bar._primaryActionButton = primary;
            bar._secondaryActionButton = secondary;
        }

        /// The dialog: a panel with the message, and the confirming and cancelling buttons.
        static void AddDialog(GameObject canvas)
        {
            var go = UI(canvas, "DialogBox", 0, 0);
            var dialog = go.AddComponent<DialogBox>();
            dialog.panel = UI(go, "Panel", 0, 0);
            dialog.window = dialog.panel.AddComponent<ModalWindow>();
            dialog.window.allowed = InputSource.Player1 | InputSource.Player2;
            dialog.window.overrideBackButton = true;
            dialog.title = Label(dialog.panel, "Title", 0, 80, string.Empty);
            dialog.content = Label(dialog.panel, "Content", 0, 40, string.Empty);
            var confirm = UI(dialog.panel, "Confirm", -100, -40).AddComponent<ExtendedButton>();
            dialog.confirmLabel = Label(confirm.gameObject, "Label", 0, 0, "OK");
            confirm.onClick.AddListener(dialog.Confirm);
            var cancel = UI(dialog.panel, "Cancel", 100, -40).AddComponent<ExtendedButton>();
            dialog.cancelLabel = Label(cancel.gameObject, "Label", 0, 0, "Cancel");
            cancel.onClick.AddListener(dialog.Cancel);
            dialog.cancelButton = cancel.gameObject;
            dialog.window.m_firstChild = confirm.cursorTarget;
        }

        /// A UI object under parent at (x, y).
        static GameObject UI(GameObject parent, string name, float x, float y, params System.Type[] components)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        /// A text showing a string table key.
        static LocalizedText Label(GameObject parent, string name, float x, float y, string key)
        {
            var label = UI(parent, name, x, y, typeof(Text)).AddComponent<LocalizedText>();
            if (key.Length > 0) label.key = key;
            return label;
        }

        /// The match scene: Global and everything its step drives. Awake runs in this order, so
        /// Tunables and the ball exist before the captains spawn their players.
        static void Match()
        {
            AddTactics();
            new GameObject("Input").AddComponent<UInput>();
            AddTunables();
            new GameObject("DynSkew");
            Blank(new GameObject("AudioManager").AddComponent<AudioManager>());

            var global = new GameObject("Global").AddComponent<Global>();
            global.tacticEditor = tacticEditor;
            AddPracticePitch(global);
            global.targetCursor = Prefab(new GameObject("TargetCursor"));
            new GameObject("Master").AddComponent<Game.Master>();

            var ball = Blank(new GameObject("Ball").AddComponent<UBall>());
            // On the centre spot, resting on the grass (Game.Ball.radius).
            ball.transform.position = new Vector3(0f, 0.11f, 0f);
            var barriers = new GameObject("Barriers", typeof(BoxCollider));
            barriers.tag = "BarrierSet";
            new GameObject("AnimationData", typeof(Animator)).AddComponent<AnimationDataTool>();
            // Every contact of the database open to the keeper's search.
            new GameObject("AnimData").AddComponent<UAnimData>().enabled = Enumerable.Repeat(true, AnimationDatabase.Build().contacts.Count).ToArray();
            new GameObject("ContactPointMarker");
            new GameObject("AimMarker");

            GameObject player = Prefab(PlayerObject());
            for (int side = 0; side < 2; side++)
            {
                var captain = new GameObject(side == 0 ? "Home" : "Away").AddComponent<UCaptain>();
                captain.away = side == 1;
                captain.playerPrefab = player;
                captain.playerMaterial = new Material((Shader)null);
                captain.keeperMaterial = new Material((Shader)null);
                captain.gestureMaterials = new[] { new Material((Shader)null) };
            }

            // The main camera and the five shots of the start, half-time and goal sequences.
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var cameras = new List<Camera> { camera.GetComponent<Camera>() };
            for (int i = 1; i <= 5; i++) cameras.Add(new GameObject("Camera " + i, typeof(Camera)).GetComponent<Camera>());
            camera.AddComponent<UCamera>().cameras = cameras.ToArray();
            new GameObject("Clock").AddComponent<UClock>();
            Blank(new GameObject("Referee").AddComponent<UReferee>());
            for (int end = -1; end <= 1; end += 2) GoalNet(end);

            var canvas = new GameObject("Canvas", typeof(Canvas));
            var hud = new GameObject("GameHUD").AddComponent<GameHUD>();
            hud.hud = Child(canvas, "HUD");
            hud.homeScore = Child(hud.hud, "HomeScore", typeof(Text)).GetComponent<Text>();
            hud.awayScore = Child(hud.hud, "AwayScore", typeof(Text)).GetComponent<Text>();
            hud.clock = Child(hud.hud, "Clock", typeof(Text)).GetComponent<Text>();
            hud.commentary = Child(hud.hud, "Commentary", typeof(Text)).GetComponent<Text>();
            hud.tacticHome = Child(hud.hud, "TacticHome", typeof(Text)).GetComponent<Text>();
            hud.tacticAway = Child(hud.hud, "TacticAway", typeof(Text)).GetComponent<Text>();
            Child(canvas, "RecordIcon").AddComponent<RecordIcon>().icon = Child(canvas, "ReplayMark");
            // A canvas of its own, which its Hide turns off, leaving the HUD's.
            var screen = Child(canvas, "EndTimeScreen", typeof(Canvas), typeof(CanvasGroup));
            var endTime = screen.AddComponent<EndTimeScreen>();
            foreach (string button in new[] { "Skip", "Quit" })
            {
                var b = Child(screen, button, typeof(Image));
                Child(b, "Label", typeof(Text));
                if (button == "Skip") endTime.skipButton = b; else endTime.quitButton = b;
            }
            Blank(endTime);
            AddFastHud();
            var crowd = new GameObject("CrowdManager").AddComponent<CrowdManager>();
            crowd.homeCrowdTag = "CrowdHome";
            crowd.awayCrowdTag = "CrowdAway";
            crowd.homeCrowdLeader = CrowdLeader("HomeCrowd", true, crowd.homeCrowdTag);
            crowd.awayCrowdLeader = CrowdLeader("AwayCrowd", false, crowd.awayCrowdTag);
            new GameObject("Environment").AddComponent<EnvironmentScaler>();
            new GameObject("BallSync").AddComponent<BallPositionSynchronization>();
        }

        /// The HUD's quads in one mesh (FastHud): a material for each of its 19 sub-meshes, blank
        /// fonts; the scanner (a dot for each player and the ball) in the bottom right corner,
        /// its size a fifth of the screen's width, the record icon above it.
        static void AddFastHud()
        {
            var go = new GameObject("FastHud", typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().materials = Enumerable.Range(0, 19).Select(i => new Material((Shader)null)).ToArray();
            var hud = go.AddComponent<FastHud>();
            hud.scannerPosition = new Vector2(0.75f, -0.6f);
            hud.scannerSize = 0.2f;
            hud.scannerDotSize = 4f;
            hud.recordIconPosition = new Vector2(0.75f, -0.2f);
            hud.recordIconSize = 0.05f;
            Blank(hud);
        }

        /// A side's crowd: the leader whose animated atlas its stand (an object of its tag) shares.
        /// Inactive while its inspector values are set, so that its Awake reads them, as in Unity.
        static Crowd CrowdLeader(string name, bool home, string tag)
        {
            var go = new GameObject(name, typeof(MeshRenderer));
            go.SetActive(false);
            go.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            new GameObject(name + "Stand", typeof(MeshRenderer)).tag = tag;
            var leader = go.AddComponent<Crowd>();
            leader.home = home;
            // A 4 by 4 atlas of frames.
            leader.scaling = 0.25f;
            Blank(leader);
            go.SetActive(true);
            return leader;
        }

        /// The player prefab: the two rigs UPlayer looks for and its markers, blank.
        static GameObject PlayerObject()
        {
            var go = new GameObject("Player");
            foreach (string rig in new[] { "player-humanoid", "player-generic" })
                Child(Child(go, rig, typeof(Animator)), "mesh", typeof(SkinnedMeshRenderer));
            var p = go.AddComponent<UPlayer>();
            p.startingProc = string.Empty;
            p.circleMarkerHome = Child(go, "CircleHome", typeof(MeshRenderer));
            p.circleMarkerAway = Child(go, "CircleAway", typeof(MeshRenderer));
            foreach (var r in go.GetComponentsInChildren<MeshRenderer>(true)) r.materials = new[] { new Material((Shader)null) };
            Blank(p);
            return go;
        }

        /// A goal net at one end (end = -1 or 1): the back of the goal as a grid of quads, pinned
        /// along the frame by a box collider.
        static void GoalNet(int end)
        {
            var go = new GameObject(end < 0 ? "GoalNetBottom" : "GoalNetTop", typeof(MeshFilter));
            go.transform.position = new Vector3(0f, 0f, end * (Tunables.pitchLength + Tunables.goalDepth));
            const int cols = 8, rows = 4;
            var vertices = new List<Vector3>();
            var quads = new List<int>();
            for (int r = 0; r <= rows; r++)
                for (int c = 0; c <= cols; c++)
                {
                    vertices.Add(new Vector3((c * 2f / cols - 1f) * Tunables.goalHalfWidth, r * Tunables.goalHeight / rows, 0f));
                    if (r < rows && c < cols)
                        quads.AddRange(new[] { r * (cols + 1) + c, r * (cols + 1) + c + 1, (r + 1) * (cols + 1) + c + 1, (r + 1) * (cols + 1) + c });
                }
            var mesh = go.GetComponent<MeshFilter>().mesh;
            mesh.vertices = vertices.ToArray();
            mesh.SetIndices(quads.ToArray(), MeshTopology.Quads, 0);
            var frame = Child(go, "Frame", typeof(BoxCollider)).GetComponent<BoxCollider>();
            frame.size = new Vector3(Tunables.goalHalfWidth * 2f + 0.2f, 0.2f, 0.2f);
            frame.center = new Vector3(0f, Tunables.goalHeight, 0f);
            go.AddComponent<GoalNet>();
        }

        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static GameObject Prefab(GameObject go)
        {
            Engine.MakeAsset(go);
            return go;
        }

        /// Fills each object, engine component, text, asset and asset-list field left empty with a
        /// blank one (a child of that name for objects and components): the art, sound and UI
        /// pieces of the scene that are not in the repository.
        static T Blank<T>(T component) where T : Component
        {
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(component) != null) continue;
                System.Type t = f.FieldType;
                if (t == typeof(GameObject))
                    f.SetValue(component, Child(component.gameObject, f.Name, typeof(MeshRenderer)));
                else if (t == typeof(Transform))
                    f.SetValue(component, Child(component.gameObject, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Assembly == typeof(Component).Assembly || t == typeof(LocalizedText)))
                    f.SetValue(component, Child(component.gameObject, f.Name, t).GetComponent(t));
                else if (IsAsset(t))
                    f.SetValue(component, NewAsset(t));
                else if (t.IsArray && IsAsset(t.GetElementType()))
                {
                    var list = System.Array.CreateInstance(t.GetElementType(), 1);
                    list.SetValue(NewAsset(t.GetElementType()), 0);
                    f.SetValue(component, list);
                }
            }
            return component;
        }

        static object NewAsset(System.Type t) =>
            t == typeof(Material) ? new Material((Shader)null) : t == typeof(Texture2D) ? new Texture2D(1, 1) : System.Activator.CreateInstance(t, true);

        /// Engine assets: sounds, materials, textures, sprites.
        static bool IsAsset(System.Type t) =>
            typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
            && t.Assembly == typeof(Object).Assembly && !t.IsAbstract;

        /// The inspector values of Tunables that the match reads. Speeds are in pitch units a second
        /// (a player runs at about 15, Player.SetPace); a curve NTSF(k, inputScale, outputScale).
        public static Tunables AddTunables()
        {
            var t = new GameObject("Tunables").AddComponent<Tunables>();
            t.animation = new Tunables.AnimationTunables
            {
                movementVelocityAverage = new MovingAverage_Vec3(4, Vector3.zero),
                facingAverage = new MovingAverage_Vec3_Polar(4),
            };
            t.camera = new Tunables.CameraTunables
            {
                distance = 60f, angle = 55f, spin = 0f, environmentScale = Vector3.one,
                horizontalPosTrack = new NTSF(0f, 1f, 0.6f),
                verticalPosTrack = new NTSF(0f, 1f, 0.8f),
                // A tenth of the way a step.
                trackCurve = new NTSF(0f, 20f, 2f),
                aimZoomCurve = new NTSF(0f),
                aimingOffsetSmoothing = new MovingAverage_Vec3(10, Vector3.zero),
                zoomInSize = 25f, zoomOutSize = 35f,
            };
            t.player = new Tunables.PlayerTunables
            {
                useFaceVelThreshold = 1f, speedFactor = 15f, aftertouchFrames = 10, aftertouchStart = 0.1f,
                dribbleKickCurve = new NTSF(0f, 1f, 15f),
                dribbleKickCurveY = new NTSF(0f, 15f, 1f),
                playerInputSpeedCurve = new NTSF(0f),
                aftertouchResponseXZ = new NTSF(0f),
                aftertouchResponseY = new NTSF(0f),
                dipPowerCurve = new NTSF(0f),
                dipHeightCurve = new NTSF(0f),
                dipStrengthCurve = new NTSF(0f),
                aimDistanceCurve = new NTSF(0f, 1f, 30f),
                shotPowerCurve = new NTSF(0f, 1f, 40f),
                shotPowerCurveY = new NTSF(0f, 1f, 10f),
                turningSlowDownCurve = new NTSF(0f),
                turningSlowDownCurveLag = new MovingAverage_fixed(4, 0f),
                kickStrengthSpeedLag = new MovingAverage_fixed(4, 0f),
                angularVelocityAverage = new MovingAverage_fixed(8, 0f),
            };
            // Distance and intercept time count alike for every player (the curves are flat past
            // zero); the stick direction decides.
            t.joysticker = new Tunables.JoystickerTunables
            {
                hysterisis = 0.1f, doNotSwitchBallDistance = 2f,
                A = new NTSF(0f, 0.001f), ADAF = new NTSF(0f, 0.001f), B = new NTSF(0f, 0.001f),
                C = new NTSF(0f, 0.001f), D = new NTSF(0f), DDAF = new NTSF(0f),
            };
            t.dribbling = new Tunables.DribblingTunables
            {
                speedFactor = 15f, magnetCentreCorrection = 0.2f, magnetForwardDistance = 1f,
                magnetForwardDistanceStill = 0.5f, magnetHeight = 0.11f, magnetForce = 3f, magnetDamp = 0.5f,
                magnetPlayerSpeedFactor = 1f, stickySpinDamping = 0.8f, stickyCosAngle = 0.7f, stickyDistance = 1.5f,
                stickySpeed = 3f, verticalDribbleKickHeightThreshold = 0.5f, disengageDistance = 3f, tapSpinFactor = 0.1f,
            };
            t.input = new Tunables.InputTunables
            {
                stickAngularVelocityAverage = new MovingAverage_fixed(4, 0f),
                stickAngularVelocityAverage2 = new MovingAverage_fixed(8, 0f),
                stick0MovingAverage = new MovingAverage_Vec3_Polar(3),
                stick1MovingAverage = new MovingAverage_Vec3_Polar(3),
                zeroPointAverage = new MovingAverage_Vec3(30, Vector3.zero),
                deadZone = 0.15f,
                deadZoneVita = 0.15f,
                deadZoneVelocityThreshold = 0.1f,
            };
            t.ai = new Tunables.AITunables
            {
                searches = new[]
                {
                    new Tunables.AIShape { name = "BestSafeDribble", areaSweep = new NTSF(0.3f, 1f, 12f) },
                    new Tunables.AIShape { name = "BestDribble", areaSweep = new NTSF(0.1f, 1f, 16f) },
                },
                aiStickSimulationEase = new NTSF(0.2f),
                aiTacticsInterpolation = new NTSF(0.3f),
            };
            t.net = new Tunables.NetworkTunables { smoothing = new MovingAverage_Vec3(4, Vector3.zero) };
            return t;
        }

        /// The tactic text assets (Assets/Tactics), held across scenes by UTactic.
        static void AddTactics()
        {
            var tactics = new GameObject("Tactics").AddComponent<UTactic>();
            tactics.tactics = new List<TextAsset>();
            foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Tactics"), "*.txt"))
                tactics.tactics.Add(new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
        }

        /// Fixed steps a frame of a live match once its fast start is over: one, and one more every
        /// hundred frames. At exactly 1 the match paces its steps by the wall clock instead.
        public const float PlaySpeed = 1.01f;

        /// Writes the settings file with the defaults GameConfiguration.Init registers, but for the
        /// play speed, through Configuration.Manager.Serialise.
        public static void WriteDefaultConfiguration(string path)
        {
            Configuration.Manager.configData = null;
            GameConfiguration.Init();
            // With play speed 1 the match paces its steps by the wall clock (Global, as with
            // vsync); this player runs frames without waiting, so a live match runs a fixed step a
            // frame instead.
            Configuration.Manager.Data.playSpeed = PlaySpeed;
            using (var bw = new BinaryWriter(File.Create(path)))
                Configuration.Manager.Serialise(bw);
        }
    }
}
