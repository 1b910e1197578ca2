/*
 * Owns one input manager per controller set up, and passes configuration, step updates and state
 * registration to each in list order, skipping null entries. ClearChannels must run first, since
 * it resets the turn-based channel and creates the list that SetUpController appends to.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = Torteren.NLogger;
using Torteren.CoreLTS.Serialisation;
using Torteren.Platform.Unity;
using Torteren.Base;

public static class InputSystem
    {
        public static List<InputManager> inputManagers;

        public static void ClearChannels()
        {
            TurnBasedInputChannel.Reset();
            inputManagers = new List<InputManager>();
        }

        /// <summary>
        /// Layers a recorder and a turn-based controller over the physical controller. A remote
        /// controller gets no physical device. The new turn-based player becomes the channel's
        /// remote or local player, so a later call of the same kind replaces it.
        /// </summary>
        public static InputManager SetUpController(int controllerIndex, InputManager.Config config, bool isRemote)
        {

            // three layers:  
            // physical controller
            // recorder
            // logic

            var controller = new InputController(UInput._, controllerIndex);
            var recorder = new ControllerRecorder();
            var turnBasedPlayer = TurnBasedInputChannel._.AddPlayer();
            if (isRemote)
            {
                TurnBasedInputChannel.remotePlayer = turnBasedPlayer;
            }
            else
            {
                TurnBasedInputChannel.localPlayer = turnBasedPlayer;
            }
            TurnBasedController turnBased = isRemote ? (TurnBasedController)new RemoteTurnBasedController(turnBasedPlayer) : new LocalTurnBasedController(turnBasedPlayer, controller);

            var manager = new InputManager(controller, recorder, turnBased);
            manager.SetConfig(config);
            // In the playback config the recorder replays; in any other config it records through
            // the manager's filter, which is read after SetConfig has run.
            if (recorder != null)
            {
                if (config == InputManager.Config.PlaybackFromRecorder)
                    recorder.Playback();
                else
                    recorder.Record(manager.recorderFilter);
            }

            inputManagers.Add(manager);
            return manager;
        }

        public static void SetConfig(InputManager.Config config)
        {
            for (int i = 0; i < inputManagers.Count; ++i)
            {
                var m = inputManagers[i];
                if (m == null)
                    continue;

                m.SetConfig(config);
            }
        }

        public static void StepUpdate()
        {
            for (int i = 0; i < inputManagers.Count; ++i)
            {
                var m = inputManagers[i];
                if (m == null)
                    continue;

                m.StepUpdate();
            }
        }

        public static void RegisterState()
        {
            for (int i = 0; i < inputManagers.Count; ++i)
            {
                var m = inputManagers[i];
                if (m == null)
                    continue;

                m.RegisterState();
            }
        }
    }
