/*
 * Exposes the engine-wide global Frame counters and flags inside the Game namespace, adds a
 * play-speed override, and handles pause input on each vsync. Property reads and writes go
 * straight through to the global class, while remoteFrameCount and syncFrameCount are stored only
 * here. EveryVSync only queues pause requests from the controllers, then calls Pause.Update once,
 * which is where a change takes effect.
 */
namespace Game
{
	public static class Frame
	{
        public static int frameCount
        {
            get { return global::Frame.frameCount; }
            set { global::Frame.frameCount = value; }        
        }
        public static int renderCount
        {
            get { return global::Frame.renderCount; }
            set { global::Frame.renderCount = value; }
        }
        public static bool errorLock
        {
            get { return global::Frame.errorLock; }
            set { global::Frame.errorLock = value; }
        }
        public static bool skipUpdate
        {
            get { return global::Frame.skipUpdate; }
            set { global::Frame.skipUpdate = value; }
        }
        public static float frameTimeRemainder
        {
            get { return global::Frame.frameTimeRemainder; }
            set { global::Frame.frameTimeRemainder = value; }
        }
        public static int remoteFrameCount;

        public static int syncFrameCount;

        /// <summary>
        /// A non-negative speedOverride wins, so with speedOverride 0.5 the getter returns 0.5
        /// whatever the global speed is. The setter still writes the global value, which applies
        /// again once the override is set back below zero.
        /// </summary>
        public static float currentPlaySpeed
        {
            get
            {
                if (speedOverride >= 0)
                    return speedOverride;
                return global::Frame.currentPlaySpeed;
            }
            set { global::Frame.currentPlaySpeed = value; }
        }

        /// <summary>
        /// -1 means no override; any value of 0 or more, including 0, replaces the play speed.
        /// </summary>
        public static float speedOverride = -1f;
        
        public static void Execute()
        {
        }
        /// <summary>
        /// Acts only while paused, so captain, camera and HUD keep getting a step with the game
        /// frozen; FastHud is stepped only when an instance exists.
        /// </summary>
        public static void PauseUpdate1()
        {
            if (Pause.pause)
            {
                UCaptain.PauseUpdate();
                Camera._.StepUpdate();
                GameHUD._.StepUpdate();
                if (FastHud._ != null)
                    FastHud._.StepUpdate();
            }
        }
        public static void EveryVSync()
        {
            // TogglePause sets the request from the applied state, so if two controllers press
            // pause in the same vsync, both set the same value and the game toggles once.
            for (int i = 0; i < Input.controllers.Count; i++)
            {
                var controller = Input.controllers[i];
                if (Pause.pause)
                {
                    if (controller.CheckPause())
                        Pause.TogglePause();
                    controller.PauseUpdate();
                }
                else if (!Global._.GUIMode && !Configuration.netPlay)
                {
                    if (controller.CheckPause())
                    {
                        if (Configuration.isTutorialExercise)
                        {
                            GameHUD._.ShowEndTimeScreen(true, EndTimeScreen.MessageScreenTypes.tutorialSkill, () => { });
                             controller.PauseUpdate();
                        }
                        else
                        {
                            Pause.TogglePause();
                            controller.PauseUpdate();
                        }
                    }
                }
                else
                    if (!Global._.GUIMode && Configuration.netPlay)
                        if (controller.CheckPause())
                        {
                            if (Pause.runningPause)
                                Pause.SetRunningPause(false);
                            else
                                Pause.SetRunningPause(true);
                        }
                
            }
            Pause.Update();
        }
    }
}
