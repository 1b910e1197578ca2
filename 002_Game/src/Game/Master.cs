/*
 * Holds the one record of which player has the ball, and offers static tests of a point against
 * the pitch lines, the penalty areas and the goals. Possession changes go through SetPossessor,
 * ClearPossessor or ClearAnyPossessorAndNotify, and both clear methods stamp
 * lastPossessionLossTime. The proc that Awake registers runs only when StepUpdate is called.
 */
using UnityEngine;
using System.Collections;
using Messages = Game.Messages;

// ReSharper disable ArrangeStaticMemberQualifier
namespace Game
{
	public class Master : ProcBehaviour
	{
		// singleton
		public static Master @_;
		public static Master instance { get { return @_; } }

		Player possessor;
		static int debugCount;

		public Player lastPossessor = null;
		public float lastPossessionLossTime = 0;

		void Awake()
		{
			// Only the first instance to wake becomes the singleton.
			if( @_ == null ) @_ = this;

			AddProc( _Base_() );
		}

		public void StepUpdate()
		{
			ProcExec();
		}

		public static bool WithinPitchBounds( Vector3 p, float margin = 0 )
		{
			return !BeyondSideLines( p, margin ) && !BeyondGoalLines( p, margin );
		}

		public static bool BeyondSideLines( Vector3 p, float margin = 0 )
		{
			// Taking the ball radius off the margin moves the line outward. With margin 0 and
			// radius r, x counts as beyond only above pitchWidth + r or below -(pitchWidth + r).
			margin -= Ball.@_.visibleRadius;
			return p.x < -Tunables.pitchWidth + margin || p.x > Tunables.pitchWidth - margin;
		}

		public static bool BeyondGoalLines( Vector3 p, float margin = 0 )
		{
			margin -= Ball.@_.visibleRadius;
			return p.z < -Tunables.pitchLength + margin || p.z > Tunables.pitchLength - margin;
		}

		public static bool WithinPenaltyArea( Vector3 p, bool top )
		{
			float l = Tunables.pitchLength - Tunables.penaltyAreaLength;
			return Mathf.Abs( p.x ) < Tunables.penaltyAreaHalfWidth && ( ( p.z > l && top ) || ( p.z < -l && !top && Mathf.Abs( p.x ) < Tunables.penaltyAreaHalfWidth ) );
		}

		public static bool InGoal( Vector3 p )
		{
			// Either end counts, because BeyondGoalLines tests both signs of z.
			return Mathf.Abs( p.x ) < Tunables.goalHalfWidth && BeyondGoalLines( p ) && p.y < Tunables.goalHeight;
		}

		private string WhichPlayer( Player p )
		{
			if( p == null )
				return "<null>";
			return p.captain.side + " " + p.spot;
		}

		/// <summary>
		/// This clears only if p is the current holder, and it sends no LosePossession message.
		/// </summary>
		public void ClearPossessor( Player p )
		{
			if( possessor == p )
			{
				lastPossessionLossTime = Platform.gameTime;
				possessor = null;
			}
		}

		public void ClearAnyPossessorAndNotify()
		{
			if( possessor != null )
			{
				lastPossessionLossTime = Platform.gameTime;
				SendMessage( possessor, new Messages.LosePossession() );
				possessor = null;
			}
		}

		public void SetPossessor( Player p, bool notify = true, bool callRPC = true )
		{
			if( p == null )
				throw new System.Exception( "Use ClearPossessor to cancel possession" );

			// lastPossessor is updated even when p already holds the ball.
			lastPossessor = p;

			if( possessor != null )
			{
				// Setting the same holder again returns before any message is sent.
				if ( p == possessor )
				return;

				if ( notify )
				{
					debugCount++;
					SendMessage( possessor, new Messages.LosePossession() );
				}
			}
			possessor = p;
		}

		public Player currentPossessor { get { return possessor; } }

		IEnumerable _Base_()
		{
			yield return initialised;
			yield return _DoNothing_();
		}


	}
}
