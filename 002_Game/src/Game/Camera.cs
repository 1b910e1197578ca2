/*
 * Drives the match camera as an entity run by coroutine procs. A base proc registers message
 * handlers, and each handler ends the current sub-proc before starting a new behaviour: following
 * the ball, a player, a supplied function or the replay ball, or a scripted preset sequence. These
 * behaviours either write targetPosition in game space or switch and blend presets on the
 * CameraPlatform. StepUpdate runs the procs, maps the target to world space, clamps it near the
 * pitch, eases the zoom and moves pos toward an angled offset from the focus, then pushes position
 * and orientation to the platform. The constructor sets the static instance, and Start must be
 * called to install the base proc.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game {
	public class Camera : Entity {
		/// <summary>
		/// Set by the constructor, so it refers to the most recently constructed camera.
		/// </summary>
		public static Camera _;
		public static Camera instance { get { return _; } }

		public Camera(CameraPlatform c) {
			_ = this;
			cameraPlatform = c;
		}

		public Entity follow;
		public Entity followOverride;

		Vector3 _pos;
		public override Vector3 pos { get { return _pos; } set { _pos = value; } }
		/// <summary>
		/// Only position is flagged for networking; vel and facing are fixed and their setters
		/// discard values.
		/// </summary>
		public override NetMask netMask { get { return NetMask.pos; } }
		public override Vector3 vel { get { return Vector3.zero; } set { } }
		public override Vector3 facing { get { return Vector3x.Z; } set { } }

		/// <summary>
		/// Allowed overshoot of the focus beyond ±pitchWidth and ±pitchLength, in world units.
		/// </summary>
		const float camBorderX = 20.0f;
		const float camBorderZ = 20.0f;
		/// <summary>
		/// currentOrthoSize starts at 0 and approaches targetOrthoSize by 10% of the gap each
		/// StepUpdate.
		/// </summary>
		float currentOrthoSize;
		float targetOrthoSize;

		public Vector3 targetPosition;

		public CameraPlatform cameraPlatform;

		public void SetTarget(Vector3 t) {
			targetPosition = t;
		}

		IEnumerable _FollowAveragePlayerPositions_() {
			cameraPlatform.SetCamera(0, false);

			yield return initialised;

			while (true) {
				Vector3 pos = Vector3.zero;
				int total = 0;

				// total is incremented in the loop's step clause, so each visited player is
				// counted exactly once across both teams.
				for (Player p = Captain.home.GetNextPlayer(null); p != null; p = p.GetNext(), total += 1) {
					pos += p.pos;
				}

				for (Player p = Captain.away.GetNextPlayer(null); p != null; p = p.GetNext(), total += 1) {
					pos += p.pos;
				}

				targetPosition = pos / total;

				yield return null;
			}
		}

		public Player followedPlayer { get; private set; }

		/// <summary>
		/// followedPlayer is set only after initialisation, and the OnExit handler clears it when
		/// this proc is terminated.
		/// </summary>
		IEnumerable _FollowPlayer_(Player p) {
			OnExit(() => {
				followedPlayer = null;
				return true;
			});

			yield return initialised;

			followedPlayer = p;

			while (true) {
				targetPosition = p.pos;

				yield return null;
			}
		}

		/// <summary>
		/// func is evaluated again every frame, so the target tracks whatever it returns.
		/// </summary>
		IEnumerable _Follow_(Func<Vector3> func) {
			yield return initialised;

			while (true) {
				targetPosition = func();

				yield return null;
			}
		}

		IEnumerable _FollowBall_() {
			yield return initialised;

			float possessionShiftEase = 0.0f; // specified in world-units (x pitchLength)
			float possessionShift = 0.0f; // specified in world-units (x pitchLength)

			while(true) {
				switch(cameraPlatform.cameraMode) {
					case 0: {
						if (Master._.currentPossessor != null) {
							if (Master._.currentPossessor.captain.playUpwards) {
								possessionShiftEase = 0.0f;
							} else {
								possessionShiftEase = 0.0f;
							}
						} else {
							possessionShiftEase = 0.0f;
						}

						// possessionShift moves toward possessionShiftEase by at most 0.1 per
						// frame.
						possessionShift = possessionShift.MoveTo(possessionShiftEase, 0.1f);

						// Normalised ball position: inside [-1, 1] it is reshaped by the tunable
						// curves, outside it the raw coordinate is used. The vertical curve takes
						// abs(uz) and the sign is reapplied, so both halves behave the same.
						float ux = Ball._.pos.x / Tunables.pitchWidth;
						float uz = Ball._.pos.z / Tunables.pitchLength;

						if (ux > 1.0f || ux < -1.0f) {
							ux = Ball._.pos.x;
						} else {
							ux = Tunables._.camera.horizontalPosTrack.f(ux) * Tunables.pitchWidth;
						}
						if (uz > 1.0f || uz < -1.0f) {
							uz = Ball._.pos.z;
						} else {
							uz = Tunables._.camera.verticalPosTrack.f(Mathf.Abs(uz)) * Tunables.pitchLength * Mathf.Sign(uz);
						}

						targetPosition = new Vector3(ux, 0.0f, uz + possessionShift);
						break;
					}
					case 1:
					{
						targetPosition = Ball._.pos;
						break;
					}
					case 2:
					{
						// Inside the pitch, position is clamped to ±0.8 and z is scaled by 1.1.
						// Outside, it is pulled back by 0.2 (x) or 0.12 (z) normalised units. At
						// the edge these agree: uz = 1.0 gives 0.8 × 1.1 = 0.88 and uz just above
						// 1 gives 1 − 0.12 = 0.88, so there is no jump.
						float ux = Ball._.pos.x / Tunables.pitchWidth;
						float uz = Ball._.pos.z / Tunables.pitchLength;

						if (ux > 1.0f) ux = (ux - 0.2f) * Tunables.pitchWidth;
						else if (ux < -1.0f) ux = (ux + 0.2f) * Tunables.pitchWidth;
						else {
							ux = Mathf.Clamp(ux, -0.8f, 0.8f);
							ux = ux * 1.0f * Tunables.pitchWidth;
						}
						if (uz > 1.0f) uz = (uz - 0.12f) * Tunables.pitchLength;
						else if (uz < -1.0f) uz = (uz + 0.12f) * Tunables.pitchLength;
						else {
							uz = Mathf.Clamp(uz, -0.8f, 0.8f);
							uz = uz * 1.1f * Tunables.pitchLength;
						}

						targetPosition = new Vector3(ux, 0.0f, uz);

						break;
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Blends from preset from to preset to using weight t². Each step adds (1−t)^1.1 × speed +
		/// 0.001, so steps shrink near the end but the 0.001 floor still reaches 0.999. With speed
		/// 0.01 the first step gives t = 0.011. The final preset is then set exactly.
		/// </summary>
		IEnumerable _InterpolateCamera_(int from, int to, float speed, bool moveTo = false) {
			yield return initialised;

			cameraPlatform.SetCamera(moveTo ? to : from, moveTo);
			float t = 0.0f;

			while (Loop()) {
				cameraPlatform.Interpolate(to, t * t);
				t += Mathf.Pow(1.0f - t, 1.1f) * speed + 0.001f;

				if (t >= 0.999f) {
					cameraPlatform.SetCamera(to, false);
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Runs presets 1, then 1→2, then 2→3, then 0, with pauses between. The Camera_FollowBall
		/// handler only returns true. OnExit restores preset 0 if the sequence is cut short.
		/// </summary>
		IEnumerable _MatchStartSequence_() {
			On(typeof(Messages.Camera_FollowBall), m => {
				return true;
			});

			OnExit(() => {
				cameraPlatform.SetCamera(0, false);
				return true;
			});

			yield return initialised;

			cameraPlatform.SetCamera(1, false);

			yield return _Pause_(0.5f);

			yield return _InterpolateCamera_(1, 2, 0.01f);

			yield return _Pause_(0.5f);

			yield return _InterpolateCamera_(2, 3, 0.02f);

			yield return _Pause_(0.5f);

			cameraPlatform.SetCamera(0, false);
		}

		IEnumerable _PracticeStartSequence_() {
			OnExit(() => {
				cameraPlatform.SetCamera(0, false);
				return true;
			});

			yield return initialised;

			cameraPlatform.SetCamera(1, false);

			yield return _Pause_(1.0f);

			cameraPlatform.SetCamera(0, false);
		}

		/// <summary>
		/// Loops until terminated, alternating slow blends 3→1 and 4→5. OnExit restores preset 0.
		/// </summary>
		IEnumerable _HalfTimeSequence_() {
			OnExit(() => {
				cameraPlatform.SetCamera(0, false);
				return true;
			});

			yield return initialised;

			yield return _Pause_(1.0f);
			cameraPlatform.SetCamera(2, false);
			yield return _Pause_(1.0f);

			while (true) {
				yield return _Pause_(3.0f);

				yield return _InterpolateCamera_(3, 1, 0.001f);
				cameraPlatform.SetCamera(1, false);

				yield return _Pause_(3.0f);

				yield return _InterpolateCamera_(4, 5, 0.001f);
				cameraPlatform.SetCamera(5, false);
			}
		}

		/// <summary>
		/// posND is mapped world→game here because StepUpdate maps targetPosition game→world.
		/// </summary>
		IEnumerable _FollowReplayBall_() {
			yield return initialised;

			while (Loop()) {
				targetPosition = Global._.MapWorldToGameSpace(Ball._.posND);

				yield return null;
			}
		}

		/// <summary>
		/// The start sequence must finish before ball following begins.
		/// </summary>
		IEnumerable _Normal_() {
			yield return initialised;

			yield return _MatchStartSequence_();

			yield return _FollowBall_();
		}

		public void Start() {
			AddProc(_Base_());
		}

		/// <summary>
		/// Every handler terminates the running sub-proc before adding the new one, so only one
		/// behaviour writes targetPosition at a time.
		/// </summary>
		IEnumerable _Base_() {
			On(typeof(Messages.GameFlow_StartMatch), m => {
				TerminateSubProc(true);
				AddProc(_Normal_());
				return true;
			});

			On(typeof(Messages.Camera_FollowBall), m => {
				TerminateSubProc(true);
				AddProc(_FollowBall_());
				return true;
			});

			On(typeof(Messages.Camera_Follow), m => {
				TerminateSubProc(true);
				AddProc(_Follow_((m as Messages.Camera_Follow).func));
				return true;
			});

			On(typeof(Messages.GameFlow_LeavePitch), m => {
				TerminateSubProc(true);
				AddProc(_HalfTimeSequence_());
				return true;
			});

			On(typeof(Messages.Camera_FollowPlayer), m => {
				Messages.Camera_FollowPlayer n = m as Messages.Camera_FollowPlayer;
				TerminateSubProc(true);
				AddProc(_FollowPlayer_(n.p));
				return true;
			});

			On(typeof(Messages.Camera_ReplayAction), m => {
				TerminateSubProc(true);
				AddProc(_FollowReplayBall_());
				return true;
			});

			On(typeof(Messages.Camera_StartPractice), m => {
				TerminateSubProc(true);
				AddProc(_PracticeStartSequence_());
				return true;
			});

			yield return initialised;

			while (Loop()) {
				yield return _DoNothing_();
			}
		}

		public void StepUpdate() {
			// execute procs
			ProcExec();

			Vector3 focus = Global._.MapGameToWorldSpace(targetPosition);
			focus.y = 0.0f;

			// The override entity's world position replaces the focus unchanged, including its y,
			// but the clamps below still apply.
			if (followOverride != null) {
				focus = followOverride.pos;
			}

			focus.x = Mathf.Clamp(focus.x, -Tunables.pitchWidth - camBorderX, Tunables.pitchWidth + camBorderX);
			focus.z = Mathf.Clamp(focus.z, -Tunables.pitchLength - camBorderZ, Tunables.pitchLength + camBorderZ);

			// be aware that we override the general camera orthogonal size that is associated with the platform

			targetOrthoSize = Tunables._.camera.zoomInSize;
			// Eases 10% of the gap per step; from 0 toward 10 this gives 1, 1.9, 2.71, and so on.
			cameraPlatform.orthographicSize = currentOrthoSize = currentOrthoSize + (targetOrthoSize - currentOrthoSize) * 0.1f;

			// now return to normal common behaviour of an orthogonal camera delivering a linear perspective plane

			Vector3 offset = Quat.AngleAxis(Tunables._.camera.angle, Vector3x.X) * Vector3x.Z * Tunables._.camera.distance;
			offset = Quat.AngleAxis(Tunables._.camera.spin, Vector3x.Y) * offset;
			cameraPlatform.orientation = Quat.LookAt(offset, Vector3x.Y);

			// The camera's goal is focus − offset. The step length comes from trackCurve of the
			// remaining distance, and the 0.0001 threshold avoids normalising a near-zero vector.
			Vector3 delta = (focus - offset) - pos;
			float d = delta.magnitude;
			if (d > 0.0001f) {
				pos += delta.normalized * Tunables._.camera.trackCurve.f(d);
			}

			cameraPlatform.position = pos;
		}
	}
}
