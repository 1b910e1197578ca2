/*
 * Presents one game player in the scene and keeps it in step with its Game.Player. It follows the
 * player's position and facing, and it drives one of two animators, humanoid or generic, chosen
 * for each animation hash through the Anims registry. Init must run before Start, because Start
 * reads the captain, material and circle marker that Init sets. Each frame, Update runs
 * NormalUpdate from live game state, or ReplayUpdate while the recorder replays. During replay,
 * SaveState and RestoreState carry position, velocity, facing and animation state. The same object
 * also places the joystick, aim and ghost markers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class UPlayer : MonoBehaviour, PlayerPlatform, IRecordable
{
	public string startingProc;

	GameObject aimMarker;


	public Material markerMaterial;
	[HideInInspector]
	public Material material;
	public Material shadowMaterial;
	
	private SkinnedMeshRenderer renderer_humanoid;
	private SkinnedMeshRenderer renderer_generic;
	[System.NonSerialized]
	public Animator anim;
	public GameObject animObject_humanoid;
	public GameObject animObject_generic;
	public GameObject ghostPlayer;
	public Animator animNew;
	public Animator animOld;
	public int spot { get; set; }
	public UCaptain captain;	
	public Game.Player gamePlayer { get; set; }
	
	/// <summary>
	/// Reads and writes the speed of whichever animator PlayAnim last made active.
	/// </summary>
	public float currentAnimSpeed { 
		get { return anim.speed; }
		set { anim.speed = value; }
	}
	
	private Vector3 _facing;
	public Vector3 facing {
		get
		{
			return _facing;
		}
		// Y is zeroed so that transform.LookAt along facing keeps the model upright.
		set
		{
			_facing = value;
			_facing.y = 0;
		}
	}
	public Vector3 posND { get { return transform.position; } }
	
	
	/// <summary>
	/// Requires isAnimCalibrated; an unknown name gives index -1. The frame is the truncated time
	/// step, so 0.05 s at a 0.02 s step gives 2.5, then frame 2. It is clamped to the recorded
	/// root-motion range and rotated into the player's facing.
	/// </summary>
	public Vector3 GetCalibratedAnimOffset()
	{
		int animIndex = Anims.FindAnimByName(Anims.hashToString(currentAnimHash));
		AnimDB.AnimInfo animInfo = UAnimData.mDB.anims[animIndex];
		int frame = (int)(currentAnimTime / Platform.fixedDeltaTime); 
		frame = Mathf.Clamp(frame, 0, animInfo.rootMotion.Length-1);
		
		var offset = Quat.LookAt(gamePlayer.facing, Vector3x.Y) * animInfo.rootMotion[frame];
		return ((Vector3)offset).Round(100);
	}
	
	public Queue<string> debugMessages = new Queue<string>();
	public int contactType;
	public Transform contactPointMarker;
	public GameObject circleMarkerHome;
	public GameObject circleMarkerAway;
	public GameObject lineMarker;
	public GameObject yellowMarker;
	public GameObject lineSpeedMarker;
	public GameObject lineSpeedFillMarker;
	public GameObject leftBracket;
	public GameObject rightBracket;
	public GameObject joystickFeedbackBase;
	public GameObject joystickFeedbackPosition;
	public bool joyMarkerActive { get; set; }
	public GameObject handObject;

	public Material joystickFeedbackPositionMaterial;

	public ParticleSystem slidePracticleObject;

	
	public int currentAnimHash { get; private set; }
	public bool isAnimOneShot { get; private set; }
	public bool isAnimCalibrated { get { return Anims.FindAnimByName(Anims.hashToString(currentAnimHash)) != -1; } }
	public bool isAnimHeld { get; private set; }
	public float currentAnimLength { get; private set; }
	public float currentAnimStartTime { get; private set; }
	public float currentAnimTime { get; set; }
	public float currentAnimNormalizedTime { get { return anim.GetCurrentAnimatorStateInfo(0).normalizedTime; } }
	
	/// <summary>
	/// Unlike GetCalibratedAnimOffset, this rounds the step and then looks one frame ahead. For
	/// example, 0.06 s at a 0.02 s step gives 3, then frame 4, clamped to the ball-motion samples.
	/// </summary>
	public Vector3 GetBallHeldCalibratedOffset()
	{
		int animIndex = Anims.FindAnimByName(Anims.hashToString(currentAnimHash));
		AnimDB.AnimInfo animInfo = UAnimData.mDB.anims[animIndex];
		int frame = Mathf.RoundToInt(currentAnimTime / Platform.fixedDeltaTime)+1;
		frame = Mathf.Clamp(frame, 0, animInfo.ballMotion.Length-1);		
		var offset = Quat.LookAt(gamePlayer.facing, Vector3x.Y) * animInfo.ballMotion[frame];
		return ((Vector3)offset).Round(100);
	}
	
	
	/// <summary>
	/// Passing null clears the log; otherwise only the newest 18 messages are kept.
	/// </summary>
	public void LogDebugMessage(string s)
	{
		if(s == null) debugMessages.Clear();
		else
		{
			debugMessages.Enqueue(s);
			if(debugMessages.Count > 18)
				debugMessages.Dequeue(); 
		}
	}
	
	GameObject circleMarker;
	
	/// <summary>
	/// Chooses the home or away circle marker and tints it with the team colour. The one-shot table
	/// is built once for all players. Any failure there is rethrown with a single message about
	/// missing animation data.
	/// </summary>
	public void Init(UCaptain _captain, int _spot, Material _mat, Color _teamColor)
	{
		captain = _captain;
		spot = _spot;
		material = _mat;
		circleMarker = !captain.homeTeam ? circleMarkerAway : circleMarkerHome;
		circleMarker.GetComponent<MeshRenderer>().materials[0].color = _teamColor;
		
		try
		{
			if(!Anims.initialisedInitOneShotAnimationTable)
				Anims.InitOneShotAnimationTable();
		}
		catch(Exception) { throw new Exception("The animation data is missing, make sure the callibrator is in the scene"); }
	}
	
	void Start() 
	{
		// The two model children are found by exact name, so renaming them in the prefab breaks
		// Start.
		animObject_humanoid = transform.Find("player-humanoid").gameObject;
		animObject_generic = transform.Find("player-generic").gameObject;
		
		animOld = animObject_humanoid.GetComponent<Animator>();
		animNew = animObject_generic.GetComponent<Animator>();
		
		renderer_humanoid = animObject_humanoid.GetComponentInChildren<SkinnedMeshRenderer>();
		// Both renderers get the same two-slot material array, so whichever model is active looks
		// the same.
		renderer_humanoid.materials = new Material[2] { material, shadowMaterial };
		
		renderer_generic = animObject_generic.GetComponentInChildren<SkinnedMeshRenderer>();
		renderer_generic.materials = new Material[2] { material, shadowMaterial };
		
		lineMarker.name += " " + (!captain.homeTeam ? "Away" : "Home") + " #" + spot;
		lineMarker.SetActive(false);
		// Markers are detached from the player so they no longer move or turn with the model and
		// can be placed in world space.
		lineMarker.transform.SetParent(null);
		
		circleMarker.name += " #" + spot;
		circleMarker.SetActive(false);
		circleMarker.transform.SetParent(null);
		
		leftBracket.SetActive(false);
		rightBracket.SetActive(false);
		leftBracket.transform.SetParent(null);
		rightBracket.transform.SetParent(null);
		
		joystickFeedbackBase.SetActive(false);
		yellowMarker.SetActive(false);
		
		var o = GameObject.Find("ContactPointMarker");
		contactPointMarker = o == null ? null : o.transform;
		
		aimMarker = GameObject.Find("AimMarker");
		
		// The first animation is set here so anim is never null after Start; recording starts only
		// if a recorder exists.
		AnimNormal();		
		if(UGameRecorder._ != null) UGameRecorder._.AddToTargets(this);
	}

	void Update() 
	{ 
		// While the global skip flag is set, neither update path runs and the model stays where it
		// is.
		if(Game.Frame.skipUpdate) return;
		
		if(UGameRecorder._ != null && UGameRecorder._.replaying)
			ReplayUpdate();
		else NormalUpdate();		
	}
	
	/// <summary>
	/// Runs after animation has been evaluated, so the held ball snaps to the current pose's
	/// contact point. Errors from the contact lookup are ignored, and the ball keeps its last
	/// position.
	/// </summary>
	void LateUpdate()
	{
		if(Game.Frame.skipUpdate) return;
		if(Game.Ball._ != null && Game.Ball._.IsBallHeldByMe(gamePlayer))
		{
			try {
				UBall._.transform.position = AnimationDataTool.GetContactPosition(Game.Ball._.BallHeldType(), anim);
			} catch { }
		}
	}
    #region Public Motions
    /// <summary>
    /// p is relative to the game player; a zero offset hides the marker.
    /// </summary>
    public void SetAimMarker(Vector3 p)
    {
    	aimMarker.transform.position = gamePlayer.pos + p;
    	aimMarker.SetActive(!p.IsZero());
    }
    
	/// <summary>
	/// Looks up a public method on the player's runtime type by name and invokes it with no
	/// arguments. It returns null when the name is empty or the result isn't IEnumerable, and
	/// throws when no method has that name.
	/// </summary>
	public IEnumerable GetStartingProc(Game.Player player)
	{
        if (startingProc != string.Empty)
        {
            Type type = player.GetType();
            MethodInfo method = type.GetMethod(startingProc);
            if (method == null)
                throw new Exception("Could not find starting proc " + startingProc);
            return method.Invoke(player, null) as IEnumerable;
        }
        return null;
	}
	
	/// <summary>
	/// The id is an index into the animation database, not a hash. The ball is released where it
	/// is, and the clip length and time restart for the calibrated offset lookups.
	/// </summary>
	public void PlayOneShotCPAnim(int id)
	{
		Game.Ball._.ReleaseBallFromHold(gamePlayer, Game.Ball._.pos);
		TriggerAnim(UAnimData.mDB.anims[id].hash, true);
		currentAnimLength = UAnimData.mDB.anims[id].clipLength;
		currentAnimTime = 0;
	}
	
	public void HoldOneShotAnim(bool held) { isAnimHeld = held; }
	
	/// <summary>
	/// Live triggers start at the current game time at normal speed.
	/// </summary>
	void TriggerAnim(int hash, bool oneshot = false)
	{ 
		PlayAnim(hash, oneshot, Platform.gameTime, 1);
	}
	
	/// <summary>
	/// Replaying the hash that is already current is ignored, so repeated triggers never restart a
	/// clip; OnReplayStart relies on this by resetting the hash. The hash must come from
	/// Anims.hash, because useNew indexes its dictionary directly. Only the chosen model stays
	/// active.
	/// </summary>
	void PlayAnim(int hash, bool oneshot, float startTime, float speed)
	{
		if(currentAnimHash == hash) return;
		
		if(Anims.useNew(hash))
		{
			anim = animNew;
			animObject_humanoid.SetActive(false);
			animObject_generic.SetActive(true);
			
			try { currentAnimHash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash; }
			catch(Exception) { currentAnimHash = 0; }
		}
		else
		{
			anim = animOld;
			animObject_humanoid.SetActive(true);
			animObject_generic.SetActive(false);
			
			try { currentAnimHash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash; } 
			catch(Exception) { currentAnimHash = 0; }
		}
		
		isAnimOneShot = oneshot;
		currentAnimHash = hash;
		anim.Play(hash);
		anim.speed = speed;
		// Evaluating at zero time applies the new state at once, so reads later in the same frame,
		// such as LateUpdate's contact position, see it.
		anim.Update(0);
		currentAnimStartTime = startTime;
	}
	
    public void AnimNormal() { TriggerAnim(Anims.pl_normal);  }
    
    public void AnimStrafeWithBall() { TriggerAnim(Anims.pl_strafeWithBall); }
    
    public void AnimStrafe() { TriggerAnim(Anims.pl_strafe); }
    
    public void AnimStartSlide() { TriggerAnim(Anims.pl_slide); }
        
    public void AnimHeader() { TriggerAnim(Anims.pl_header); }

    public void AnimEndSlide() { TriggerAnim(Anims.pl_slideEndQuick);  }

    public void AnimStartTackle() { TriggerAnim(Anims.pl_tackle); }
    
    /// <summary>
    /// Ending a tackle returns to the normal run state.
    /// </summary>
    public void AnimEndTackle() { TriggerAnim(Anims.pl_normal); }

    /// <summary>
    /// Only this and the thriller trigger are flagged one-shot, which stops position snapping while
    /// they are calibrated.
    /// </summary>
    public void AnimStartTackleFall() { TriggerAnim(Anims.pl_tackleFall, true); }

    public void AnimEndTackleFall() { TriggerAnim(Anims.pl_tackleFallGetUp); }

    public void AnimKeeperGuard() { TriggerAnim(Anims.gk_guard); }

    public void AnimKick() { TriggerAnim(Anims.pl_kick); }

    public void AnimGoalKick() { TriggerAnim(Anims.gk_goalKick); }
	
	public void AnimWaitAirBall() { TriggerAnim(Anims.pl_waitAirBall); }
	
	public void AnimCelebration_SomersaultFlip() { TriggerAnim(Anims.pl_somersaultFlip); }
	public void AnimCelebration_FistPump() { TriggerAnim(Anims.pl_fistPump); }
	public void AnimCelebration_WalkOfShame() { TriggerAnim(Anims.pl_walkOfShame); }
	public void AnimScissorKick() { TriggerAnim(Anims.pl_scissorKick); }
	
	public void AnimThriller_part_4() { TriggerAnim(Anims.pl_thriller_part_4, true); }
	
	public void SlideParticles()
	{
		slidePracticleObject.Play();
	}
	
	bool bracketSet = false;
	/// <summary>
	/// The flag takes effect on the next SetJoystickMarkers call.
	/// </summary>
	public void SetARPAFeedback(bool b)
	{
		bracketSet = b;
	}

#endregion

	public void UpdateVisualPosition()
	{
		// The game position is flattened to y = 0 before mapping.
		transform.position = Global._.MapGameToWorldSpace(gamePlayer.pos.ZeroY());
	}
	
	/// <summary>
	/// Shifts the animated player the required distance in gameplay coordinates.
	/// Originally added to prevent strafing animations from appearing strange
	/// because they causes the animated player to lag behind the game player.
	/// </summary>
	public void ShiftVisualPosition(Vector3 p)
	{
		// Converts to game space, adds the offset there, flattens y and maps back.
		Vector3 animatedPosition = Global._.MapWorldToGameSpace(transform.position);
		transform.position = Global._.MapGameToWorldSpace((animatedPosition + p).ZeroY());
	}
	
	/// <summary>
	/// Created lazily as a clone of the tunable template, so each player averages its own velocity.
	/// </summary>
	MovingAverage_Vec3 movementVelocityAverage;
	
	void NormalUpdate()
	{ 	
		if(Camera.main == null) return;
		
		var pos = gamePlayer.pos;
		// A calibrated one-shot keeps its position, so the position set by its animation is not
		// overwritten.
		if(!isAnimOneShot || !isAnimCalibrated)
			transform.position = Global._.MapGameToWorldSpace(pos);
		
		if(movementVelocityAverage == null)
			movementVelocityAverage = Tunables._.animation.movementVelocityAverage.Clone();
		
		movementVelocityAverage.Next(gamePlayer.vel);	
		// only 1/4 players will update per frame (prevents locking on frame #0)
		if(Game.Frame.renderCount % 4 == spot / 3)
		{
			var spd = gamePlayer.vel.magnitude;
			if(anim == animOld)
			{
				if(animObject_humanoid.activeSelf)
				{
					anim.SetFloat(Anims.v_speed, spd);
					// The conjugate of the facing rotation turns world velocity into the player's
					// local frame.
					var lv = Quat.Conjugate(Quat.LookAt(facing, Vector3x.Y)) * gamePlayer.vel;
					anim.SetFloat(Anims.v_xVel, lv.x);
					anim.SetFloat(Anims.v_zVel, lv.z);			
				} 
			}
			else
			{
				if(animObject_generic.activeSelf)
				{
					// The generic animator gets the averaged velocity scaled by 1/16. An average
					// of (8,0,0) gives a speed of 0.5 and local input 0.5 along the facing axis.
					// Below 0.1, that is below 1.6 units, both inputs are zeroed.
					var vel = (Vector3)movementVelocityAverage.Get();
					var normSpd = vel.magnitude / 16f;
					var normVel = vel.normalized * normSpd;
					if(normSpd > 0.1f)
					{
						var localVel = Quat.Conjugate(Quat.LookAt(facing, Vector3x.Y))*normVel;
						anim.SetFloat(Anims.v_xVel, localVel.x);
						anim.SetFloat(Anims.v_zVel, localVel.z);
					}
					else
					{
						anim.SetFloat(Anims.v_xVel, 0);
						anim.SetFloat(Anims.v_zVel, 0);
					}
				}
			}
		}
		transform.LookAt(transform.position+facing);
	}

	/// <summary>
	/// Only the speed of the active animator is changed; the other model keeps its own.
	/// </summary>
	public void PauseUpdate()
	{
		if(anim != null)
			anim.speed = 0;
	}




#region Recordable	

	
	
	/// <summary>
	/// The write order, position then velocity, must match DeserializeGameState.
	/// </summary>
	public void SerializeGameState(BinaryWriter w)
	{
		w.Write(gamePlayer.pos);
		w.Write(gamePlayer.vel);
	}
	
	public void DeserializeGameState(BinaryReader r)
	{
		gamePlayer.pos = r.ReadVector3();
		gamePlayer.vel = r.ReadVector3();
	}
	
	public FrameStateRecord SaveState()
	{
		// During a one-shot the model may have moved away from the game position, so the
		// transform's own position is recorded.
		var visualPosition = !isAnimOneShot ? Global._.MapGameToWorldSpace(gamePlayer.pos) : transform.position;
		var v = new PlayerFrameStateRecord(this, visualPosition, gamePlayer.vel, facing);
		v.SetAnimationData(	currentAnimHash, currentAnimStartTime, isAnimOneShot, isAnimHeld);
		
		return v;		
	}

	Vector3 replayVelocity;
	/// <summary>
	/// Position and facing are applied directly. Velocity is kept for ReplayUpdate, and the
	/// animation restarts only when the recorded hash differs from the current one.
	/// </summary>
	public void RestoreState(FrameStateRecord state, float frameTime, float speed )
	{
		var s = state as PlayerFrameStateRecord;
		transform.position = s.position;
		replayVelocity = s.velocity;
		facing = s.facing;
		if(s.animated)
		{
			isAnimHeld = s.animationHeld;
			PlayAnim(s.animationHash, s.animationOneShot, s.animationStartTime, speed);
		}
	}
	
	public void OnReplayStart()
	{
		// -1 matches no registered hash, so the first restored animation is never skipped by
		// PlayAnim's same-hash check.
		currentAnimHash = -1;
	}
	
	public void OnReplayEnd()
	{
		
	}
	
	/// <summary>
	/// Mirrors NormalUpdate but takes the recorded velocity and leaves position to RestoreState.
	/// </summary>
	void ReplayUpdate()
	{		
		if(movementVelocityAverage == null)
			movementVelocityAverage = Tunables._.animation.movementVelocityAverage.Clone();
		
		movementVelocityAverage.Next(replayVelocity);	
		// only 1/4 players will update per frame (prevents locking on frame #0)
		if(Game.Frame.renderCount % 4 == spot / 3)
		{
			var spd = replayVelocity.magnitude;
			if(anim == animOld)
			{
				if(animObject_humanoid.activeSelf)
				{
					anim.SetFloat(Anims.v_speed, spd);
					var lv = Quat.Conjugate(Quat.LookAt(facing, Vector3x.Y)) * replayVelocity;
					anim.SetFloat(Anims.v_xVel, lv.x);
					anim.SetFloat(Anims.v_zVel, lv.z);			
				} 
			}
			else
			{
				if(animObject_generic.activeSelf)
				{
					var vel = (Vector3)movementVelocityAverage.Get();
					var normSpd = vel.magnitude / 16f;
					var normVel = vel.normalized * normSpd;
					if(normSpd > 0.1f)
					{
						var localVel = Quat.Conjugate(Quat.LookAt(facing, Vector3x.Y))*normVel;
						anim.SetFloat(Anims.v_xVel, localVel.x);
						anim.SetFloat(Anims.v_zVel, localVel.z);
					}
					else
					{
						anim.SetFloat(Anims.v_xVel, 0);
						anim.SetFloat(Anims.v_zVel, 0);
					}
				}
			}
		}
		transform.LookAt(transform.position+facing);
	}
	
#endregion

	/// <summary>
	/// A static registry filled by the field initializers below. Each hash call stores the name for
	/// reverse lookup and which animator plays it. gk_goalKick and pl_kick share one name and so
	/// one hash. The Animator parameter names are registered the same way.
	/// </summary>
	public class Anims
	{
		public static bool initialisedInitOneShotAnimationTable;
		private static Dictionary<int, string> mapHashToName = new Dictionary<int, string>();
		private static Dictionary<int, bool> mapUseNew = new Dictionary<int, bool>();
				
		public static int hash(string s, bool usenew = false) 
		{ 
			var result = Animator.StringToHash(s);
			mapHashToName[result] = s;
			mapUseNew[result] = usenew;
			return result; 
		}
		
		/// <summary>
		/// Unregistered hashes map to "?", which FindAnimByName won't match.
		/// </summary>
		public static string hashToString(int hash) { try { return mapHashToName[hash]; } catch(Exception) { return "?"; } }
		
		public static bool useNew(int hash) { return mapUseNew[hash]; }
		
		public static int pl_normal = hash("Normal Run", true);
		
		public static int gk_guard = hash("GK Guard", true);
		public static int gk_goalKick = hash("PL_KICK");
		
		public static int pl_header = hash("PL_HEADER_01");
		
		public static int pl_strafeWithBall = hash("Strafe With Ball", true);
		public static int pl_strafe = hash("Strafe", true);
		public static int pl_throwIn = hash("throw_in");
		public static int pl_slide = hash("tackleA");
		public static int pl_tackle = hash("PL_STEAL");
		public static int pl_slideEndQuick = hash("tackleC_quick");
		public static int pl_slideEndNormal = hash("tackleC");
		public static int pl_slideEndFail = hash("tackleC_failed");
		public static int pl_tackleFall = hash("PL_FALL_START");		
		public static int pl_tackleFallGetUp = hash("tackledFallC");
		public static int pl_kick = hash("PL_KICK");
		public static int pl_waitAirBall = hash("PL_WAIT_AIR_BALL");
		public static int pl_somersaultFlip = hash("celebrate_somersault_flip", true);
		public static int pl_fistPump = hash("celebrate_fistpump", true);
		public static int pl_walkOfShame = hash("walk_of_shame_1", true);
		public static int pl_scissorKick = hash("scissor_kick");
		public static int pl_thriller_part_4 = hash("thriller_part_4");
		
		public static int v_xOffset = hash("XOffset");
		public static int v_yOffset = hash("YOffset");
		public static int v_zOffset = hash("ZOffset");
		
		public static int v_xScale = hash("XScale");
		public static int v_yScale = hash("YScale");
		public static int v_zScale = hash("ZScale");
		
		public static int v_speed = hash("Speed");
		public static int v_xVel = hash("VelX");
		public static int v_zVel = hash("VelZ");
		public static int v_Rot = hash("Rot");
		public static int v_playSpeed = hash("PlaySpeed");
		
		public static int v_contactRadius = hash("ContactRadius");

		public static int v_grabbedBall = hash("GrabbedBall");
		
		public static int os_throwIn = -1;
		
		/// <summary>
		/// Returns -1 when no database entry has that name.
		/// </summary>
		public static int FindAnimByName(string name) { return UAnimData.mDB.anims.FindIndex(n=>n.name == name); }
		public static void InitOneShotAnimationTable() 
		{ 
			// The flag is set before the lookup, so a lookup that throws is not retried by Init.
			initialisedInitOneShotAnimationTable = true;
			os_throwIn = FindAnimByName("throw_in"); 
		}
		

	}
	
	GameObject ghost;
	/// <summary>
	/// Each call replaces the stored reference, so ClearGhostPlayer destroys only the latest ghost.
	/// </summary>
	public void SetGhostPlayer(Vector3 pos)
	{
		ghost = GameObject.Instantiate(ghostPlayer,Global._.MapGameToWorldSpace(pos),Quaternion.identity);
	}
	public void ClearGhostPlayer()
	{
		GameObject.Destroy(ghost);
	}
	#region ARPA
	/// <summary>
	/// Cached states let the setters call SetActive only when a state actually changes.
	/// </summary>
	bool lineMarkerActive;
	bool yellowMarkerActive;
	bool circleMarkerActive;
	bool bracketActive;
	
	private void SetLineMarkerState(bool s)
	{
		if(lineMarkerActive != s)
		{
			lineMarker.SetActive(s);
			lineMarkerActive = s;
		}
	}
	private void SetYellowMarkerState(bool s)
	{
		if(yellowMarkerActive != s)
		{
			yellowMarker.SetActive(s);
			yellowMarkerActive = s;
		}
	}

	private void SetCircleMarkerState(bool s, Vector3 position)
	{
		if(circleMarkerActive != s) 
		{
			circleMarkerActive = s;
			circleMarker.SetActive(s);
		}
		if(s) 
		{
			circleMarker.transform.position = position;
		}
		
	}
	/// <summary>
	/// Updates only the flag and leaves the bracket objects as they are.
	/// </summary>
	private void SetBacketState(bool s)
	{
		if(bracketActive != s)
		{
			bracketActive = s;
		}
	}
	private void SetARPAMarkerState(bool s)
	{
		if(bracketActive != s)
		{
			leftBracket.SetActive(s);
			rightBracket.SetActive(s);
			
			bracketActive = s;
		}
	}
	/// <summary>
	/// Unclamped, the line marker sits 0.5 behind position on z. The yellow marker shows while the
	/// player has cautions, and the brackets follow SetARPAFeedback. Clamped, only the circle
	/// marker shows, at position.
	/// </summary>
	public void SetJoystickMarkers(Vector3 position, bool clamped)
	{
		if(!clamped)
		{
			SetLineMarkerState(true);
			SetYellowMarkerState(gamePlayer.cautions > 0);
			SetCircleMarkerState(false, Vector3.zero);
			SetARPAMarkerState(bracketSet);
			
			lineMarker.transform.position = position - 0.5f*Vector3x.Z;
			var inputMag = gamePlayer.captain.input.stick[0].dir.magnitude;
			
			// Stick magnitude m places the speed marker at x = m - 0.5. The fill is centred at m/2
			// - 0.5 with width m, so its left edge stays at -0.5. With m = 0.6, the marker is at
			// 0.1 and the fill spans -0.5 to 0.1.
			var pos = new Vector3(inputMag-0.5f, -0.2f, -0.1f);
			lineSpeedMarker.transform.localPosition = pos;
			
			pos.x = inputMag/2 -0.5f;
			// The fill is nudged 0.01 along z from the speed marker.
			pos.z += 0.01f;
			lineSpeedFillMarker.transform.localPosition = pos;
			var scale = lineSpeedFillMarker.transform.localScale; scale.x = inputMag;
			lineSpeedFillMarker.transform.localScale = scale;

			if(bracketSet)
			{
				leftBracket.transform.position = 	position + new Vector3(-0.8f,0,-0.5f);
				rightBracket.transform.position = 	position + new Vector3(0.8f,0,-0.5f);
			}
		}
		else
		{
			SetCircleMarkerState(true, position);
			SetLineMarkerState(false);
			SetYellowMarkerState(false);
			SetARPAMarkerState(false);
		}
	}
	/// <summary>
	/// Hides every joystick marker and updates their cached states.
	/// </summary>
	public void DeactivateJoystickMarkers()
	{
		SetCircleMarkerState(false, Vector3.zero);
		SetLineMarkerState(false);
		SetYellowMarkerState(false);
		SetARPAMarkerState(false);
	}
	#endregion
}
