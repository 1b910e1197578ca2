/*
 * Interfaces through which game logic reaches platform-side objects for the ball, camera,
 * captains, clock, players and referee. Through them it reads state such as positions, team
 * members and match durations, triggers feedback and animations, and exchanges references to
 * Game.Captain and Game.Player objects. The Vector3 alias pins every Vector3 in these signatures
 * to Unity's type, even though the Torteren NWP types namespace is also imported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torteren.Platform.Unity.NWP.Types;
using Vector3 = UnityEngine.Vector3;

public interface BallPlatform
{
	List<BarrierCollision> GetCollisions();

	float timeScale { get; }
	Vector3 posND { get; }
	
	// Feedback	
	
	void TapFeedback();
	void ShootFeedback(Vector3 d);
	/// <summary>
	/// Callers that omit sides pass false.
	/// </summary>
	void OutOfPlayFeedback(Vector3 p, bool sides = false);

    void CollideGoalNetAt( Vector3 collidePos, Vector3 velocity );
	
}

public interface CameraPlatform
{
	// IO
	float orthographicSize { get; set; }
	
	/// <summary>
	/// Uses Quat from the imported Torteren NWP types namespace, not Unity's Quaternion.
	/// </summary>
	Quat orientation { get; set; }
	
	/// <summary>
	/// Write-only, so game code can place the camera but reads no position back through this
	/// interface.
	/// </summary>
	Vector3 position { set; }
	int cameraMode { get; }
	
	// Non-IO
	bool isMainCam { get; }
	
	void SetCamera(int c, bool keepCurrent = false);
	void Interpolate(int to, float t);
}
public interface CaptainPlatform
{
	bool debugDoNotShoot { get; }
	
	PlayerPlatform[] team { get; }
	
	/// <summary>
	/// Write-only, so the platform side is handed its game captain and cannot read it back here.
	/// </summary>
	Game.Captain gameCaptain { set; }
}

public interface ClockPlatform
{
    bool pausedOnStart { get; }
}

public interface PlayerPlatform
{
	Game.Player gamePlayer { get; set; }
	
	
	Vector3 facing { set; }
	
	Vector3 posND { get; }
	
	void UpdateVisualPosition();
	void ShiftVisualPosition(Vector3 p);
	
	int spot { get; }
	
	void SetAimMarker(Vector3 p);
	/// <summary>
	/// Returns a lazily run IEnumerable, the same form ProcThread procs take elsewhere, so nothing
	/// runs until it is enumerated.
	/// </summary>
	IEnumerable GetStartingProc(Game.Player player);
	
	bool joyMarkerActive { get; set; }
	
	void LogDebugMessage(string s);

	// Animations

	bool isAnimHeld { get; }
	bool isAnimOneShot { get; }
	bool isAnimCalibrated { get; }
	float currentAnimLength { get; }
	float currentAnimStartTime { get; }
	/// <summary>
	/// Settable along with the speed below, so game code can seek or retime the current animation.
	/// </summary>
	float currentAnimTime { get; set; }
	float currentAnimSpeed { get; set; }


	void PlayOneShotCPAnim( int id );
	void HoldOneShotAnim(bool b);

	void AnimNormal();
	void AnimStrafeWithBall();
	void AnimStrafe();
	void AnimStartSlide();
	void AnimEndSlide();
	void AnimHeader();
	void AnimStartTackle();
	void AnimEndTackle();
	void AnimStartTackleFall();
	void AnimEndTackleFall();
	void AnimKeeperGuard();
	void AnimKick();
	void AnimGoalKick();
	void AnimWaitAirBall();
	void AnimCelebration_SomersaultFlip();
	void AnimCelebration_FistPump();
	void AnimScissorKick();
	void AnimThriller_part_4();
	void AnimCelebration_WalkOfShame();
	

	Vector3 GetCalibratedAnimOffset();
	Vector3 GetBallHeldCalibratedOffset();

	void SlideParticles();
	void SetARPAFeedback( bool b );
}

public interface RefereePlatform
{	
	int defaultDuration {get; }
	int extraTimeDuration { get; }

	void ShowExclusionCircle(Vector3 pos, float size);
	
	void MarkPlayer(Game.Player p);
	void UnMarkPlayer(Game.Player p);
	void ShowYellowCard(Game.Player p);
	void ShowRedCard(Game.Player p);
    void BallPracticeWarning();
}
