/*
 * Turns one IController's raw readings into per-step stick and button state, and answers gameplay
 * queries about it. Each Input adds itself to the static controllers list when it is built.
 * StepUpdateAll calls StepUpdate on each one, which runs every registered ButtonHistory and then
 * processes stick 0 in three phases: Pre calibrates the reading, Start derives direction,
 * smoothing, angle and history and records shoot requests, and End saves the direction for the
 * next step. The Check* queries then compare Platform.gameTime stamps such as lastShootRequest,
 * lastShoot, lastTackle, lastVolley and lastTrap, so that each request is acted on at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
	public class Input : ProcThread
	{
		/// <summary>
		/// Taken from a static counter with pre-increment, so the first instance gets 1;
		/// ClearControllers does not reset the counter.
		/// </summary>
		public int instanceID;
		static int instanceIDCount=0;

		/// <summary>
		/// Per-stick state: pre is the reading being calibrated, dir is this step's direction, dir_
		/// is the previous step's dir, and smoothed is the moving average of dir.
		/// </summary>
		public class Stick
		{
			public MovingAverage_Vec3_Polar movingAverage;
			public Queue<Vector3> history = new Queue<Vector3>();
			public Vector3 pre;
			public Vector3 dir;
			public Vector3 dir_;
			public Vector3 smoothed;
			public float angularVelocity;
			public float angle;

			public Vector3 zero;
			/// <summary>
			/// Cloned so that each stick keeps its own running average of its rest offset.
			/// </summary>
			public MovingAverage_Vec3 zeroPointAverage = Tunables._.input.zeroPointAverage.Clone();
		}

		public Input.Stick[] stick;
		/// <summary>
		/// Every constructed Input is added here, and StepUpdateAll walks it in construction order.
		/// </summary>
		static public List<Input> controllers = new List<Input>();
		IController controller;
		/// <summary>
		/// Indexed by (int)InputActions; only actions passed to AddButton have a slot, and every
		/// other entry is null.
		/// </summary>
		public ButtonHistory[] buttons;
		public ButtonHistory Button(InputActions buttonAction)
		{
			return buttons[(int)buttonAction];
		}
		public float lastTrap;
		public float lastTackle;
		public float lastVolley;
		/// <summary>
		/// Starting at -1 lets a first tap stamped at time 0 or later compare as newer.
		/// </summary>
		public float lastShoot = -1;
		public float lastTapRequest = -1;
		/// <summary>
		/// Stamped when CheckPass succeeds, so one lastPassRequest yields one pass.
		/// </summary>
		float lastPassTriggered;
		public float lastShootRequest;
		public float lastPassRequest;
		public Vector3 shootDirection;
		public bool shootAftertouchDisabled;
		public int shootStick;
		public static bool playback;
		public static string playbackFile;
		public bool block;

		public Input(IController controller)
		{
			instanceID = ++instanceIDCount;
			this.controller = controller;
			// Stick
			// ----
			stick = new Input.Stick[2];
			for (int i=0;i<2;i++)
				stick[i] = new Input.Stick();
			// Cloned so that instances do not share averaging state.
			stick[0].movingAverage = Tunables._.input.stick0MovingAverage.Clone();
			stick[1].movingAverage = Tunables._.input.stick1MovingAverage.Clone();
			// Button
			// ------
			AddButton(InputActions.TRAP);
			// Only buttons flagged activeInPause are executed by PauseUpdate.
			AddButton(InputActions.PAUSE,activeInPause:true);
			AddButton(InputActions.E_S,activeInPause:true);
			AddButton(InputActions.QUIT,activeInPause:true);

			AddButton(InputActions.CHANGE_CONTROLLER_LAYOUT_RIGHT_HANDED,activeInPause:false);
			AddButton(InputActions.CHANGE_CONTROLLER_LAYOUT_LEFT_HANDED,activeInPause:false);
			AddButton(InputActions.SET_PLAY_CHANGE_TO_NEXT_TACTIC, activeInPause:false);
			AddButton(InputActions.SET_PLAY_CHANGE_TO_PREVIOUS_TACTIC, activeInPause:false);
			AddButton(InputActions.OFFERS_MADE_TO_FRIENDLY, activeInPause:false);
			AddButton(InputActions.SET_PLAY_CANCEL, activeInPause:false);

			controllers.Add(this);
		}

		public static void StepUpdateAll()
		{
			int i;

			for (i=0;i<controllers.Count;i++)
			{
				controllers[i].StepUpdate();
			}
		}
		public static void ClearControllers()
		{
			// Replaces the list rather than emptying it; Input objects still referenced elsewhere
			// keep working but are no longer stepped.
			controllers = new List<Input>();
		}

		public ButtonHistory AddButton(InputActions buttonAction,bool activeInPause = false)
		{
			// Allocated lazily with 20 slots, so (int)buttonAction must be below 20. Adding the
			// same action twice replaces its history.
			if (buttons==null)
				buttons = new ButtonHistory[20];
			return buttons[(int)buttonAction] = new ButtonHistory(buttonAction,controller,activeInPause);
		}

		public void StepUpdate()
		{
			// block processing is necessary for when a quicksave is loaded
			if (block)
			{
				if (controller.GetButton(InputActions.TRAP))
					return;
				else
				{
					buttons[(int)InputActions.TRAP].Reset();
					block = false;
				}
			}

			// Buttons run before stick processing so that CheckShootProcessing, called from
			// InputProcessingStart, sees this step's TRAP state.
			for (int i=0;i<buttons.Length;i++)
			{
				var b = buttons[i];
				if (b!= null)
					b.Exec();
			}
						
			InputProcessingPre();
			InputProcessingStart();
			InputProcessingEnd();
		}

		public void PauseUpdate()
		{
			for (int i=0;i<buttons.Length;i++)
			{
				var b = buttons[i];
				if (b!= null)
				{
					if (b.activeInPause)
						b.Exec();
				}
			}	
		}

		public static bool CheckDeadzone(Stick s)
		{
			// Called from DeadZoneProcessing before pre is rewritten, so it tests the raw
			// magnitude.
			return s.pre.magnitude < Tunables._.input.deadZone;
		}

		void DeadZoneProcessing(Stick s)
		{
			if (CheckDeadzone(s))
			{
				// The rest offset is averaged only from readings inside the dead zone, so it
				// tracks drift while the stick is at rest.
				s.zero = s.zeroPointAverage.Next(s.pre);
			}
		}

		void InputProcessingPre(int index)
		{
			float f = 1;
			// The average is advanced here with the raw reading and again in InputProcessingStart
			// with dir, so it steps twice per update.
			stick[index].movingAverage.Next(stick[index].pre);

			DeadZoneProcessing(stick[index]);

			// Subtracts the rest offset, then scales by 1+|zero|. Example: zero (0.05,0,0) and raw
			// (1,0,0) give 0.95*1.05 = 0.9975. Since f is 1, the next line only clamps.
			stick[index].pre = (stick[index].pre - stick[index].zero)*(1+stick[index].zero.magnitude);
			stick[index].pre = ExtensionMethods.Clamp(stick[index].pre*f,1);

		}

		void InputProcessingPre()
		{
			stick[0].pre = controller.GetStick (InputActions.GET_STICK0);
			InputProcessingPre(0);
		}

		public bool CheckPause()
		{
			return Button(InputActions.PAUSE).CheckPressed();
		}
		public bool CheckQuit()
		{
			return Button(InputActions.QUIT).CheckHold(0.3f);
		}
		public bool CheckGUISubmit()
		{
			return Button(InputActions.E_S).CheckPressed();
		}
		/// <summary>
		/// Same test as CheckTrap: stamping lastTrap invalidates shoot requests made before it
		/// unless CheckShoot is called with ignoreTrap.
		/// </summary>
		public bool CheckTrapOnTouch()
		{
			if (Button(InputActions.TRAP).CheckDown())
			{
				lastTrap = Platform.gameTime;
				return true;
			}
			return false;
		}
		public bool CheckTrapEnd()
		{
			// True on every step that TRAP is not down, not only on release.
			if (!Button(InputActions.TRAP).CheckDown())
			{
				return true;
			}
			return false;
		}
		public bool CheckTrap()
		{
			if (Button(InputActions.TRAP).CheckDown())
			{
				lastTrap = Platform.gameTime;
				return true;
			}
			return false;
		}
		public float CheckKickFromTrap()
		{
			float trapkick;
			// Does not record lastTapRequest, so the same tap can be reported again. The result is
			// the CheckTap output divided by the 0.2 s window: an output of 0.1 returns 0.5. It
			// returns -1 if stick 0 is not near neutral.
			float t = Button(InputActions.TRAP).CheckTap(0.2f, out trapkick, false);
			if (t > lastTapRequest && t > lastShoot)
			{
				if (stick[0].dir.magnitude<0.1f)
					return trapkick/0.2f;
				else
					return -1;
			}
			return -1;
		}		
		public bool CheckSlideBreak()
		{
			return Button(InputActions.TRAP).CheckDown();
		}
		public bool CheckTackle()
		{
			if (Button(InputActions.TRAP).CheckPressed())
			{
				// lastTackle invalidates earlier shoot requests in CheckShoot.
				lastTackle = Platform.gameTime;
				return true;
			}
			return false;
		}
		public bool CheckSlide()
		{
			float t = Button(InputActions.TRAP).CheckTap(0.2f);
			if (t > lastTapRequest && t > lastShoot)
			{
				// Recording t means a later call does not return the same tap again; stamping
				// lastVolley also cancels older shoot requests.
				lastTapRequest = t;
				lastVolley = Platform.gameTime;
				return true;
			}
			return false;
		}
		public bool CheckCancelAutoIntercept()
		{
			return Button(InputActions.TRAP).CheckHold(0.4f);
		}
		public bool CheckVolley()
		{
			float t = Button(InputActions.TRAP).CheckTap(0.2f);
			// Only requires the tap to be newer than lastShoot and records nothing, so repeated
			// calls can return true for one tap.
			if (t > lastShoot && t > lastShoot)
			{
				lastVolley = Platform.gameTime;
				return true;
			}
			return false;
		}
		public void CheckShootProcessing()
		{
			// Stick 1 has priority over stick 0. The chosen vector is stored as the shoot
			// direction, and a magnitude below 0.5 disables aftertouch. Example: stick 1 smoothed
			// at magnitude 0.3 gives shootStick 1 with aftertouch disabled. If neither stick
			// passes 0.1, no request is recorded.
			if (Button(InputActions.TRAP).CheckPressed())
			{
				if (stick[1].smoothed.magnitude > 0.1f)
				{
					lastShootRequest = Platform.gameTime;
					shootDirection = stick[1].smoothed;
					shootAftertouchDisabled = stick[1].smoothed.magnitude < 0.5f;
					shootStick = 1;
				}
				else if (stick[0].dir.magnitude > 0.1f)
				{
					lastShootRequest = Platform.gameTime;
					shootDirection = stick[0].dir;
					shootAftertouchDisabled = stick[0].dir.magnitude < 0.5f;
					shootStick = 0;
				}
			}
		}
		public bool CheckShootPending()
		{
			// Pending means made within the last 0.4 s and not yet consumed by CheckShoot.
			return (Platform.gameTime-lastShootRequest < 0.4f) && (lastShootRequest>lastShoot);
		}
		public bool CheckShoot(out Vector3 v,bool ignoreTrap=false)
		{
			// A stick 0 direction under 0.01 fails at once, whatever request is pending.
			v = stick[0].dir;
			if (v.magnitude < 0.01f)
			{
				v = Vector3.zero;
				return false;
			}
			// The request must be under 0.6 s old and newer than the last shoot, tackle, volley
			// and, unless ignoreTrap is set, trap.
			bool b = (Platform.gameTime-lastShootRequest < 0.6f) && (lastShootRequest>lastShoot) && (lastShootRequest>lastTackle) 
					&& (lastShootRequest>lastVolley)  && (lastShootRequest > lastTrap || ignoreTrap );
			float kick;
			// Once more than about one 60 Hz frame has passed, a completed TRAP tap within 0.2 s
			// is also required. Example: request at 10.00 and now 10.30 with no tap gives false.
			if (b && ((Platform.gameTime-lastShootRequest) > 0.016666666f) && (Button(InputActions.TRAP).CheckTap(0.2f,out kick,false) < 0))
			{
				b = false;
			}
			if (b)
			{
				// Returns the direction stored at request time, not the current stick, and
				// stamping lastShoot consumes the request.
				v = shootDirection;
				lastShoot = Platform.gameTime;
			}
			else
			{
				v  = Vector3.zero;
			}
			return b;
		}
		public bool CheckShoot()
		{
			Vector3 v;
			return CheckShoot(out v,false);
		}

		public bool CheckPass(out Vector3 v)
		{
			bool b = (Platform.gameTime-lastPassRequest<0.5f) && (lastPassRequest>lastPassTriggered);
			if (b)
			{
				v = shootDirection;
				// Falls back to stick 0 when the stored direction is under 0.2. Even if the
				// fallback is too short, lastPassTriggered is still stamped, so the request is
				// consumed.
				if (v.magnitude<0.2f)
				{
					v = stick[0].dir;
					if (v.magnitude<0.1f)
						b = false;
				}
				lastPassTriggered = Platform.gameTime;
			}	
			else
			{
				v  = Vector3.zero;
			}
			return b;
		}

		// special input methods
		// ---------------------

		public bool CheckSetPlayExecute()
		{
			// A non-negative CheckTap result means a tap within the 0.3 s window.
			return Button(InputActions.TRAP).CheckTap(0.3f)>=0;
		}
		public bool CheckPenaltyKick()
		{
			return Button(InputActions.TRAP).CheckPressed();
		}
		public bool CheckChangeToNextTactic()
		{
			return Button(InputActions.SET_PLAY_CHANGE_TO_NEXT_TACTIC).CheckPressed();
		}
		public bool CheckChangeToPreviousTactic()
		{
			return Button(InputActions.SET_PLAY_CHANGE_TO_PREVIOUS_TACTIC).CheckPressed();		
		}
		public bool CheckOfferFriendly()
		{
			return Button(InputActions.OFFERS_MADE_TO_FRIENDLY).CheckPressed(); 
		}
		public bool CheckChangeControllerLayout(out UInput.ControllerLayout wantedLayout)
		{
			// Set before the early return, so callers get Lefty even when the result is false.
			wantedLayout = UInput.ControllerLayout.Lefty;
   
			if (!SessionData.controllerHandinessSwitchAllowed)
				return false;

			bool holdright = Button(InputActions.CHANGE_CONTROLLER_LAYOUT_RIGHT_HANDED).CheckHold(2); 
			bool holdleft = Button(InputActions.CHANGE_CONTROLLER_LAYOUT_LEFT_HANDED).CheckHold(2);

			// Needs exactly one of the two buttons held for 2 s; holding both returns false.
			if (holdright ^ holdleft) // only one of them pressed (no chord)
			{
				wantedLayout = holdright ? UInput.ControllerLayout.RightyNoStrafe : UInput.ControllerLayout.Lefty;
				return true;
			}
			return false;
		}
		public bool CheckDebugSequence()
		{
			return Button(InputActions.PAUSE).CheckHold(3f); 
		}
		

		// --------------------

		void InputProcessingStart(int index)
		{
			stick[index].dir = stick[index].pre;
			stick[index].smoothed = stick[index].movingAverage.Next(stick[index].dir);
			// Atan2(x, y) in degrees measures from +y toward +x: (0,1,0) gives 0 and (1,0,0) gives
			// 90.
			stick[index].angle = Mathf.Atan2(stick[index].dir.x,stick[index].dir.y)*Mathf.Rad2Deg;
			// The unsigned angle in degrees (0 to 180) between the previous and current direction.
			// It is forced to 0 when either vector is under 0.1, where tiny vectors would give
			// large angles.
			if (stick[index].dir_.magnitude > 0.1f && stick[index].dir.magnitude > 0.1f)
				stick[index].angularVelocity = Vector3.Angle(stick[index].dir_,stick[index].dir);
			else
				stick[index].angularVelocity = 0;
			stick[index].history.Enqueue(stick[index].dir);
			// Keeps at most twice aftertouchFrames entries by dropping the oldest.
			if (stick[index].history.Count > Tunables._.player.aftertouchFrames*2)
				stick[index].history.Dequeue();
		}

		void InputProcessingStart()
		{
			InputProcessingStart(0);
			// Runs after the stick update so that a request uses this step's dir.
			CheckShootProcessing();
		}

		void InputProcessingEnd(int index)
		{
			// Saved last, so the next step's angularVelocity compares against this step's
			// direction.
			stick[index].dir_ = stick[index].dir;
		}
		void InputProcessingEnd()
		{
			InputProcessingEnd(0);
		}
	}

}
