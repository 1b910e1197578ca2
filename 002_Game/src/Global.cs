/*
 * Runs a football match as a fixed-step simulation driven from Unity's frame callbacks. Awake sets
 * up configuration, saving, session data and localisation and claims the single Global instance.
 * Start loads team and tactic data and registers the _Base_ coroutine with AddProc. The first
 * Update builds both captains and their teams with determinism switched on. Every later Update
 * goes through PlatformSpecificUpdate, which decides how many simulation steps to run for that
 * render frame and calls ProcExec for each one; _Base_ holds the step body, which syncs netplay
 * input and then updates every game system in a fixed order.
 */
using pru.managed;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Iteration;

public class Global : ProcBehaviour
{
	/// <summary>
	/// Set in Awake and cleared by the first Update that gets past the error lock, so OnFirstUpdate
	/// runs once and that Update runs no simulation.
	/// </summary>
	private bool firstTime = true;

	/// <summary>
	/// Assigned in Awake; a second Awake throws while this is still set.
	/// </summary>
	public static Global _;
	public static Global instance { get { return _; } }

	public GameObject practicePoints;
	public GameObject practiceBarriers;

	public bool tacticEditor;

	public GameObject targetCursor;

	private bool m_guiMode;
	public bool GUIMode {
		get { return m_guiMode; }
		set {
			m_guiMode = value;
			// The inverse is passed, so entering GUI mode asks for lag reduction off and leaving
			// it asks for it on.
			TurnLagReductionOnOff (!value);
		}
	}

	/// <summary>
	/// Nested coroutine that _Base_ yields to while the netplay connection is below CONNECTED. It
	/// shows a waiting message and polls once per step until connected; the OnExit handler clears
	/// the message when the coroutine ends.
	/// </summary>
	private System.Collections.IEnumerable _WaitForNetStart_ () {
		OnExit (() => {
			Logging.ErrorMessage (null, false);
			return true;
		});

		yield return initialised;

		// For example, a host sees "Waiting for network as Host" and a guest sees "Waiting for
		// network as Guest of " followed by the remote host.
		string message = "Waiting for network as " + (Configuration.Manager.Data.isHost ? "Host" : "Guest of " + Configuration.Manager.Data.remoteHost);
		Logging.ErrorMessage (message, false);

		while (Loop (50)) {
			if (NetplayConnection._.connected)
				break;
			yield return null;
		}
	}

	private GoalNet[] goalNets;

	public float timing;
	private string profileFile, profileFile2, profileFile2a, profileFile3;
	/// <summary>
	/// Set true by OnSysResume and set back to false at the start of each executed simulation step.
	/// </summary>
	public bool appSuspended { get; private set; }


	private void Start ()
	{
		profileFile = DebugUtils.GetTransientDataPath () + "prof.txt";
		profileFile2 = DebugUtils.GetTransientDataPath () + "prof2.txt";
		profileFile2a = DebugUtils.GetTransientDataPath () + "prof2alloc.txt";
		profileFile3 = DebugUtils.GetTransientDataPath () + "prof3.txt";

		Configuration.Manager.Deserialise ();

		UnityEngine.Debug.Log("$BLUE Game.Captain.home.isHuman-> "+Configuration.Manager.configData["Game.Captain.home.isHuman"].val);
		UnityEngine.Debug.Log("$WHITE Game.Captain.away.isHuman-> "+Configuration.Manager.configData["Game.Captain.away.isHuman"].val);
		GameConfiguration.SetReplayConfiguration ();

		GUIMode = false;
		appSuspended = false;

		TacticsManager.Init ();

		// The configured team ids are kept before DataManager.LoadData runs, so a playback can put
		// back the teams it was recorded with.
		TeamID homeTemp = Configuration.Manager.Data.homeTeam;
		TeamID awayTemp = Configuration.Manager.Data.awayTeam;

		DataManager.LoadData ();

		// In playback the configuration drives the session difficulty; in a live match the session
		// values are written into the configuration.
		if (Configuration.Manager.Data.playback) {
			DataManager.homeTeam = homeTemp;
			DataManager.awayTeam = awayTemp;
			SessionData.AIDifficulty = Configuration.Manager.Data.AILevel;
			SessionData.keeperDifficulty = Configuration.Manager.Data.KeeperLevel;
		} else {
			Configuration.Manager.Data.AILevel = SessionData.AIDifficulty;
			Configuration.Manager.Data.KeeperLevel = SessionData.keeperDifficulty;
		}

		// Both sides start on tactic 0. OnFirstUpdate later switches each side to its team's named
		// tactic.
		TacticsManager.SelectTactic ((TacticID)0, true);
		TacticsManager.SelectTactic ((TacticID)0, false);

		// System time counts render syncs, unlike game time set in Awake, which counts simulation
		// frames; the two differ while paused or when speed is adjusted.
		Platform.getSystemTime = delegate {
			return (float)Game.Frame.syncFrameCount * Platform.fixedDeltaTime;
	    };

		goalNets = FindObjectsOfType<GoalNet>();

		if (CrowdManager._ != null)
		{
			CrowdManager._.SetSupporters(DataManager.homeTeamData.crowdHome, DataManager.awayTeamData.crowdAway, true);
		}

		Game.Debug.HideVectrosity();
		Game.Pause.SetPause (false);

		PlatformSpecificStart();

		AudioManager._.UpdateAudioPreferences();

		UGameRecorder._.Reset();

		// Registers the per-step loop; from here on it advances only when PlatformSpecificUpdate
		// calls ProcExec.
		AddProc(_Base_());
	}

	private void SetupPace (Game.Player p) {
		// Keepers get a fixed 9. AI outfield players get their attribute scaled, so an attribute
		// of 10 gives 7.155626. Human-controlled players use the attribute as it is.
		if (p.spot == Game.Spots.Keeper)
			p.pace = 9f;
		else if (!p.captain.isHuman)
			p.pace = 0.7155626f * p.playerAttributes.pace;
		else
			p.pace = p.playerAttributes.pace;
	}

	/// <summary>
	/// Called once, from the first Update, inside deterministic execution. The new captains are
	/// stored both as the Game.Captain statics and on the platform references.
	/// </summary>
	private void OnFirstUpdate () {
		Game.References.homeCaptainPlatform.gameCaptain = Game.Captain.home = new Game.Captain ();
		Game.References.awayCaptainPlatform.gameCaptain = Game.Captain.away = new Game.Captain ();

		bool onlineMatch = false;
		if (Configuration.Manager.Data.netPlay) {
			onlineMatch = true;
			// Playback turns netPlay off but leaves onlineMatch true, so a replayed online match
			// still loads the custom team data.
			if (Configuration.Manager.Data.playback) {
				Configuration.Manager.Data.netPlay = false;
			}
		}

		GameConfiguration.Apply (false);
		// The seed set in Awake is replaced here by Configuration.seed, read after Apply(false)
		// has run.
		Platform.SetRandomSeed (Configuration.seed);
		UnityEngine.Debug.Log("***** SEED SET ********* " + Configuration.seed);

		Game.AutomatedPlayControls.Initialise ();

		// Creates the teams, setting each particular player role and sets some characteristics for each player
		Game.Captain.home.Initialise(Game.References.homeCaptainPlatform, false);
		Game.Captain.away.Initialise(Game.References.awayCaptainPlatform, true);

		TeamDatabase.Team homeTeam;
		TeamDatabase.Team awayTeam;
		if (onlineMatch == true || Configuration.isTutorialExercise == true) {
			homeTeam = DataManager.GetRawTeamData (TeamID.CustomTeam);
			awayTeam = DataManager.GetRawTeamData (TeamID.CustomTeam);
		} else {
			homeTeam = DataManager.GetRawTeamData (DataManager.homeTeam);
			awayTeam = DataManager.GetRawTeamData (DataManager.awayTeam);
		}

		// Only the first player of each team gets keeper skill. Online and tutorial matches fix it
		// at 0.75; other matches use the team's keeping value.
		if (onlineMatch == true || Configuration.isTutorialExercise == true) {
			Game.Captain.home.team [0].playerAttributes.SetKeeperSkill (0.75f, true);
			Game.Captain.away.team [0].playerAttributes.SetKeeperSkill (0.75f, true);
		} else {
			Game.Captain.home.team [0].playerAttributes.SetKeeperSkill (homeTeam.ta_keeping, false);
			Game.Captain.away.team [0].playerAttributes.SetKeeperSkill (awayTeam.ta_keeping, false);
		}

		foreach (Game.Player player in Game.Captain.home.team) {
			player.playerAttributes.SetPassingSkill (homeTeam.ta_passing);
			player.playerAttributes.SetShootingSkill (homeTeam.ta_shooting);
			player.playerAttributes.SetPace (homeTeam.ta_pace);
			player.playerAttributes.SetTacklingSkill (homeTeam.ta_tackling);
			// Runs after SetPace, so the pace computed here uses the team's updated pace
			// attribute.
			SetupPace (player);
		}

		foreach (Game.Player player in Game.Captain.away.team) {
			player.playerAttributes.SetPassingSkill (awayTeam.ta_passing);
			player.playerAttributes.SetShootingSkill (awayTeam.ta_shooting);
			player.playerAttributes.SetPace (awayTeam.ta_pace);
			player.playerAttributes.SetTacklingSkill (awayTeam.ta_tackling);
			SetupPace (player);
		}

		TacticsManager.SelectTacticByName (homeTeam.tactic, true);
		TacticsManager.SelectTacticByName (awayTeam.tactic, false);
		// Stores the ids that were actually used, so online and tutorial matches record the custom
		// team's ID.
		Configuration.Manager.Data.homeTeam = homeTeam.ID;
		Configuration.Manager.Data.awayTeam = awayTeam.ID;

		Game.PracticeModes.Initialise ();

		// Practice markers are shown only when at least one side has no players and the tactic
		// editor is off.
		bool show = Game.Captain.home.noPlayers || Game.Captain.away.noPlayers;
		PracticePointsShow (show && !tacticEditor);

			// Show tutorial panels
		OnPitchTutorial._.ShowPanels (false);

		// highlight specific pad if it is a tutorial exercise
		if (Configuration.isTutorialExercise) {
			OnPitchOptions._.ShowOnlyExercisePads (Configuration.exerciseID);
		}

		if (GameHUD._ != null) {
			GameHUD._.FirstUpdate();
		}
	}

	public void PracticePointsShow (bool show) {
		if (show) {
			practicePoints.SetActive (true);
			practiceBarriers.SetActive (true);
		} else {
			practicePoints.SetActive (false);
			practiceBarriers.SetActive (false);
		}
	}


	void Update () {
		if (Game.Frame.errorLock)
			return;

		// Checks the simulation counter, so the message is cleared on every render frame while
		// that counter stays at 250, for example while paused.
		if (Game.Frame.frameCount == 250) 
			MessageBox.message = null;

		try {
			// The first Update only sets up the match and returns; the simulation begins on the
			// next call.
			if (firstTime) {
				firstTime = false;
				// Controller tests need to run in deterministic state so no randomness is used
				// This method is run before any movement is simulated so the data is clean
				Determinism.deterministicExecution = true;
				OnFirstUpdate ();
				Determinism.deterministicExecution = false; 
				return;
			}
			PlatformSpecificUpdate();
		}
		catch (Exception error) {
			throw error;
		}

	}

	void Awake () {
		if (!Configuration.Manager.isInitialised)
			GameConfiguration.Init ();

		// The calls below must run in this order, because SessionData.Init's callback needs
		// localisation and data loading to be ready.
		Platform.Init ();

		SaveSystem.Init ();

		// I am using this lambda delegate because I couldnt pass the LoadData method
		// directly because it was calling SaveSystem.load thus messing the whole thing
		SessionData.Init (() => {
			LocalizationManager.Init (SessionData.useDefaultLanguage, SessionData.language);
			DataManager.LoadData ();
		});
			
		OnPitchTutorial._.Initialise ();
		
		Game.Network.Reset ();

		firstTime = true;

		Game.Debug.Initialise ();
		// This seed holds only until OnFirstUpdate sets Configuration.seed.
		Platform.SetRandomSeed (1234);

		// The singleton check comes after the initialisation calls above, so a duplicate runs them
		// again before it throws.
		if (_ != null)
			throw new Exception ("ALREADY HAVE A GLOBAL INSTANCE!");

		_ = this;

		MovingAverage_Manager.ResetAll ();


		// Frame initialising of variables
		Game.Frame.renderCount = 0;
		Game.Frame.frameCount = 0;
		// Game time is frameCount × fixedDeltaTime; for example, 300 frames give 300 ×
		// fixedDeltaTime seconds.
		Platform.getGameTime = delegate {
			return Game.Frame.frameCount * Platform.fixedDeltaTime;
		};
	}

	/// <summary>
	/// One simulation step per resume. Each iteration sets deterministic execution, handles netplay
	/// input, then steps every system and turns deterministic execution off before yielding.
	/// </summary>
	private System.Collections.IEnumerable _Base_ () {
		float netStartTime = 0;

		yield return initialised;

		netStartTime = Time.time;
		while (Loop(50)) {
			Determinism.deterministicExecution = true;
			targetFPSAdj = 0;
			// While disconnected, the step waits for the connection, pauses one second and
			// restarts the timeout clock, so the seven-second stall limit counts from the
			// connection.
			if (Configuration.netPlay) {
				// Wait until remote player connects
				if (NetplayConnection._.status < NetworkConnection.ConnectionState.CONNECTED) {
					yield return _WaitForNetStart_ ();

					yield return _Pause_ (1.0f);

					netStartTime = Time.time;
					continue;
				}

				// Compute and adjust input delay

				if (NetplayConnection._.isHost) {
					// The host splits twice (overallLag + lagMargin) between the two sides by
					// possession. With a multiplier of 1.2, overallLag 4 and margin 1, local gets
					// 6 and remote gets 4.
					float possessionMultiplier = Game.Network.GetPossessionMultiplier();

					localTargetLag = possessionMultiplier * (Game.Network.overallLag + Game.Network.lagMargin);
					remoteTargetLag = (2-possessionMultiplier) * (Game.Network.overallLag + Game.Network.lagMargin);

					// Local lag eases 2% of the gap each step; 3 toward 6 becomes 3.06. While lag
					// is rising, the target FPS is lowered by 2.
					if (localTargetLag > Game.Network.localLag) {
						Game.Network.localLag += (localTargetLag - Game.Network.localLag) * 0.02f;
						targetFPSAdj = -2;
					} else
						Game.Network.localLag += (localTargetLag - Game.Network.localLag) * 0.02f;

					BallPositionSynchronization.requestedInputBufferLength = remoteTargetLag; 
				} else {
					// The guest eases toward the buffer length the host requested, at 4% of the
					// gap per step.
					if (BallPositionSynchronization.requestedInputBufferLength > Game.Network.localLag) {
						Game.Network.localLag += (BallPositionSynchronization.requestedInputBufferLength - Game.Network.localLag) * 0.04f;
						targetFPSAdj = -2;
					} else
						Game.Network.localLag += (BallPositionSynchronization.requestedInputBufferLength - Game.Network.localLag) * 0.04f;
				}

				if (!Game.Network.netPlayInterrupted) {
					// If the local input channel is level with the integer lag, one input state is
					// registered. If it is behind, two are registered so it catches up; if it is
					// ahead, none are.
					if (TurnBasedInputChannel.localPlayer.Advance == Game.Network.integerLag) {
						InputSystem.RegisterState ();
					}
					else if (TurnBasedInputChannel.localPlayer.Advance < Game.Network.integerLag) {
						InputSystem.RegisterState ();
						InputSystem.RegisterState ();
					}

					bool finished = false;
					bool terminate = false;
					try {
						// A false result means the remote input for the next frame has not arrived
						// yet. An exception ends the connection.
						finished = TurnBasedInputChannel._.TryMoveToNextFrame<InputState>();
						GameHUD._.RegisterFrameResolution(finished, 1);
					}
					catch {
						GameHUD._.RegisterFrameResolution(finished, 2);
						terminate = true;
					}

					// Error opening nat, close connection
					if (terminate) {
						Game.Network.CloseConnection();
						yield return null;
						continue;
					}

					if (!finished) {
						// Each stalled step adds 1/300 to the drop rate, and each completed step
						// takes off 1/300 of its current value.
						dropsPerFrame += 1.0f/300;
						lastDrop = Time.time;

						// The connection closes once the steps have stalled for more than 7
						// seconds since the last completed step.
						if (netStartTime != 0 && Time.time - netStartTime > 7) {
							NetManager.Log("Remote timed out (" + 7 + " secs)");
							Game.Network.CloseConnection();
						}

						yield return null;
						continue;
					} else dropsPerFrame -= dropsPerFrame/300;
				}

				if ((Time.time - lastDrop) > 1) {
					lastDrop = Time.time;
				}
			}
			// Reset on every executed step, so the stall timeout measures time since the last
			// frame that got through.
			netStartTime = Time.time;	
			Game.Frame.frameCount++;

			appSuspended = false;

			// Input failures are logged and end a netplay session. Offline, an InputSystem failure
			// lets the step carry on, but a Game.Input failure is rethrown.
			try {
				InputSystem.StepUpdate();
			}
			catch (Exception error) {
				Debug.LogException(error);
				if (Configuration.netPlay) {
					Game.Network.CloseConnection();
				}
			}
	
			try {
				Game.Input.StepUpdateAll();
			}
			catch (Exception error) {
				Debug.LogException(error);
				if (Configuration.netPlay) {
					Game.Network.CloseConnection();
				} else throw error;
			}	

			UGameRecorder._.StepUpdate();
			Game.Network.ComputeLag();		// Just capture net lag data in a Game.Network.CaptureData so other aspects of network stuff can use it

			Game.Master._.StepUpdate();
			UBall._.StepUpdate();
			UAnimData._.StepUpdate();
	
			// Both captains are stepped before any player.
			if (Game.Captain.home != null) Game.Captain.home.StepUpdate();
			if (Game.Captain.away != null) Game.Captain.away.StepUpdate();


			if (Game.Captain.home != null) {
				// GetNextPlayer(null) returns the first player, and a null result ends the walk.
				Game.Player player = Game.Captain.home.GetNextPlayer(null);
				
				while (null != player) {
					player.StepUpdate();
					player = Game.Captain.home.GetNextPlayer(player);
				}
			}
			
		
			if (Game.Captain.away != null) {
				Game.Player player = Game.Captain.away.GetNextPlayer(null);
				
				while (null != player) {
					player.StepUpdate();
					player = Game.Captain.away.GetNextPlayer(player);
				}
			}



			if (UClock._ != null)	 UClock._.StepUpdate();
			if (UReferee._ != null)	 UReferee._.StepUpdate();
		
			foreach (GoalNet goalNet in goalNets) goalNet.StepUpdate();

			Game.Camera._.StepUpdate();

			EventsManager.StepUpdate ();

			RecorderManager.StepUpdate ();

			if (Configuration.netPlay)
				BallPositionSynchronization.RegisterFrame (Game.Frame.frameCount, Game.Ball._.pos);

			if (GameHUD._ != null) GameHUD._.StepUpdate();

			if (OnPitchOptions._ != null) OnPitchOptions._.StepUpdateAll();

			if (OnPitchTutorial._ != null) OnPitchTutorial._.StepUpdateAll();

			Game.PracticeModes._.StepUpdate();

			if (CrowdManager._ != null) CrowdManager._.StepUpdate();

			AudioManager._.StepUpdate();
			
			CrowdAI.StepUpdate();

			if (AnimationDataTool._ != null) AnimationDataTool._.StepUpdate();
			if (FastHud._ != null) {
				Scanner.StepUpdate();
				FastHud._.StepUpdate();
			}

			Determinism.deterministicExecution = false;
			yield return null;
		}
	}

	/// <summary>
	/// The name comes from the local date and time with / and : swapped for _, plus the frame count
	/// padded to seven digits (frame 1234 gives "frame 0001234.gs"). The file holds the frame
	/// count, the ball, home players, then away players. On failure it returns the exception text
	/// instead of a file name.
	/// </summary>
	private string SerializeGameState() {
		try {
	        string filename = DateTime.Now.ToString().Replace('/', '_').Replace(':', '_') + " frame " + Game.Frame.frameCount.ToString("d7") + ".gs";

	        using (Stream stream = new FileStream(Application.dataPath + "/" + filename, FileMode.Create, FileAccess.Write, FileShare.None))
	        using (BinaryWriter writer = new BinaryWriter(stream))
	        {
	            writer.Write(Game.Frame.frameCount);

				UBall._.SerializeGameState(writer);

				if (UCaptain.homeCaptain != null) {
					List<UPlayer> uteam = UCaptain.homeCaptain.uteam;
					for (int i = 0; i < uteam.Count; i++)
						uteam[i].SerializeGameState(writer);
				}
		
				if (UCaptain.awayCaptain != null) {
					List<UPlayer> uteam = UCaptain.awayCaptain.uteam;
					for (int i = 0; i < uteam.Count; i++)
						uteam[i].SerializeGameState(writer);
				}

				return filename;
			}
		}
		catch (Exception error) {
			return error.ToString();
		}
	}

	/// <summary>
	/// Reads the fields in the order SerializeGameState writes them, so both methods must be
	/// changed together.
	/// </summary>
	private void Deserialize(string filename) {
        using (Stream stream = new FileStream(Application.dataPath + "/" + filename, FileMode.Open, FileAccess.Read, FileShare.None))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            Game.Frame.frameCount = reader.ReadInt32();
			
			UBall._.DeserializeGameState(reader);

			if (UCaptain.homeCaptain != null) {
				List<UPlayer> uteam = UCaptain.homeCaptain.uteam;
				for (int i = 0; i < uteam.Count; i++)
					uteam[i].DeserializeGameState(reader);
			}
	
			if (UCaptain.awayCaptain != null) {
				List<UPlayer> uteam = UCaptain.awayCaptain.uteam;
				for (int i = 0; i < uteam.Count; i++)
					uteam[i].DeserializeGameState(reader);
			}
		}
	}

	/// <summary>
	/// Scales each axis by the environment scale, which MapWorldToGameSpace divides back out; with
	/// scale (2,1,2), game point (3,0,4) maps to (6,0,8).
	/// </summary>
	public UnityEngine.Vector3 MapGameToWorldSpace (UnityEngine.Vector3 gamePos) {
		UnityEngine.Vector3 scale = Tunables._.camera.environmentScale;
		return UnityEngine.Vector3.Scale (gamePos, scale);
	}

	public UnityEngine.Vector3 MapWorldToGameSpace (UnityEngine.Vector3 worldPos) {
		UnityEngine.Vector3 scale = Tunables._.camera.environmentScale;
		return new UnityEngine.Vector3 (worldPos.x / scale.x, worldPos.y / scale.y, worldPos.z / scale.z);
	}

	public void TurnLagReductionOnOff (bool on) { 
	}

	public void Quit () {
		QualitySettings.vSyncCount = 1;

		if (Configuration.netPlay) {
			MatchMaker.QuitMatch ();
		}

		AudioManager._.StopMusic();
		AudioManager._.StopCrowd();

		if (UGameRecorder._ != null) UGameRecorder._.Reset();
		// A live match named a recording file in the settings writes its recording there.
		if (Configuration.playbackFile.Length > 0) RecorderManager.SaveRecording(Configuration.playbackFile);
		// A cup match takes precedence over a tutorial exercise when choosing the scene.
		if (Configuration.isCupMatch) {
			UnityEngine.SceneManagement.SceneManager.LoadScene("EuroCupFinals");
		} else if (Configuration.isTutorialExercise) {
			UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
		} else {
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainScreen");
		}
	}

	void OnSysResume (Sony.NP.Messages.PluginMessage msg) {
		UnityEngine.Debug.Log("SYS RESUMED");
		appSuspended = true;
	}

	private GameObject target;

	/// <summary>
	/// Only one cursor exists: the first call creates it and later calls move it. After
	/// ClearTargetCursor destroys it, Unity's null comparison makes the next call create a new one.
	/// </summary>
	public void SetTargetCursor (UnityEngine.Vector3 pos)
	{
		if (target != null) {
			target.transform.position = _.MapGameToWorldSpace (pos);
		} else {
			target = UnityEngine.GameObject.Instantiate (targetCursor, _.MapGameToWorldSpace (pos), UnityEngine.Quaternion.identity);
		}
	}

	public void ClearTargetCursor ()
	{
		UnityEngine.GameObject.Destroy (target);
	}


	/// <summary>
	/// Frames a steady targetFPS would have run in the measured window; 1.0 s at 60 gives 60.
	/// </summary>
	public static int referenceFrameCount {
		get {
			return (int)(totalTime * targetFPS);
		}
	}


	/// <summary>
	/// framesExecuted and totalTicks form a sliding window trimmed to averageFPSPeriod steps in
	/// PlatformSpecificUpdate.
	/// </summary>
	public static int framesExecuted = 0;
	public static float totalTime = 0;
	public static int slowCount = 0;
	public static int fastCount = 0;
	private float lastDrop = 0;
	private float localTargetLag = 0;
	private float remoteTargetLag = 0;
	public static float dropsPerFrame;
	private static long totalTicks, previousTicks;
	public static float targetFPSAdj = 0;
	public static float targetFPS = 60;
	public static float currentFPS = 60;


	private const int averageFPSPeriod = 60;

	private void PlatformSpecificStart () { }

	private int adjDirection = 0;


	/// <summary>
	/// Each unpaused render frame adds step credit to frameTimeRemainder, and the loop below runs
	/// one step per 1/currentPlaySpeed of credit. At normal speed the credit depends on measured
	/// FPS: above target + adj + 1 it adds none and sets timeScale 0; 1, 2 or 3 or more below
	/// target + adj it adds 2, 3 or 4. With target 60 and adj -2, a currentFPS of 54 adds 4.
	/// </summary>
	private void PlatformSpecificUpdate () {
		Game.Frame.syncFrameCount++;
		Game.Frame.EveryVSync();
		Game.Frame.renderCount++;
		Game.Frame.PauseUpdate1 ();

		if (!Game.Pause.pause) {
			if (Game.Frame.currentPlaySpeed != 1)
				Game.Frame.frameTimeRemainder++;
			else if (Game.Frame.frameCount > 1) {
				if (currentFPS > targetFPS + targetFPSAdj + 1) {
					Game.Frame.frameTimeRemainder = Game.Frame.frameTimeRemainder;
					UnityEngine.Time.timeScale = 0;
					slowCount++;
				}
				else if (currentFPS < targetFPS + targetFPSAdj - 3) {
					Game.Frame.frameTimeRemainder += 4;
					UnityEngine.Time.timeScale = 4;
					fastCount++;
				}
				else if (currentFPS < targetFPS + targetFPSAdj - 2) {
					Game.Frame.frameTimeRemainder += 3;
					UnityEngine.Time.timeScale = 3;
					fastCount++;
				}
				else if (currentFPS < targetFPS + targetFPSAdj - 1) {
					Game.Frame.frameTimeRemainder += 2;
					UnityEngine.Time.timeScale = 2;
					fastCount++;
				}
				else {
					Game.Frame.frameTimeRemainder++;
					UnityEngine.Time.timeScale = 1;
				}
			}
			else
				Game.Frame.frameTimeRemainder++;
		}

		// At speed 1 with 4 credits, steps run at 4, 3 and 2, leaving 1 for the next frame. With
		// normal credit of 1 per frame, one step runs per frame. Offline, automated controls
		// update even when a pause breaks the loop.
		while (Game.Frame.frameTimeRemainder > 1 / Game.Frame.currentPlaySpeed) {
			if (!Configuration.netPlay)
				Game.AutomatedPlayControls.Update ();

			if (Game.Pause.pause)
				break;

			Game.Frame.frameTimeRemainder -= 1 / Game.Frame.currentPlaySpeed;
			ProcExec ();
			framesExecuted++;
			Game.Network.overallLag = NetInputSharing.pingAsFrames + 1;
		}

		if (!Game.Pause.pause) {
			if (previousTicks > 0) {
				long newTicks = System.DateTime.Now.Ticks - previousTicks;
				totalTicks += newTicks;
			}

			// Trims the window back to 60 steps in proportion. With 63 steps over 10,500,000
			// ticks, the ratio is 166,666, so 3 steps' worth is removed, leaving about 10,000,000
			// ticks: 1.0 s and 60 FPS.
			if (framesExecuted > averageFPSPeriod) {
				long ratio;
				int subtract = (framesExecuted - averageFPSPeriod);
				ratio = totalTicks / framesExecuted;
				totalTicks -= subtract * ratio;
				framesExecuted -= subtract;
			}

			previousTicks = System.DateTime.Now.Ticks;
			if (previousTicks > 0) {
				// .NET ticks are 100 ns, so dividing by 10,000,000 gives seconds.
				totalTime = (float)((double)totalTicks / 10000000f);
				currentFPS = (float)framesExecuted / totalTime;
			}
		}
		else previousTicks = System.DateTime.Now.Ticks;
	}

	void OnDestroy () {
		// Restores normal time, since the pacing code can leave timeScale at 0 or between 2 and 4.
		UnityEngine.Time.timeScale = 1;
	}
}
