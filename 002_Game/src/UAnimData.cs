/*
 * Matches the predicted ball flight against a table of animation contact points to choose where
 * and when a player should meet the ball. StepUpdate restarts every registered SearchThread when
 * the ball is touched again, then steps them each tick unless paused. Each SearchThread owns a
 * HeightSearch child. The child turns ball time ranges at each contact's height into pooled
 * Solution objects grouped per contact. The parent refines each one with FindSolution, scores it
 * with UpdateSolution and keeps the lowest valid score as bestSolution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;
using static AnimDB;

public class UAnimData : MonoBehaviour
{
	#region Score offsets
	/// <summary>
	/// Scores are lower-is-better. UpdateSolution adds at most one of the first three offsets, plus
	/// the deflection offset on top. The search drops scores of 20000 or more, and a score under
	/// 1000 marks a solution successful.
	/// </summary>
	public const float scoreGroup_outOfPlay = 20000.0f;
	public const float scoreGroup_tooLate = 10000.0f;
	public const float scoreGroup_fail = 1000.0f;
	public const float scoreGroup_deflection = 100.0f;
	#endregion

	#region Static
	/// <summary>
	/// Singleton set by the first Awake. mDB is read for contact data but not assigned here, and
	/// Start throws if it is still null.
	/// </summary>
	public static UAnimData _;
	public static AnimDB mDB;
	#endregion

	#region Editor
	public GameObject calibrator;
	/// <summary>
	/// Indices of non-vestigial contacts, built in Start: orderedContacts is sorted by contact time
	/// and orderedContacts2 by the contact position's distance from the origin.
	/// </summary>
	public static int[] orderedContacts;
	public static int[] orderedContacts2;
	public string debugEnable;
	/// <summary>
	/// Per-contact switch read by HeightSearch; contacts whose index is past its length count as
	/// disabled.
	/// </summary>
	public bool[] enabled;
	public static List<SearchThread> threads;
	#endregion

	#region Solution class
	/// <summary>
	/// Search result for one contact against one ball time range. Instances come from a fixed ring
	/// of 2000 built by InitHeap and are recycled by New.
	/// </summary>
	public class Solution : IComparer
	{
		const int MAXSOLUTIONS = 2000;
		static List<Solution> solutionPool;
		static int lastAlloc = 0;

		public int id;

		// Ball time a and b are the space of possible contact times.
		public float ballTimeA;
		public float ballTimeB;
		// Ball time s is the found ball time.
		public float ballTimeS;
		// Ball time abs and rel, are the found ball time in absolute and game-time relative.
		public float ballTimeAbs;
		public float ballTimeRel;

		public float myTime;

		public Vector3 target;
		public Vector3 ballPos;
		public int contactIndex;
		public float score;
		public int flags;
		public bool valid;
		public float timestamp;
		public Vector3 facing;
		public Vector3 cpOffsetDebug;
		public int animIndex;
		public float gap;
		public float lower;
		public float upper;
		public Vector3 p0, v0, s0;
		public float t0;
		public Vector3 k0;
		public bool successful;
		public bool ready;

		/// <summary>
		/// Hands out the next ring slot, wrapping at 2000. A slot whose timestamp is not older than
		/// the ball integrator's start belongs to the current prediction, so reaching one means the
		/// ring is full and New throws. Otherwise the slot is cleared and stamped.
		/// </summary>
		public static Solution New(float timestamp)
		{
			Solution a = null;
			if(lastAlloc >= MAXSOLUTIONS) {
				lastAlloc = 0;
			}
			a = solutionPool[lastAlloc];
			if(a.timestamp >= Ball._.integratorStartTime) {
				throw new Exception("Out of solution slots");
			}
			Clear(a);
			a.timestamp = timestamp;
			lastAlloc++;
			return a;
		}

		private static void Clear(Solution sol)
		{
			sol.timestamp = 0;
			// id becomes the index of the slot being handed out.
			sol.id = lastAlloc;
			sol.ballTimeA = 0;
			sol.ballTimeB = 0;
			sol.ballTimeS = 0;
			sol.ballTimeAbs = 0;
			sol.ballTimeRel = 0;
			sol.myTime = 0;
			sol.target = Vector3.zero;
			sol.ballPos = Vector3.zero;
			sol.contactIndex = 0;
			sol.score = 0;
			sol.flags = 0;
			sol.valid = false;
			sol.facing = Vector3.zero;
			sol.cpOffsetDebug = Vector3.zero;
			sol.animIndex = 0;
			sol.gap = 0;
			sol.lower = 0;
			sol.upper = 0;
			sol.t0 = 0;
			sol.k0 = Vector3.zero;
			sol.successful = false;
			sol.ready = false;
		}

		/// <summary>
		/// True while the solution belongs to the current ball prediction run.
		/// </summary>
		public bool upToDate
		{
			get
			{
				return timestamp >= Ball._.integratorStartTime;
			}
		}

		/// <summary>
		/// Must run before any New call; Awake does this.
		/// </summary>
		public static void InitHeap()
		{
			solutionPool = new List<Solution>(MAXSOLUTIONS);
			for(int i = 0; i < MAXSOLUTIONS; i++) {
				solutionPool.Add(new Solution());
			}
			lastAlloc = 0;
		}

		public static void ClearHeap()
		{
		}

		/// <summary>
		/// Dumps the fields twice: first as tab-separated pairs with each row padded by -1, then as
		/// labelled lines.
		/// </summary>
		public override string ToString()
		{
			return	"Desmos: " + id + "\n" +
					"=======\n" +
					p0.x + "\t" + p0.y + "\n" + p0.z + "\t" + -1 + "\n" +
					v0.x + "\t" + v0.y + "\n" + v0.z + "\t" + -1 + "\n" +
					s0.x + "\t" + s0.y + "\n" + s0.z + "\t" + -1 + "\n" +
					t0 + "\t" + 0 + "\n" + 0 + "\t" + -1 + "\n" +
					ballTimeA + "\t" + ballTimeB + "\n" + ballTimeS + "\t" + -1 + "\n" +
					ballTimeAbs + "\t" + ballTimeRel + "\n" + myTime + "\t" + -1 + "\n" +
					target.x + "\t" + target.y + "\n" + target.z + "\t" + -1 + "\n" +
					ballPos.x + "\t" + ballPos.y + "\n" + ballPos.z + "\t" + -1 + "\n" +
					target.x + "\t" + target.y + "\n" + target.z + "\t" + -1 + "\n" +
					contactIndex + "\t" + score + "\n" + flags + "\t" + -1 + "\n" +
					(valid ? 1 : 0) + "\t" + timestamp + "\n" + animIndex + "\t" + -1 + "\n" +
					facing.x + "\t" + facing.y + "\n" + facing.z + "\t" + -1 + "\n" +
					cpOffsetDebug.x + "\t" + cpOffsetDebug.y + "\n" + cpOffsetDebug.z + "\t" + -1 + "\n" +
					gap + "\t" + lower + "\n" + upper + "\t" + -1 + "\n" +
					k0.x + "\t" + k0.y + "\n" + k0.z + "\t" + -1 + "\n" +
					mDB.contacts[contactIndex].time + "\t" + -1 + "\n" +
					"=======\n" +
					"Solution:\n" +
					"ballTimeA: " + ballTimeA + "\n" +
					"ballTimeB: " + ballTimeB + "\n" +
					"ballTimeS: " + ballTimeS + "\n" +
					"ballTimeAbs: " + ballTimeAbs + "\n" +
					"ballTimeRel: " + ballTimeRel + "\n" +
					"myTime: " + myTime + "\n" +
					"target: " + target.ToString("F6") + "\n" +
					"ballPos: " + ballPos.ToString("F6") + "\n" +
					"contactIndex: " + contactIndex + "\n" +
					"score: " + score + "\n" +
					"flags: " + flags + "\n" +
					"valid: " + valid + "\n" +
					"timestamp: " + timestamp + "\n" +
					"facing: " + facing.ToString("F6") + "\n" +
					"cpOffsetDebug: " + cpOffsetDebug.ToString("F6") + "\n" +
					"animIndex: " + animIndex + "\n" +
					"gap: " + gap + "\n" +
					"lower: " + lower + "\n" +
					"upper: " + upper + "\n" +
					"p0: " + p0.ToString("F6") + "\n" +
					"v0: " + v0.ToString("F6") + "\n" +
					"s0: " + s0.ToString("F6") + "\n" +
					"t0: " + t0 + "\n" +
					"k0: " + k0 + "\n" +
					"cTime:" + mDB.contacts[contactIndex].time + "\n";
		}

		/// <summary>
		/// Seconds from now until the solved contact; negative once it has passed.
		/// </summary>
		public float ballTimeNow
		{
			get { return ballTimeAbs - Platform.gameTime; }
		}

		private bool debugChosen = false;

		/// <summary>
		/// Counts this solution's contact as chosen at most once per Solution object.
		/// </summary>
		public void DebugChosen()
		{
			if(!debugChosen) {
				debugChosen = true;
				var ci = mDB.contacts[contactIndex];
				ci.debugChosenCount++;
			}
		}

		/// <summary>
		/// Orders by ballTimeRel, earliest contact first.
		/// </summary>
		int IComparer.Compare(object a, object b)
		{
			if(((Solution)a).ballTimeRel < ((Solution)b).ballTimeRel) {
				return -1;
			}
			if(((Solution)a).ballTimeRel > ((Solution)b).ballTimeRel) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Copies every field except p0, v0, s0 and debugChosen.
		/// </summary>
		public void CopyFrom(Solution a)
		{
			id = a.id;
			ballTimeA = a.ballTimeA;
			ballTimeB = a.ballTimeB;
			ballTimeS = a.ballTimeS;
			ballTimeAbs = a.ballTimeAbs;
			ballTimeRel = a.ballTimeRel;
			myTime = a.myTime;
			target = a.target;
			ballPos = a.ballPos;
			contactIndex = a.contactIndex;
			score = a.score;
			flags = a.flags;
			valid = a.valid;
			timestamp = a.timestamp;
			facing = a.facing;
			cpOffsetDebug = a.cpOffsetDebug;
			animIndex = a.animIndex;
			gap = a.gap;
			lower = a.lower;
			upper = a.upper;
			t0 = a.t0;
			k0 = a.k0;
			successful = a.successful;
			ready = a.ready;
		}
	}
	#endregion

	#region Search objects
	class RestartMessage : ProcMessage
	{
		public RestartMessage()
			: base()
		{ }
	}

	/// <summary>
	/// All solutions produced for one contact in one HeightSearch pass.
	/// </summary>
	public class HeightSolutions
	{
		public List<Solution> solutions = new List<Solution>();
	}

	public class SearchThread : ProcThread
	{
		public static SearchThread _;
		public Vector3 focusPoint;
		public float strafeSpeed = 0.0f;
		/// <summary>
		/// Ball positions are sampled half a fixed step later than the requested time.
		/// </summary>
		float timeOffset = Platform.fixedDeltaTime / 2.0f;
		public Game.Input input = null;
		private float startTime;
		public Player player;
		private const int MAXHEIGHTSOLUTIONS = 1000;
		private int nextHeightSolutionPoolIndex = 0;
		public Solution bestSolution;
		/// <summary>
		/// The Alloc array keeps HeightSolutions objects for reuse; the Pool array marks which
		/// slots are handed out, with non-null meaning in use.
		/// </summary>
		private HeightSolutions[] currentHeightSolutionPoolAlloc = new HeightSolutions[MAXHEIGHTSOLUTIONS];
		private HeightSolutions[] currentHeightSolutionPool = new HeightSolutions[MAXHEIGHTSOLUTIONS];
		public List<HeightSolutions> currentHeightSolutions = new List<HeightSolutions>();

		public SearchThread(Player player)
		{
			this.player = player;
			this.input = null;
			_ = this;
		}

		/// <summary>
		/// Scans the ring from the last index for a free slot and throws after 1001 probes. It then
		/// reuses or creates the object for that slot and marks it in use. Example: with slots 0 to
		/// 2 taken and the index at 0, it returns slot 3.
		/// </summary>
		private HeightSolutions GetHeightSolutions()
		{
			int patience = MAXHEIGHTSOLUTIONS;
			for( ; ; ) {
				if(nextHeightSolutionPoolIndex >= MAXHEIGHTSOLUTIONS) {
					nextHeightSolutionPoolIndex = 0;
				}
				if(patience-- < 0) {
					throw new System.Exception("Out of HeightSolution slots");
				}
				if(currentHeightSolutionPool[nextHeightSolutionPoolIndex] == null) {
					break;
				}
				nextHeightSolutionPoolIndex++;
			}

			if(currentHeightSolutionPoolAlloc[nextHeightSolutionPoolIndex] == null) {
				currentHeightSolutionPoolAlloc[nextHeightSolutionPoolIndex]
					= new UAnimData.HeightSolutions();
			} else {
				currentHeightSolutionPoolAlloc[nextHeightSolutionPoolIndex].solutions.Clear();
			}

			return currentHeightSolutionPool[nextHeightSolutionPoolIndex]
				= currentHeightSolutionPoolAlloc[nextHeightSolutionPoolIndex];
		}

		/// <summary>
		/// Frees by identity, clearing each slot that holds hs; the object stays in the Alloc array
		/// for reuse.
		/// </summary>
		private void FreeHeightSolutions(HeightSolutions hs)
		{
			for(int i = 0; i < MAXHEIGHTSOLUTIONS; i++) {
				if(currentHeightSolutionPool[i] == hs) {
					currentHeightSolutionPool[i] = null;
				}
			}
		}

		/// <summary>
		/// Side results of the last GapCalc call. FindSolution reads them right after its final
		/// call, so no other GapCalc may run in between.
		/// </summary>
		static float se_gapCalc_myTime;
		static Vector3 se_gapCalc_target;
		static Vector3 se_gapCalc_ballPos;
		/// <summary>
		/// Returns the slack in seconds at ball time t. That is t minus the player's time to strafe
		/// to the target and play the contact, plus the time elapsed since the prediction and one
		/// fixed step. A positive value means the player arrives early.
		/// </summary>
		private float GapCalc(Solution s, float t, float ctime, Vector3 cpOffset, float elapsed)
		{
			se_gapCalc_ballPos = Ball._.PositionAtTime(t + timeOffset, s.p0, s.v0, s.s0);
			se_gapCalc_target = se_gapCalc_ballPos - cpOffset;
			float d = Mathf.Max(0, (se_gapCalc_target - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
			se_gapCalc_myTime = (d / strafeSpeed) + ctime;
			return t - se_gapCalc_myTime + elapsed + Platform.fixedDeltaTime;
		}

		/// <summary>
		/// Rescores a solved contact from the player's current position, so the score follows the
		/// player's movement. Returns the time to spare, or -1 when the solution is invalid.
		/// </summary>
		public float UpdateSolution(Solution s)
		{
			// Seconds until the ball is predicted to leave bounds; a prediction time of zero is
			// treated as never.
			float ballGap = Ball._.predictedExitBoundsTime != 0 ? Ball._.predictedExitBoundsTime - Platform.gameTime : 100000000f;

			var contactPosWorld = (Vector3)(Quat.LookAt((Vec3)player.facing, (Vec3)Vector3x.Y) * (Vec3)mDB.contacts[s.contactIndex].position);
			float ctime = mDB.contacts[s.contactIndex].time;
			float bTime = s.ballTimeRel;
			var targ = s.target;
			var d = Mathf.Max(0, (targ - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
			float myTime = d / strafeSpeed + ctime;

			// Time to spare: seconds until the ball reaches the contact, minus the time the player
			// needs to get there.
			float gap = s.ballTimeNow - myTime;
			float heightDif = Mathf.Abs(mDB.contacts[s.contactIndex].position.y - s.ballPos.y);
			// Weights small or negative gaps heavily. A gap of 0 gives 4/1+1 = 5, a gap of 0.01
			// gives 4/11+1 ≈ 1.36, and large gaps approach 1.
			float gapScore = (4.0f) / (scoreGroup_fail * Mathf.Max(0, gap) + 1) + 1;
			float heightOffset = -2f;
			float heightFalloff = 3f;
			float heightBottomHeight = 1f;
			// Grows with the height mismatch. A difference of 0 gives 1, and 0.5 gives
			// (3*-2*0.5)/(-1.5)+1 = 3. The denominator is -1 minus the difference, so it never
			// reaches zero.
			float heightScore = (heightFalloff * heightOffset * heightDif) / (heightOffset - heightDif + 1f) + heightBottomHeight;

			// The base score is the relative time until contact, so earlier contacts score lower
			// before any band offsets.
			bTime *= heightScore;
			bTime *= gapScore;
			// small weight to those with shorter animations
			bTime = (bTime + 1) / ((mDB.contacts[s.contactIndex].position.y) + 1.5f);

			// Checks run in priority order and only the first match applies. An off-pitch target
			// or a missed contact invalidates the solution. Otherwise, an off-pitch ball, a small
			// shortfall (gap between -0.1 and 0), or arriving after the opponent's best intercept
			// while the ball stays in for over a second adds one band offset.
			if(!Master.WithinPitchBounds(s.target, -0.5f)) {
				s.valid = false;
				return -1.0f;
			}
			else if(s.ballTimeAbs < Platform.gameTime || gap < -0.1f) {
				s.valid = false;
				return -1.0f;	// they won't make it
			} else if(!Master.WithinPitchBounds(s.ballPos, Ball._.radius)) {
				bTime += UAnimData.scoreGroup_outOfPlay;
			}
			else if(gap < 0.0f) {
				bTime += UAnimData.scoreGroup_fail;
			}
			else if(s.ballTimeNow > player.captain.other.bestInterceptTime && ballGap > 1.0f) {
				bTime += UAnimData.scoreGroup_tooLate;
			}

			// The deflection offset stacks on top of any band.
			if((mDB.contacts[s.contactIndex].flags & (int)ContactInfo.Flag.DEFLECTION) != 0) {
				bTime += UAnimData.scoreGroup_deflection;
			}

			// Success is judged from the final score alone, so any score of 1000 or more counts as
			// unsuccessful.
			if(bTime < UAnimData.scoreGroup_fail) {
				s.successful = true;
			}
			// Setting ready stops FindSolution from searching this solution again; later passes
			// only rescore it.
			s.ready = true;
			if((s.flags & (int)ContactInfo.Flag.DEFLECTION) != 0 && bTime < scoreGroup_deflection) {
				throw new Exception("!!!!!!!!!!!");
			}
			// k0 records where the player stood when the solution was scored.
			s.k0 = player.pos;
			s.score = bTime;
			s.flags = mDB.contacts[s.contactIndex].flags;
			s.valid = true;
			s.cpOffsetDebug = contactPosWorld;
			s.gap = gap;
			return gap;
		}

		/// <summary>
		/// Finds the ball time in the solution's range at which the player can reach the contact,
		/// stores it, then scores it. ballTimeA, B and S run from the range start; adding t0 gives
		/// time from the prediction timestamp. The player's clock is the time elapsed since that
		/// timestamp plus travel time.
		/// </summary>
		private float FindSolution(Solution s)
		{
			if(s == null) {
				return 0;
			}

			// The whole range already lies in the past, so nothing in it can be reached.
			if(s.ballTimeB + s.timestamp + s.t0 < Platform.gameTime) {
				s.valid = false;
				return -1f;
			}

			Vector3 ballPos = Vector3.zero;

			var contactPosWorld = (Vector3)(Quat.LookAt((Vec3)player.facing, (Vec3)Vector3x.Y) * (Vec3)mDB.contacts[s.contactIndex].position);
			float ctime = mDB.contacts[s.contactIndex].time;

			float myTime = 9999999;
			Vector3 target = Vector3.zero;

			// The search runs once per solution; after UpdateSolution sets ready, the solution is
			// only rescored.
			if(!s.successful && !s.ready) {
				// do binary intersection search
				Vector3 i0 = Ball._.PositionAtTime(s.ballTimeA + timeOffset, s.p0, s.v0, s.s0);
				Vector3 i1 = Ball._.PositionAtTime(s.ballTimeB + timeOffset, s.p0, s.v0, s.s0);

				float mid = 0;
				float ballTimeAIterated = s.ballTimeA;
				float ballTimeBIterated = s.ballTimeB;
				// Ten halvings narrow the crossing of the contact height to 1/1024 of the range.
				// i0highest flips the test so the search works whether the ball rises or falls
				// across the range.
				bool i0highest = i0.y > i1.y;
				for(int i = 0; i < 10; i++) {
					mid = (ballTimeAIterated + ballTimeBIterated) / 2.0f;
						var m0 = Ball._.PositionAtTime(mid + timeOffset, s.p0, s.v0, s.s0);
					if ((m0.y < contactPosWorld.y) ^ i0highest) {
						ballTimeAIterated = mid;
					} else {
						ballTimeBIterated = mid;
					}
				}

				// Seconds since the prediction was made, added to the player's travel time so both
				// clocks start together.
				float elapsed = Platform.gameTime - s.timestamp;
				float ballTimeSolved = s.ballTimeA;
				var mTarget = Ball._.PositionAtTime(mid + timeOffset, s.p0, s.v0, s.s0);

				var i0Targ = i0 - contactPosWorld;
				var i1Targ = i1 - contactPosWorld;
				var mTargi = mTarget - contactPosWorld;
				float i0Dist = Mathf.Max(0, (i0Targ - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
				float i1Dist = Mathf.Max(0, (i1Targ - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
				float mDist = Mathf.Max(0, (mTargi - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
				float i0Time = i0Dist / strafeSpeed + ctime;
				float i1Time = i1Dist / strafeSpeed + ctime;
				float mTime = mDist / strafeSpeed + ctime;
				const float dEpsilon = 0.1f;
				bool searchBand = false;
				float u = 0f;
				float v = 0f;

				// Takes the crossing directly when it lies within 0.1 of the contact height, the
				// player arrives before it, and the target is on the pitch.
				if(Mathf.Abs(mTarget.y - contactPosWorld.y) < dEpsilon && mTime + elapsed < mid + s.t0 && Master.WithinPitchBounds(mTargi, 0f)) {
					ballTimeSolved = mid;
					myTime = mTime;
					target = mTargi;
					ballPos = mTarget;
				}
				else if(i0Time + elapsed >= s.ballTimeA + s.t0) { // ball location calculated already has s.t0 offset calculated inside it, but player's elapsed clock has not
					// Late at both ends: look for the time with the greatest slack instead.
					if(i1Time + elapsed >= s.ballTimeB + s.t0) {
						// Slack already falling at the start means the start is the best point.
						float startGapSlope = GapCalc(s, s.ballTimeA + Platform.fixedDeltaTime, ctime, contactPosWorld, elapsed) - GapCalc(s, s.ballTimeA, ctime, contactPosWorld, elapsed);
						if(startGapSlope < 0) {
							ballTimeSolved = s.ballTimeA;
							myTime = i0Time;
							target = i0Targ;
							ballPos = i0;
						} else {
							float a = s.ballTimeA;
							float b = s.ballTimeB;
							ballTimeSolved = (a + b) / 2;
							// Bisects on the sign of the slack's one-step slope, which finds its
							// peak when the slack rises and then falls.
							for(int i = 0; i < 10; i++) {
								float dg = GapCalc(s, ballTimeSolved + Platform.fixedDeltaTime, ctime, contactPosWorld, elapsed) - GapCalc(s, ballTimeSolved, ctime, contactPosWorld, elapsed);
								if(dg > 0) {
									a = ballTimeSolved;
									ballTimeSolved = (a + b) / 2;
								} else {
									b = ballTimeSolved;
									ballTimeSolved = (a + b) / 2;
								}
							}
							float gap = GapCalc(s, ballTimeSolved, ctime, contactPosWorld, elapsed);
							// Uses the peak only if the player makes it there; its position comes
							// from the statics set by the GapCalc call just above.
							if(gap >= 0) {
								myTime = se_gapCalc_myTime;
								target = se_gapCalc_target;
								ballPos = se_gapCalc_ballPos;
							} else {
								// No reachable point, so it settles for the end whose target needs
								// less travel.
								if(i0Dist < i1Dist) {
									ballTimeSolved = s.ballTimeA;
									myTime = i0Time;
									target = i0Targ;
									ballPos = i0;
								} else {
									ballTimeSolved = s.ballTimeB;
									myTime = i1Time;
									target = i1Targ;
									ballPos = i1;
								}
							}
						}
					}
					else {
						// Late at the start but early at the end: search between them, with u on
						// the late side and v on the early side.
						u = s.ballTimeA;
						v = s.ballTimeB;
						searchBand = true;
					}
				} else {
					// Like the other comparisons this one includes s.t0.
					if(i1Time + elapsed >= s.ballTimeB + s.t0) {
						// Early at the start and late at the end: same band search with the ends
						// swapped.
						u = s.ballTimeB;
						v = s.ballTimeA;
						searchBand = true;
					}
					else {
						// Early at both ends: pick the end that needs less travel.
						if(i0Dist < i1Dist) {
							ballTimeSolved = s.ballTimeA;
							myTime = i0Time;
							target = i0Targ;
							ballPos = i0;
						} else {
							ballTimeSolved = s.ballTimeB;
							myTime = i1Time;
							target = i1Targ;
							ballPos = i1;
						}
					}
				}

				// Bisects toward the boundary where the player just makes the contact. The
				// eleventh sample is kept whichever side of the boundary it lands on.
				if(searchBand) {
					ballTimeSolved = v;
					int patience = 0;

					for( ; ; ) {
						ballTimeSolved = (u + v) / 2;
						ballPos = Ball._.PositionAtTime(ballTimeSolved + timeOffset, s.p0, s.v0, s.s0);
						var targ = ballPos - contactPosWorld;
						float dist = Mathf.Max(0, (targ - player.pos).ZeroY().magnitude - player.playerAttributes.animSolverXZTolerance);
						var time = dist / strafeSpeed + ctime;
						if(patience++ >= 10) {
							myTime = time;
							target = targ;
							break;
						}
						if(time + elapsed < ballTimeSolved + s.t0) {
							v = ballTimeSolved;
						} else {
							u = ballTimeSolved;
						}
					}
				}

				s.ballPos = ballPos;
				s.ballTimeS = ballTimeSolved;
				// ballTimeRel is measured from the prediction timestamp and ballTimeAbs is game
				// time, which ballTimeNow relies on.
				s.ballTimeRel = s.t0 + s.ballTimeS;
				s.ballTimeAbs = s.ballTimeRel + s.timestamp;
				s.target = target;
				s.myTime = myTime;
				s.facing = player.facing;
			}

			return UpdateSolution(s);
		}

		private void Restart()
		{
			restart = true;
		}

		private bool restart;
		private int yieldCount;

		/// <summary>
		/// Main loop of the search thread. A restart message replaces this run with a fresh one,
		/// and leaving the run forwards a restart to the child HeightSearch. Each pass rescans
		/// every solution set, yielding every solutionSearchThrottle solutions.
		/// </summary>
		public IEnumerable _Base_()
		{
			HeightSearch heightSearch = null;
			On(typeof(RestartMessage), delegate(ProcMessage m)
			{
				ReplaceMyself(_Base_());
				return true;
			});
			OnExit(delegate()
			{
				if(heightSearch != null) {
					SendMessage(heightSearch, new UAnimData.RestartMessage(), false);
				}
				return true;
			});

			yield return initialised;

			{
				// The child fills currentHeightSolutions, which the loop below reads.
				var hs = heightSearch = new UAnimData.SearchThread.HeightSearch(this, player);
				AddThread(hs);
			}

			Solution.ClearHeap();
			startTime = Ball._.integratorStartTime;
			// bestSolution is kept across passes and reset only when the run starts over.
			bestSolution = null;
			while(Loop()) {
				yield return null;
				// make sure each solution set is ready outside the middle loop
				// then we can compare between contact sets.
				for(int hsindex = 0; hsindex < currentHeightSolutions.Count; hsindex++) {
					HeightSolutions hs = currentHeightSolutions[hsindex];
					// HeightSearch adds a null set for a contact with no ball ranges.
					if(hs != null) {
						foreach(var s in hs.solutions) {
							if((yieldCount++) % player.playerAttributes.solutionSearchThrottle == 0) {
								yield return null;
							}

							FindSolution(s);
							// Only solutions whose ball position lies in the penalty area selected
							// from the captain's playUpwards flag can become best.
							if(!Master.WithinPenaltyArea(s.ballPos, !player.captain.playUpwards)) {
								continue;
							}
							if(s.valid) {
								if(bestSolution == null || s.score < bestSolution.score) {
									// Out-of-play scores never become best.
									if(s.score < scoreGroup_outOfPlay) {
										bestSolution = s;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Child thread that builds the candidate solutions. For each enabled contact, nearest to
		/// the origin first, it asks the ball for the time ranges where its flight stays within the
		/// contact's height band. It then makes one Solution per range.
		/// </summary>
		public class HeightSearch : ProcThread
		{
			private bool restart;
			private SearchThread searchThread;
			private Player player;
			public List<Ball.BallRange> ballRangeList = new List<Ball.BallRange>();

			public HeightSearch(SearchThread searchThread, Player player)
			{
				this.player = player;
				this.searchThread = searchThread;
				AddProc(_HeightSearch_());
			}

			/// <summary>
			/// Returns every set to the pool; it runs on exit so a restarted search starts empty.
			/// </summary>
			private void Reset()
			{
				if(searchThread.currentHeightSolutions != null) {
					for(int i = 0; i < searchThread.currentHeightSolutions.Count; i++) {
						HeightSolutions hs = searchThread.currentHeightSolutions[i];
						searchThread.FreeHeightSolutions(hs);
					}
				}
				searchThread.currentHeightSolutions.Clear();
			}

			public void Restart()
			{
				restart = true;
			}

			public IEnumerable _HeightSearch_()
			{
				On(typeof(RestartMessage), delegate(ProcMessage m)
				{
					ReplaceMyself(_HeightSearch_());
					return true;
				});

				OnExit(delegate()
				{
					Reset();
					return true;
				});

				yield return initialised;
				int yieldCounter = 0;

				while(Loop()) {
					// Each pass appends one new set per contact; sets from earlier passes stay in
					// the list until Reset.
					var orderedContacts_ = orderedContacts2;
					for(int oi = 0; oi < orderedContacts_.Length; oi++) {
						int i = orderedContacts_[oi];
						AnimDB.ContactInfo contact = mDB.contacts[i];
						if(i >= UAnimData._.enabled.Count() || !UAnimData._.enabled[i]) {
							continue;
						}
						ballRangeList.Clear();
						Ball._.SolvePredictionForHeightBand(ballRangeList, contact.position.y, player.playerAttributes.animSolverYTolerance);
						HeightSolutions hs = null;
						for(int j = 0; j < ballRangeList.Count; j++) {
							if((++yieldCounter) % player.playerAttributes.heightSearchThrottle == 0) {
								yield return null;
							}
							// A set is taken from the pool only once a range exists.
							if(hs == null) {
								hs = searchThread.GetHeightSolutions();
							}
							var range = ballRangeList[j];
							// Stamped with the search start time, so New treats it as current and
							// will not recycle it during this prediction.
							Solution sol = Solution.New(searchThread.startTime);
							sol.ballTimeA = range.start;
							sol.ballTimeB = range.end;
							sol.contactIndex = i;
							sol.flags = contact.flags;
							sol.animIndex = contact.animIdx;
							sol.upper = range.upper;
							sol.lower = range.lower;
							sol.p0 = range.p0;
							sol.v0 = range.v0;
							sol.s0 = range.s0;
							// Times A and B are measured from t0, the range's relative time.
							sol.t0 = range.relTime;
							hs.solutions.Add(sol);
						}
						searchThread.currentHeightSolutions.Add(hs);
					}
					yield return base._DoNothing_();
				}
			}
		}
	}
	#endregion

	#region Editor methods
	/// <summary>
	/// Rebuilds the shared Solution ring for every instance, then keeps only the first instance as
	/// the singleton.
	/// </summary>
	void Awake()
	{
		Solution.InitHeap();
		if(_ != null) {
			return;
		}
		_ = this;
		threads = new List<SearchThread>();
	}

	void Start()
	{
		if(mDB == null) {
			throw new System.Exception("The animation data is missing, make sure the callibrator is in the scene");
		}

		// Vestigial contacts are left out of both orderings.
		orderedContacts = mDB.contacts
		.Select((c, i) => new { ct = c, index = i }).Where(x => (x.ct.flags & (int)ContactInfo.Flag.VESTIGIAL) == 0)
		.OrderBy(x => x.ct.time)
		.Select(x => x.index)
		.ToArray();
		orderedContacts2 = mDB.contacts
		.Select((c, i) => new { ct = c, index = i }).Where(x => (x.ct.flags & (int)ContactInfo.Flag.VESTIGIAL) == 0)
		.OrderBy(x => x.ct.position.magnitude)
		.Select(x => x.index)
		.ToArray();
	}

	/// <summary>
	/// A newer ball touch restarts every search even while paused, but searches only advance when
	/// not paused.
	/// </summary>
	public void StepUpdate()
	{
		if(Ball._.lastBallTouch > lastRestart) {
			lastRestart = Ball._.lastBallTouch;
			for(int i = 0; i < threads.Count; i++) {
				var st = threads[i];
				st.SendMessage(st, new RestartMessage(), false);
			}
		}
		if(Pause.pause) {
			return;
		}
		for(int i = 0; i < threads.Count; i++) {
			var st = threads[i];
			st.ProcExec();
		}
	}

	/// <summary>
	/// Time of the last ball touch that triggered a restart.
	/// </summary>
	private float lastRestart;

	/// <summary>
	/// Starts a thread to get solutions from the databse to detect when we need to move towards the predicted ball place.
	/// </summary>
	public SearchThread StartSearch(Player player, float strafeSpeed)
	{
		SearchThread s = new SearchThread(player);
		// Travel time divides by strafeSpeed, so a zero speed is replaced by 0.1.
		if(strafeSpeed == 0) {
			strafeSpeed = 0.1f;
		}
		s.strafeSpeed = strafeSpeed;
		// The thread advances only when StepUpdate calls ProcExec on it.
		s.AddProc(s._Base_());
		threads.Add(s);
		return s;
	}

	public void StopSearch(SearchThread st)
	{
		// Removing the thread stops StepUpdate from stepping or restarting it.
		threads.Remove(st);
	}
	#endregion
}
