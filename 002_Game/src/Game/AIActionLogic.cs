using UnityEngine;
using System.Collections;

namespace Game
{
	/// <summary>
	/// The computer's pass and dribble searches. Both try directions around the possessor, in the
	/// order 0, +1, -1, +2, -2 ... steps of a 32-way circle from a preferred direction, so a lower
	/// index is closer to that direction and the first hit is the preferred one. Index ranges are
	/// inclusive: 0..16 is the front half with both sides square, 17..32 the back half, 0..31 the
	/// full circle. The _X_ forms are procs that try StepBudget directions a step and write their
	/// state only when they end, so the caller reads it straight after running them.
	/// </summary>
	public static class AIActionLogic
	{
		/// <summary>Result of the last dribble search: found is the direction index of the hit, or
		/// -1; point is the place to run with the ball to.</summary>
		public struct DribbleSearchState
		{
			public int found;
			public Vector3 point;
		}

		/// <summary>Result of the last pass search: found is the direction index of the hit, or -1.
		/// The ball goes passDistance along the unit angle outdir from the passer and takes
		/// passTime seconds to get there, where friend meets it.</summary>
		public struct PassSearchState
		{
			public int found;
			public Player friend;
			public float passTime;
			public float outdir;
			public float passDistance;
		}

		public static DribbleSearchState dribbleSearchState = new DribbleSearchState { found = -1 };
		public static PassSearchState passSearchState = new PassSearchState { found = -1 };

		/// <summary>The player whose action is being searched; set by the callers for debugging.</summary>
		public static Player currentPlayerDebug;

		const int Directions = 32;
		const int StepBudget = 16;

		/// <summary>Unit angle of search index i around baseDir: 0, +1, -1, +2, -2 ... steps.</summary>
		static float SearchAngle(float baseDir, int i)
		{
			int k = (i + 1) / 2;
			float side = (i & 1) == 1 ? 1f : -1f;
			return MathsX.UnitAngleReset(baseDir + side * k * (2f / Directions));
		}

		/// <summary>
		/// Dribble search: for each shape of Tunables.ai.searches in order, and each direction from
		/// index 'from' to 'to' around the direction of the target goal, the point on the shape's
		/// edge is tested. It is good if it lies on the pitch and no opponent can catch the
		/// dribbler, running straight there at pace, sooner than margin seconds after he arrives.
		/// A negative margin accepts being caught that long before arriving.
		/// </summary>
		public static IEnumerable _InterceptTimeSearch_(Player player, float pace, float margin, int from, int to)
		{
			var shapes = Tunables._.ai.searches;
			float goalDir = (player.captain.targetGoalPosition - player.pos).UnitAngle();
			int tried = 0;
			for (int s = 0; s < shapes.Length; s++)
			{
				for (int i = from; i <= to; i++)
				{
					float dir = SearchAngle(goalDir, i);
					// The radius is taken as a length: the shape's curve is odd, so PointOnEdge
					// mirrors the points on one side through the player. It is at least the ball's
					// reach, so the point always gives a direction (the shapes shrink to 0 behind).
					float radius = Mathf.Max(Mathf.Abs(shapes[s].RadiusForUnitAngle(dir - goalDir)), Tunables.farTouch);
					Vector3 point = player.pos + Vector3x.FromUnitAngle(dir) * radius;
					if (DribbleIsSafe(player, point, pace, margin))
					{
						dribbleSearchState = new DribbleSearchState { found = i, point = point };
						yield break;
					}
					if (++tried % StepBudget == 0)
						yield return null;
				}
			}
			dribbleSearchState = new DribbleSearchState { found = -1, point = player.pos };
		}

		static bool DribbleIsSafe(Player player, Vector3 point, float pace, float margin)
		{
			if (!Master.WithinPitchBounds(point, Tunables.dribbleCheckMargin))
				return false;
			Vector3 run = (point - player.pos).ZeroY();
			float arrive = run.magnitude / pace;
			Vector3 v = run.normalized * pace;
			Captain other = player.captain.other;
			for (Player p = other.GetNextPlayer(null); p != null; p = other.GetNextPlayer(p))
			{
				// Opponents are chasers at their own pace of the dribbler moving at v.
				Vector3 r;
				float t = MathsX.LinearInterceptXZ(out r, p.pace, (player.pos - p.pos).ZeroY(), v);
				if (t >= 0 && t < arrive + margin)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Pass search: for each direction from index 'from' to 'to' around the direction of the
		/// target goal, the ball is sent at speed (flight time = distance / speed, as ShootBall is
		/// given) to the point level with a team-mate along that direction. The pass is good if the
		/// flight takes at most maxTime, the point is on the pitch, the mate running at his pace
		/// times receiverPace gets there by the time the ball does, and no opponent, boosted by
		/// Tunables.passCheckInterceptorBoostFactor, can meet the ball before it arrives plus
		/// Tunables.passSearchMargin. Of the mates good in a direction the nearest is taken.
		/// </summary>
		public static IEnumerable _PassSearch_(Player player, float maxTime, float speed, int from, int to, float receiverPace)
		{
			float goalDir = (player.captain.targetGoalPosition - player.pos).UnitAngle();
			return Search(player, goalDir, maxTime, speed, from, to, receiverPace);
		}

		static IEnumerable Search(Player player, float baseDir, float maxTime, float speed, int from, int to, float receiverPace)
		{
			int tried = 0;
			for (int i = from; i <= to; i++)
			{
				float dir = SearchAngle(baseDir, i);
				PassSearchState pass = TryPass(player, dir, maxTime, speed, receiverPace);
				if (pass.friend != null)
				{
					pass.found = i;
					passSearchState = pass;
					yield break;
				}
				if (++tried % StepBudget == 0)
					yield return null;
			}
			passSearchState = new PassSearchState { found = -1 };
		}

		/// <summary>The nearest good pass along unit angle dir; friend is null if there is none.</summary>
		static PassSearchState TryPass(Player player, float dir, float maxTime, float speed, float receiverPace)
		{
			var best = new PassSearchState { found = -1, outdir = dir, passTime = float.MaxValue };
			Vector3 d = Vector3x.FromUnitAngle(dir);
			Captain own = player.captain;
			for (Player mate = own.GetNextPlayer(null); mate != null; mate = own.GetNextPlayer(mate))
			{
				if (mate == player || !mate.interruptible)
					continue;
				float along = Vector3.Dot((mate.pos - player.pos).ZeroY(), d);
				float passTime = along / speed;
				if (along <= 0 || passTime > maxTime || passTime >= best.passTime)
					continue;
				Vector3 point = player.pos + d * along;
				if (!Master.WithinPitchBounds(point))
					continue;
				if ((point - mate.pos).ZeroY().magnitude > mate.pace * receiverPace * passTime)
					continue;
				if (Intercepted(player, d * speed, passTime + Tunables.passSearchMargin))
					continue;
				best.friend = mate;
				best.passTime = passTime;
				best.passDistance = along;
			}
			return best;
		}

		/// <summary>Whether an opponent can meet the ball, leaving the passer at velocity v, within
		/// time seconds.</summary>
		static bool Intercepted(Player player, Vector3 v, float time)
		{
			Captain other = player.captain.other;
			for (Player p = other.GetNextPlayer(null); p != null; p = other.GetNextPlayer(p))
			{
				Vector3 r;
				float t = MathsX.LinearInterceptXZ(out r, p.pace * Tunables.passCheckInterceptorBoostFactor, (player.pos - p.pos).ZeroY(), v);
				if (t >= 0 && t < time)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The pass search of _PassSearch_ (1.2 s at most, speed 25, receivers at full pace) run at
		/// once over the five directions nearest to dir. Returns the receiver, or null, and the
		/// point to kick the ball to; passSearchState holds the rest.
		/// </summary>
		public static Player PassSearch(out Vector3 target, Player player, Vector3 dir)
		{
			foreach (var step in Search(player, dir.UnitAngle(), 1.2f, 25f, 0, 4, 1f)) { }
			var s = passSearchState;
			target = s.found >= 0 ? player.pos + Vector3x.FromUnitAngle(s.outdir) * s.passDistance : Vector3.zero;
			return s.found >= 0 ? s.friend : null;
		}
	}
}
