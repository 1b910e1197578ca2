/*
 * Automates playback scrubbing and holds the game's pause state. AutomatedPlayControls runs at
 * playSpeedToStop until a target frame, then switches to playSpeed, and can stop after a set
 * number of frames, acting only through Frame.currentPlaySpeed and Pause. Pause keeps two
 * independent pairs of requested and applied state, one for the full pause and one for the running
 * pause used in netplay. Setters only record a request; Update applies it and runs the matching
 * begin or end handler.
 */
namespace Game
{
    /// <summary>
    /// Class controlling the autoscrubbing options for playback
    /// </summary>
    public static class AutomatedPlayControls
    {
        /// <summary>
        /// For the sake of user experience, we have to temporarily pause even in play mode
        /// </summary>
        private static bool pauseOnFrameOverride = false;

        private static int simpleFrameForwardLimit;
        #region fields
        private static bool frameReached;
        private static bool normalSpeedPointReached;
        #endregion

        // INITIALISATION

        public static void Initialise()
        {
            frameReached = false;
            normalSpeedPointReached = false;
            Frame.currentPlaySpeed = Configuration.playSpeedToStop;
        }

        /// <summary>
        /// Stores an absolute target, so at frame 100, RunFramesForward(5) stops at frame 105. The
        /// unpause is only requested and takes effect at the next Pause.Update.
        /// </summary>
        public static void RunFramesForward(int number)
        {
            simpleFrameForwardLimit = Frame.frameCount + number;
            
            Pause.SetPause(false);
        }
        public static void Update()
        {
            // A limit of 0 means none is set, so a target that works out to frame 0 is never acted
            // on.
            if (simpleFrameForwardLimit != 0 && Frame.frameCount >= simpleFrameForwardLimit)
            {
                Pause.SetImmediate(true);

                simpleFrameForwardLimit = 0;
            }  
            if (Configuration.windForward && !frameReached)
            {
                if (Frame.frameCount >= Configuration.framesToStep)
                {
                    frameReached = true;
                    if (Configuration.gamePauseOnFrame || pauseOnFrameOverride)
                    {
                        Pause.SetImmediate(true);
                        // The override is used up by a single pause.
                        pauseOnFrameOverride = false;
                    }
                    Frame.currentPlaySpeed = Configuration.playSpeed;
                }
                else if (!normalSpeedPointReached)
                {
                    // With framesToNormalSpeed 450 and framesToStep 500, frames 0 to 449 run at
                    // playSpeedToStop and frames from 450 at playSpeed, and at 500 the optional
                    // pause fires. A negative framesToNormalSpeed keeps the stop speed until
                    // framesToStep.
                    if (Configuration.framesToNormalSpeed >= 0 && Frame.frameCount >= Configuration.framesToNormalSpeed)
                    {
                        normalSpeedPointReached = true;
                        Frame.currentPlaySpeed = Configuration.playSpeed;
                    }
                    else
                        Frame.currentPlaySpeed = Configuration.playSpeedToStop;
                }
            }

        }
    }

	public static class Pause
	{
		static bool current;
		static bool request;

        static bool runningCurrent;
        static bool runningRequest;

        public static bool disablePauseScreen = false;

		public static bool pause
		{
			get { return current; }
		}

        public static bool runningPause
        {
            get { return runningCurrent; }
        }

		public static void SetPause(bool b)
		{
            request = b;
		}

        public static void SetRunningPause(bool b)
        {
            runningRequest = b;
        }

        public static void TogglePause()
        {
            // Flips relative to the applied state, not the pending request, so two calls before
            // Update still give a single toggle.
            request = !current;        
        }

		/// <summary>
		/// Records the request and applies it at once, so the begin and end handlers run inside
		/// this call.
		/// </summary>
		public static void SetImmediate(bool b)
		{
			SetPause(b);
			Update();
		}


        public static void SetRunningImmediate(bool b)
        {
            SetRunningPause(b);
            Update();
        }

        static void OnPauseBegin()
        {
            Global._.TurnLagReductionOnOff(false);
            GameHUD._.ShowHUD(false);
            if (!disablePauseScreen)
            {
                // The pause screen's callback only requests the unpause, which takes effect at the
                // next Update.
                GameHUD._.ShowPauseScreen(true, delegate() 
                {
                    SetPause(false);
                });
            }
        }

        static void OnPauseEnd()
        {
            Global._.TurnLagReductionOnOff(true);
            if(!disablePauseScreen)
                GameHUD._.ShowPauseScreen(false, null);
            GameHUD._.ShowHUD(true);
        }

        /// <summary>
        /// Unlike the full pause, this leaves lag reduction on, ignores disablePauseScreen and does
        /// not set Pause.pause.
        /// </summary>
        static void OnRunningPauseBegin()
        {
            GameHUD._.ShowHUD(false);
            GameHUD._.ShowPauseScreen(true, delegate()
            {
                SetRunningPause(false);
            });
        }

        static void OnRunningPauseEnd()
        {
            GameHUD._.ShowPauseScreen(false, null);
            GameHUD._.ShowHUD(true);
        }


		public static void Update()
		{
            // Running pause is applied before the full pause, so when both change in one call
            // their handlers run in that order.
            if (runningCurrent != runningRequest)
            {
                runningCurrent = runningRequest;
                if (runningCurrent)
                    OnRunningPauseBegin();
                else
                    OnRunningPauseEnd();
            }
			if (request != current)
			{
				current = request;
				if (current)
					OnPauseBegin();
				else
					OnPauseEnd();
			}
		}
	}
    public static class Debug
    {
        public static bool autoplayCheck = false;

        #region initialisation
        public static void Initialise()
        {
        }
#endregion
        
        
        public static void HideVectrosity()
        {
        }

        [System.Diagnostics.Conditional("FALSE")]
        public static void AutoPlayInEditorCheck()
        {
        }
    }

    public static class Replays
    {
        public static void PauseUpdate()
        {
        }
	}
}
