/*
 * Turns pads on the pitch into triggers. When the ball sits inside a pad's mark long enough while
 * the current possessor is touching it, the pad fires the PracticeModeSwitch that its practiceMode
 * selects from switchList. Each pad's proc loops in order: it waits for the ball, counts down
 * while the mark pulses, fires the switch, waits for the switch to report it has finished, then
 * waits for the ball to leave. One static list of pads is used to hide the other pads while one
 * runs, to show tutorial exercise pads and to step every pad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class OnPitchOptions : ProcBehaviour
{
	public static OnPitchOptions @_;
	/// <summary>
	/// Created only by the first instance to wake. debugOnly pads deactivate in Start and never
	/// join it or register a proc.
	/// </summary>
	static List<OnPitchOptions> list;

	float radius;
	Vector3 scale;
	string originalKey;
	string originalText;
	GameObject mark;
	LocalizedTextMesh textMesh;
	TextMesh textMesh2;

	public delegate void Response( string msg, bool onGoing, int score );

	void Awake()
	{
		if( @_ == null )
		{
			@_ = this;
			list = new List<OnPitchOptions>();
		}
	}

	void Start()
	{
		if( debugOnly )
		{
			gameObject.SetActive( false );
			return;
		}

		textMesh = null;
		try
		{
			textMesh = transform.Find( "Text" ).gameObject.GetComponent<LocalizedTextMesh>();
		}
		catch
		{
			// find LTM failed?
		}

		Transform t2 = transform.Find( "Text2" );
		if( t2 != null ) textMesh2 = t2.gameObject.GetComponent<TextMesh>();

		mark = transform.Find( "Mark" ).gameObject;
		scale = mark.transform.localScale;
		// radius is compared directly with the ball's game-space distance from the pad.
		radius = scale.x / 2;

		if( textMesh != null )
		{
			// Kept so the exit handler in _WhileActivated_ can undo the countdown text.
			originalKey = textMesh.key;
			originalText = textMesh.text;
		}

		list.Add( this );

		AddProc( _Base_() );
	}

	// ReSharper disable ArrangeStaticMemberQualifier
	IEnumerable _WaitTillActivated_()
	{
		yield return initialised;

		while( Loop() )
		{
			if( BallOnPod() ) break;
			yield return null;
		}
	}

	IEnumerable _WhileActivated_()
	{
		// The handler restores the label and the mark's resting scale. Debug or unlocalised pads
		// get their text back; the others get their key back.
		OnExit( delegate
		{
			if( textMesh != null && ( debugOnly || textMesh.doNotLocalize ) )
				textMesh.text = originalText;
			else if( textMesh != null )
				textMesh.key = originalKey;
			mark.transform.localScale = scale;
			return true;
		} );

		yield return initialised;

		float start = Platform.gameTime;
		completed = false;

		// A disabled pad ends at once, so _Monitor_ moves straight on to waiting for the ball to
		// leave.
		if ( practiceMode != PracticeMode.disabled )
		{
			while( Loop() )
			{
				// Pulses the mark's x and z, out of phase, by up to 1/3 around its resting
				// diameter.
				mark.transform.localScale = new Vector3( 2 * radius + Mathf.Cos( Platform.gameTime * 3 ) / 3, scale.y, 2 * radius + Mathf.Sin( Platform.gameTime * 3 ) / 3 );

				// Only distance is checked here, so losing possession while on the pad does not
				// stop the countdown.
				if( ( Ball.@_.pos - Global.@_.MapWorldToGameSpace( transform.position.ZeroY() ) ).magnitude >= radius )
					break;

				if( Platform.gameTime - start > activateTime )
				{
					if( !debugOnly )
						HideAllPadsExceptOurs();

					// Toggles this pad's switch. A final report (onGoing false) switches it off
					// again, restores pad visibility and sets completed. The commentary uses 5f
					// when the action is finished and 30f while it is ongoing.
					switchList[(int)practiceMode].Set( procThread, !switchList[(int)practiceMode].on, delegate( string msg, bool onGoing, int scoreVal )
					{
						// OnPitchOptions HUD display
						score = scoreVal;
						if( textMesh2 != null && msg != null ) textMesh2.text = msg;
						if( GameHUD.@_ != null && msg != null )
							GameHUD.@_.SetCommentaryMessage( msg, !onGoing ? 5f : 30f );

						if( !onGoing )
						{
							switchList[(int)practiceMode].Set( null, false, null, null );
							ShowAllPads();
							completed = true;
						}
					}, gameObject );

					yield return _WaitTillCompleted_();
					break;
				}

				// Shows the time left to two decimals: with activateTime 1 and 0.25 elapsed, the
				// label reads 0.75.
				if( textMesh != null ) textMesh.text = ( activateTime - ( Platform.gameTime - start ) ).ToString( "F2" );
				yield return null;
			}
		}
	}

	IEnumerable _WaitTillCompleted_()
	{
		yield return initialised;
		// Waits until the switch's callback sets completed, then pauses and reports the score.
		while( Loop() )
		{
			if( completed ) break;
			yield return null;
		}
		yield return _Pause_( 1 );

		UpdateTutorial();
	}

	IEnumerable _WaitTillDeactivated_()
	{
		yield return initialised;
		while( Loop() )
		{
			if( !BallOnPod() ) break;
			yield return null;
		}
	}

	IEnumerable _Monitor_()
	{
		yield return initialised;
		// Waiting for the ball to leave afterwards stops a ball resting on the pad from firing it
		// again on every cycle.
		yield return _WaitTillActivated_();
		yield return _WhileActivated_();
		yield return _WaitTillDeactivated_();
	}

	public void OnStart()
	{
		// disabled is -1, so only real modes index switchList.
		if( practiceMode >= 0 )
			switchList[(int)practiceMode].OnStart( procThread, delegate( string msg, bool onGoing, int scoreVal )
			{
				score = scoreVal;
				if( textMesh2 != null && msg != null ) textMesh2.text = msg;
			}, gameObject );
	}

	public void Select()
	{
		// OnSet is called directly and on is left unchanged, so modes that act only when on do
		// nothing here unless they are already on.
		if( practiceMode >= 0 )
			switchList[(int)practiceMode].OnSet( procThread, delegate( string msg, bool onGoing, int scoreVal )
			{
				score = scoreVal;
				if( textMesh2 != null && msg != null ) textMesh2.text = msg;
			}, gameObject );
	}

	IEnumerable _Base_()
	{
		yield return initialised;
		OnStart();
		while( Loop() )
		{
			yield return _Monitor_();
			yield return null;
		}
	}

	void StepUpdate()
	{
		if( isActiveAndEnabled )
		{
			// Pads run only when the away side has no players, unless the pad is debugOnly.
			if( !Captain.away.noPlayers && !debugOnly )
				return;
			ProcExec();
		}
	}

	/// <summary>
	/// Each value from 0 upward indexes switchList, so the two must keep the same order. For
	/// example, SetKick is 8 and switchList[8] is PracticeMode_SetKick.
	/// </summary>
	public enum PracticeMode
	{
		disabled = -1,
		KeeperOffHome,
		KeeperOffAway,
		ShortPasses,
		ChainedPasses,
		ScoreFromCentre,
		ScoreLobFromCentre,
		ScoreWithHeaderFromCross,
		ScoreWithSlideFromCross,
		SetKick,
		SlowDribble,
		Steal,
		Slide,
		Header,
		DebugEndHalf,
		DebugHomeGoal,
		DebugAwayGoal,
		DebugEndMatch,
		Dribble,
		CloseBallControl,
		ShootHigh,
		ShootLow,
		Swerve,
		TopSpin,
		DebugCompleteTutorials,
		TacticEditor_SelectArea,
		TacticEditor_Interpolation,
	}

	/// <summary>
	/// Each pad builds its own instances, so switch state such as the keeper toggles is kept per
	/// pad.
	/// </summary>
	public PracticeModeSwitch[] switchList = new PracticeModeSwitch[] {
		new PracticeMode_KeeperOffHome(),
		new PracticeMode_KeeperOffAway(),
		new PracticeMode_ShortPasses(),
		new PracticeMode_ChainedPasses(),
		new PracticeMode_ScoreFromCentre(),
		new PracticeMode_ScoreLobFromCentre(),
		new PracticeMode_ScoreWithHeaderFromCross(),
		new PracticeMode_ScoreWithSlideFromCross(),
		new PracticeMode_SetKick(),
		new PracticeMode_SlowDribble(),
		new PracticeMode_Steal(),
		new PracticeMode_Slide(),
		new PracticeMode_Header(),
		new MatchDebug_EndHalf(),
		new MatchDebug_HomeGoal(),
		new MatchDebug_AwayGoal(),
		new MatchDebug_EndMatch(),
		new PracticeMode_Dribble(),
		new PracticeMode_CloseBallControl(),
		new PracticeMode_ShootHigh(),
		new PracticeMode_ShootLow(),
		new PracticeMode_Swerve(),
		new PracticeMode_TopSpin(),
		new MatchDebug_CompleteTutorials(),
		new TacticEditorMode_SelectArea(),
		new TacticEditor_Interpolation()
	};

	/// <summary>
	/// How long the ball must stay on the pad, in Platform.gameTime units, before the switch fires.
	/// </summary>
	public float activateTime = 1;
	public PracticeMode practiceMode;

	public Tutorial.Exercise exercise;
	
	/// <summary>
	/// The visibility that ShowAllPads restores; ShowOnlyExercisePads sets it.
	/// </summary>
	private bool active = true;
	/// <summary>
	/// The last score passed back by a switch, which UpdateTutorial reports.
	/// </summary>
	private int score = -1;

	[Space( 5 )]
	public bool debugOnly = false;
	bool completed;

	void HideAllPadsExceptOne( OnPitchOptions pad )
	{
		foreach( OnPitchOptions o in list )
		{
			if( o != pad )
				o.gameObject.SetActive( false );
		}
	}

	void HideAllPadsExceptOurs()
	{
		HideAllPadsExceptOne( this );
	}

	void ShowAllPads()
	{
		foreach( OnPitchOptions o in list )
			o.gameObject.SetActive( o.active );
	}

	public void ShowOnlyExercisePads( Tutorial.Exercise exercise )
	{
		// horrible shortcut to force out false readings from score tutorial
		if( exercise == Tutorial.Exercise.CloseBallControl )
		{
			score = 1;
			TutorialManager.@_.UpdateExerciseScore( Tutorial.Exercise.CloseBallControl, 1 );

			return;
		}

		List<OnPitchOptions> pads = GetExercisePads( exercise );

		// When no pad matches the exercise, visibility is left unchanged.
		if( pads != null && pads.Count > 0 )
		{
			foreach( OnPitchOptions pad in list )
			{
				bool containsPad = pads.Contains( pad );

				pad.active = containsPad;
				pad.gameObject.SetActive( containsPad );
			}
		}

		if ( exercise == Tutorial.Exercise.TargetArea )
		{
			OnPitchTutorial.@_.ShowPanels( true );
		}
	}

	// gets pads for the exercise
	static List<OnPitchOptions> _padsCache = new List<OnPitchOptions>();
	List<OnPitchOptions> GetExercisePads( Tutorial.Exercise exercise )
	{
		_padsCache.Clear();
		// FindAll keeps the order of the shared list, so the first match is the matching pad that
		// registered earliest.
		_padsCache = list.FindAll( pad => pad.exercise == exercise );
		return _padsCache;
	}

	// gets position of a pad for exercise
	public Vector3 GetExercisePadPosition( Tutorial.Exercise exercise )
	{
		List<OnPitchOptions> pads = GetExercisePads( exercise );

		if( pads != null && pads.Count > 0 )
		{
			// Returns a world position, not one mapped into game space. The result is Vector3.zero
			// when no pad matches.
			return pads[0].transform.position;
		}

		return Vector3.zero;
	}


	public void StepUpdateAll()
	{
		// Use a for loop instead of a foreach to prevent a list modification exception
		for( int i = 0; i < list.Count; i++ )
		{
			OnPitchOptions o = list[i];
			// Hidden pads are stepped too; their StepUpdate skips itself when the pad is not
			// active and enabled.
			o.StepUpdate();
		}
	}

	bool BallOnPod()
	{
		// The pad position is flattened with ZeroY before it is mapped, and being near is not
		// enough: the current possessor must also be touching the ball.
		var onpod = ( Ball.@_.pos - Global.@_.MapWorldToGameSpace( transform.position.ZeroY() ) ).magnitude < radius;
		var poss = Master.@_.currentPossessor != null && Master.@_.currentPossessor.touchingBall;
		return onpod && poss;
	}

	// registers score with tutorial manager if we have one
	void UpdateTutorial()
	{
		if( TutorialManager.@_ != null )
		{
			// Scores are reported only in a tutorial exercise. The end screen appears only when
			// UpdateExerciseScore returns true.
			if( Configuration.isTutorialExercise && TutorialManager.@_.UpdateExerciseScore( exercise, score ) )
			{
				// tutorial complete!
				GameHUD.@_.ShowEndTimeScreen( true, EndTimeScreen.MessageScreenTypes.tutorialResult );
			}
		}
	}
}
