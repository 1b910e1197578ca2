/*
 * Sets up and drives one team in the scene. Start chooses home or away from the away flag, stores
 * itself in the matching static slots, and applies an optional team override. It then clones and
 * textures the kit materials, spawns Tunables.MaxTeamSize players, and creates the Gesture helper.
 * Each frame Update places joystick markers and advances the gesture, and OnRenderObject draws it.
 * Gesture runs as a ProcThread coroutine that waits for button 12, then lets the stick pick a cell
 * in a 3x3 panel while further presses cycle panel materials.
 */
using Game;
using Platforms.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UCaptain : MonoBehaviour, CaptainPlatform
{
    public GameObject playerPrefab;
    public Material playerMaterial;
    public Material keeperMaterial;
    public bool away;
    public bool __debugDoNotChaseBall;
    public bool debugDoNotChaseBall { get { return __debugDoNotChaseBall; } }
    public bool __debugDoNotShoot;
    public bool debugDoNotShoot { get { return __debugDoNotShoot; } }
    [HideInInspector]
    public bool overrideTeam;
    [HideInInspector]
    public TeamID overrideTeamID;
    public bool disableInterpolation;
    [HideInInspector]
    public List<UPlayer> uteam;
    [HideInInspector]
    public List<PlayerPlatform> uiteam;
    /// <summary>
    /// Builds a new array on every access.
    /// </summary>
    public PlayerPlatform[] team { get { return uiteam.ToArray(); } }
    public Captain gameCaptain { get; set; }
    public static UCaptain homeCaptain;
    public static UCaptain awayCaptain;
    public static CaptainPlatform homePlatform;
    public static CaptainPlatform awayPlatform;
    public bool homeTeam { get { return !away; } }

    /// <summary>
    /// Static; forwards PauseUpdate to every player of whichever captains have registered in Start.
    /// </summary>
    public static void PauseUpdate()
    {
        if (homeCaptain != null)
        {
            var team = homeCaptain.uteam;
            for (int i = 0; i < team.Count; i++)
            {
                team[i].PauseUpdate();
            }
        }
        if (awayCaptain != null)
        {
            var team = awayCaptain.uteam;
            for (int i = 0; i < team.Count; i++)
            {
                team[i].PauseUpdate();
            }
        }
    }

    private void Start()
    {
        uteam = new List<UPlayer>();
        uiteam = new List<PlayerPlatform>();

        // Cloned so that assigning kit textures changes only this captain's copies; OnDestroy
        // destroys these clones.
        playerMaterial = new Material(playerMaterial);
        keeperMaterial = new Material(keeperMaterial);

        Color hudColor = Color.white;

        if (homeTeam)
        {
            homeCaptain = this;
            homePlatform = this;
            // Written to DataManager before the team data is read below.
            if (overrideTeam)
                DataManager.homeTeam = overrideTeamID;
            playerMaterial.mainTexture = ResourcesLoader.LoadKit(DataManager.homeTeamData.playerKit);
            keeperMaterial.mainTexture = ResourcesLoader.LoadKit(DataManager.homeTeamData.keeperKit);
            // The emission map uses the same kit texture as the main texture.
            playerMaterial.SetTexture("_EmissionMap", playerMaterial.mainTexture);
            keeperMaterial.SetTexture("_EmissionMap", keeperMaterial.mainTexture);
            hudColor = DataManager.homeTeamData.color;
        }
        else
        {
            awayCaptain = this;
            awayPlatform = this;
            if (overrideTeam)
                DataManager.awayTeam = overrideTeamID;
            playerMaterial.mainTexture = ResourcesLoader.LoadKit(DataManager.awayTeamData.playerKit);
            keeperMaterial.mainTexture = ResourcesLoader.LoadKit(DataManager.awayTeamData.keeperKit);
            playerMaterial.SetTexture("_EmissionMap", playerMaterial.mainTexture);
            keeperMaterial.SetTexture("_EmissionMap", keeperMaterial.mainTexture);
            hudColor = DataManager.awayTeamData.color;
        }

        int num = 0;
        int maxTeamSize = Tunables.MaxTeamSize;
        for (num = 0; num < maxTeamSize; num++)
        {
            GameObject p = Instantiate(playerPrefab);
            // Produces names such as "Player away #3".
            p.name = "Player " + (!away ? "home" : "away") + " #" + num;
            UPlayer player = p.GetComponent<UPlayer>();
            // The index equal to Spots.Keeper gets the keeper material; all other players get the
            // player material.
            player.Init(this, num, num == Spots.Keeper ? keeperMaterial : playerMaterial, hudColor);
            uteam.Add(player);
            uiteam.Add(player);
        }

        // Created after the team so Init can read gestureMaterials and the team colour.
        gesture = new Gesture();
        gesture.Init(this);
    }

    void Update()
    {
        // workaround to avoid playing before an object is created
        if (UnityEngine.Camera.main == null)
            return;

        gesture.Update();

        for (int i = 0; i < uteam.Count; i++)
        {
            UPlayer p = uteam[i];

            // Only the joystick player gets a marker, and only while camera index 0 is active;
            // every other player's markers are deactivated each frame.
            if ((p.gamePlayer == gameCaptain.joyPlayer) && (UCamera._.currentCamIndex == 0))
            {
                bool arrow = false;
                Vector3 pos = Global._.MapGameToWorldSpace(p.gamePlayer.pos);
                // Lifts the point 0.1 units above the player; the clamp also reports through arrow
                // whether the marker was pushed to the visible edge.
                Vector3 clampedPos = UCamera._.ClampWorldCoordinatesToVisibleArea(pos + Vector3.up * 1.0f / 10, out arrow);

                p.SetJoystickMarkers(clampedPos, arrow);
            }
            else
                p.DeactivateJoystickMarkers();
        }
    }

    void OnDestroy()
    {
        UnityEngine.Object.Destroy(playerMaterial);
        UnityEngine.Object.Destroy(keeperMaterial);
    }

    private void OnRenderObject()
    {
        gesture.Render();
    }
    public Material[] gestureMaterials;

    Gesture gesture;
    /// <summary>
    /// On-screen gesture panel driven by a coroutine. The panel follows a player, fades while idle,
    /// and shows one cell of a 3x3 texture chosen with the stick.
    /// </summary>
    class Gesture
    {
        ProcThread thread;

        bool active;
        Material gestureMaterial;
        Vector3 pos;

        Color hudColor;
        UCaptain captain;
        int gestureSet;
        float transparency;
        Vector2 lastGenstureUV;
        float gestureAppearStartTime;
        float gestureLastChangeOfSelection;
        Player follow;
        Player lastJoystickPlayer;

        public Gesture() { }

        public void Init(UCaptain captain)
        {
            // The coroutine runs _Base_ and is advanced once per Update through ProcExec.
            thread = new ProcThread(_Base_());
            this.captain = captain;
            this.hudColor = !captain.homeTeam ? DataManager.awayTeamData.color : DataManager.homeTeamData.color;
            GesturePanelReset();
        }

        private void GesturePanelReset()
        {
            gestureSet = 0;
            gestureMaterial = new Material(captain.gestureMaterials[gestureSet]);
        }

        /// <summary>
        /// Cycles through gestureMaterials, wrapping to the first after the last, and stamps the
        /// change time used by _UpdateSelection_.
        /// </summary>
        private void GesturePanelNext()
        {
            gestureSet++;
            if (gestureSet >= captain.gestureMaterials.Length)
                gestureSet = 0;
            gestureMaterial = new Material(captain.gestureMaterials[gestureSet]);
            gestureLastChangeOfSelection = Platform.gameTime;
        }


        /// <summary>
        /// Follows the joystick player if there is one, otherwise the player closest to the ball.
        /// </summary>
        public void GestureStart()
        {
            transparency = 0.2f;
            GesturePanelReset();
            active = true;
            if (captain.gameCaptain.joyPlayer != null)
            {
                follow = captain.gameCaptain.joyPlayer;
            }
            else
            {
                follow = captain.gameCaptain.FindPlayerClosestToPoint(Ball._.pos, true);
            }
        }

        /// <summary>
        /// Fades the panel from opaque to clear over 3 seconds of game time while waiting, so 1.5
        /// seconds gives transparency 0.5. It ends when button 12 is pressed.
        /// </summary>
        IEnumerable<object> _WaitForPress_()
        {
            yield return ProcThread.initialised;
            float startTime = Platform.gameTime;
            while (ProcThread.current.Loop())
            {
                bool pressed = captain.gameCaptain.input.buttons[12].CheckPressed();
                if (pressed)
                    break;

                transparency = Mathf.Clamp01(1.0f - (Platform.gameTime - startTime) / 3.0f);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Below half deflection the centre cell (1/3,1/3) is used. Otherwise each axis in -1..1
        /// maps to cell 0, 1 or 2: x=-1 gives 0, x=0 gives 1, and x=1 gives 2. For example, dir
        /// (1,0,-1) gives offset (2/3,0).
        /// </summary>
        private void GestureAsStick()
        {
            Vector2 gestureUV;
            Vector3 dir = captain.gameCaptain.input.stick[0].dir;
            if (dir.magnitude < 0.5f)
                gestureUV = new Vector2(1 / 3.0f, 1 / 3.0f);
            else
            {
                gestureUV = new Vector2((int)(((dir.x + 1) * 1.4999f)) / 3f, (int)(((dir.z + 1) * 1.4999f)) / 3f); ;
            }

            // Any change of cell restarts the appear and selection timers.
            if (lastGenstureUV != gestureUV)
            {
                gestureAppearStartTime = Platform.gameTime;
                gestureLastChangeOfSelection = Platform.gameTime;
                lastGenstureUV = gestureUV;
            }

            gestureMaterial.SetTextureOffset("_MainTex", gestureUV);
            // A scale of one third shows exactly one cell of the 3x3 grid.
            gestureMaterial.SetTextureScale("_MainTex", new Vector2(1 / 3.0f, 1 / 3.0f));
        }

        private bool ButtonDown()
        {
            return captain.gameCaptain.input.buttons[12].CheckDown();
        }

        IEnumerable<object> _UpdateSelection_(float timeout)
        {
            yield return ProcThread.initialised;
            float startTime = Platform.gameTime;
            // If the button is still held from the press that opened the gesture, downTime starts
            // now so its release follows the same rules.
            bool down = ButtonDown();
            float downTime = 0;
            if (down)
            {
                downTime = Platform.gameTime;
            }
            while (ProcThread.current.Loop())
            {
                GestureAsStick();

                //check button
                if (ButtonDown())
                {
                    //pressed
                    if (!down)
                    {
                        startTime = Platform.gameTime;
                        GesturePanelNext();
                        down = true;
                        downTime = Platform.gameTime;
                    }
                }
                else
                {
                    bool was = down;
                    down = false;
                    if (was)
                    {
                        // Releasing after holding longer than 0.15 s ends the selection, while
                        // shorter taps keep it open.
                        if (Platform.gameTime - downTime > 0.15f)
                            break;
                    }
                }
                // Also ends once 0.5 s has passed both since the last press and since the last
                // selection change. For example, holding a cell untouched for 0.5 s closes it.
                if ((Platform.gameTime - startTime) > 0.5f && (Platform.gameTime - gestureLastChangeOfSelection) > 0.5f)
                    break;

                yield return null;
            }
        }


        /// <summary>
        /// Repeats forever: wait for a press, start the gesture, run the selection, then show it
        /// fully opaque for one frame.
        /// </summary>
        IEnumerable<object> _Base_()
        {
            yield return ProcThread.initialised;
            while (ProcThread.current.Loop())
            {
                yield return _WaitForPress_();

                GestureStart();

                yield return _UpdateSelection_(0.5f);

                transparency = 1.0f;
                yield return null;
            }
            yield break;
        }
        public void Update()
        {
            // Nothing runs until the captain has an input assigned.
            if (captain.gameCaptain.input == null)
                return;

            if (captain.gameCaptain.joyPlayer != null)
                lastJoystickPlayer = captain.gameCaptain.joyPlayer;

            thread.ProcExec();

            // The panel sits 3 units along Vector3x.Z from the followed player's posND.
            if (follow != null)
                pos = follow.playerPlatform.posND + Vector3x.Z * 3;

            // Uses half the team colour, with alpha taken from the coroutine-driven transparency.
            Color gestureColor = hudColor / 2.0f;
            gestureColor.a = transparency;

            gestureMaterial.SetColor("_Color", gestureColor);
        }

        public void Render()
        {
            if (!active)
                return;

            float size = 0.03f;
            Vector3 p = UnityEngine.Camera.current.WorldToViewportPoint(pos);

            // Height is scaled by the aspect ratio so the quad is square on screen. At 1920x1080
            // this gives 0.03 by about 0.053.
            Vector3 sz = new Vector3(size, size * Screen.width / Screen.height, 0);

            // Keeps the panel inside the central 80% of the viewport, then shifts it by half its
            // size so it is centred on the point.
            p.x = Mathf.Clamp(p.x, 0.1f, 0.9f);
            p.y = Mathf.Clamp(p.y, 0.1f, 0.9f);


            p -= sz / 2.0f;

            GL.PushMatrix();
            gestureMaterial.SetPass(0);

            GL.LoadOrtho();
            GL.Begin(GL.QUADS);
            GL.TexCoord2(0, 0);
            GL.Vertex3(p.x, p.y, 0);

            GL.TexCoord2(0, 1);
            GL.Vertex3(p.x, p.y + sz.y, 0);

            GL.TexCoord2(1, 1);
            GL.Vertex3(p.x + sz.x, p.y + sz.y, 0);

            GL.TexCoord2(1, 0);
            GL.Vertex3(p.x + sz.x, p.y, 0);
            GL.End();
            GL.PopMatrix();
        }
    }
}
