/*
 * Registers the captains' settings with Configuration.Manager and turns the loaded configuration
 * into live input wiring. Init fills the parameter table once. Apply optionally deserialises,
 * applies the settings, then builds either live or playback controllers. Each setup path first
 * clears input channels, controllers and recorder channels, then creates one Game.Input per human
 * side from an InputSystem controller handle and registers that handle's recorder for the side.
 * ReconfigureControllersOnDisconnection rebuilds input for the local side alone after a netplay
 * connection drops.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class GameConfiguration
{
    public static bool Init()
    {
        // A non-null table means Init already ran, so later calls register nothing and still
        // return true.
        if (Configuration.Manager.configData != null)
            return true;
        Debug.Log("$CYAN configData set");
        Configuration.Manager.configData = new Dictionary<string, Configuration.Manager.Parameter>();
        Configuration.Manager.RegisterOther();

        // Each parameter has a default, a setter that parses the stored string, and a getter that
        // reports the live value, or **Unavailable** while that captain is null. bool.Parse
        // accepts only true or false, in any case, and int.Parse accepts only an integer; anything
        // else throws.
        Configuration.Manager.AddParameter("Game.Captain.home.isHuman", true, true, value =>
        {
            Game.Captain.home.isHuman = bool.Parse(value);
        }, () =>
            Game.Captain.home != null
            ? (object)Game.Captain.home.isHuman
            : "**Unavailable**"
        );
        Configuration.Manager.AddParameter("Game.Captain.home.controller", 0, true, value =>
        {
            Game.Captain.home.controller = int.Parse(value);
        }, () =>
                Game.Captain.home != null
            ? (object)Game.Captain.home.controller
            : "**Unavailable**"
        );
        Configuration.Manager.AddParameter("Game.Captain.home.noPlayers", false, true, value => { Game.Captain.home.noPlayers = bool.Parse(value); }, () => Game.Captain.home != null ? (object)Game.Captain.home.noPlayers : "**Unavailable**");
        Configuration.Manager.AddParameter("Game.Captain.home.playUpwards", true, true, value => { Game.Captain.home.playUpwards = bool.Parse(value); }, () => Game.Captain.home != null ? (object)Game.Captain.home.playUpwards : "**Unavailable**");
        // Away defaults to not human on controller 1, with noPlayers set and playUpwards off; home
        // defaults to human on controller 0 with playUpwards on.
        Configuration.Manager.AddParameter("Game.Captain.away.isHuman", false, true, value => { Game.Captain.away.isHuman = bool.Parse(value); }, () => Game.Captain.away != null ? (object)Game.Captain.away.isHuman : "**Unavailable**");
        Configuration.Manager.AddParameter("Game.Captain.away.controller", 1, true, value => { Game.Captain.away.controller = int.Parse(value); }, () => Game.Captain.away != null ? (object)Game.Captain.away.controller : "**Unavailable**");
        Configuration.Manager.AddParameter("Game.Captain.away.noPlayers", true, true, value => { Game.Captain.away.noPlayers = bool.Parse(value); }, () => Game.Captain.away != null ? (object)Game.Captain.away.noPlayers : "**Unavailable**");
        Configuration.Manager.AddParameter("Game.Captain.away.playUpwards", false, true, value => { Game.Captain.away.playUpwards = bool.Parse(value); }, () => Game.Captain.away != null ? (object)Game.Captain.away.playUpwards : "**Unavailable**");

        return true;
    }

    public static void Apply(bool deserialise = true)
    {
        // Passing false skips reading and applies whatever data the manager already holds.
        if (deserialise)
            Configuration.Manager.Deserialise();
        // Taken from the raw data before ApplyDeserialisedSettings, while the final branch reads
        // Configuration.playback after it.
        Configuration.Manager.startedAsPlayback = Configuration.Manager.Data.playback;
        if (Configuration.Manager.Data.playback)
        {
        }
        else if (Configuration.Manager.Data.netPlay)
        {
            TurnBasedInputChannel.Reset();
        }

        Configuration.Manager.ApplyDeserialisedSettings();

        if (Configuration.playback)
            ConfigurePlayback();
        else
            ConfigureControllers();
    }

    private static void ConfigureControllers()
    {
        InputSystem.ClearChannels();
        Game.Input.ClearControllers();
        RecorderManager.ClearChannelsForRecording();
        if (!Configuration.netPlay)
        {
            // Counts the human sides so the check below asks for that many connected devices: two
            // human sides need 2, one needs 1.
            int myControllers = 0;
            if (Game.Captain.home.isHuman || Game.Captain.away.isHuman)
            {
                // Non-network game
                // Set up home captain's controller
                if (Game.Captain.home.isHuman)
                {
                    var handle = InputSystem.SetUpController(Game.Captain.home.controller, InputManager.Config.Normal, false);
                    Game.Captain.home.input = new Game.Input(handle.gameFilter);
                    RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.home.controller, Bridge.Side.HOME);
                    myControllers++;
                }

                //Set up away controller
                if (Game.Captain.away.isHuman)
                {
                    var handle = InputSystem.SetUpController(Game.Captain.away.controller, InputManager.Config.Normal, false);
                    Game.Captain.away.input = new Game.Input(handle.gameFilter);
                    RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.away.controller, Bridge.Side.AWAY);
                    myControllers++;
                }
            }
            else
            {
                //Demo mode 
                //Set up home captain's controller
                var handle = InputSystem.SetUpController(0, InputManager.Config.Normal, false);

                // With neither side human, home is driven from controller 0 with no recorder
                // channel, and myControllers stays 0, so the device check cannot fail.
                Game.Captain.home.input = new Game.Input(handle.gameFilter);
            }
            if (UInput.numberOfConnectedControllers < myControllers)
            {
                Logging.ErrorMessage("ERROR: You need at least " + myControllers + " controller(s) connected", true);
            }
        }
        else // Network game
        {
            int myControllers = 0;
            // Set up home captain's controller
            if (Game.Captain.home.isHuman)
            {
                // The last argument is true for the side that is not local: home gets !homeIsLocal
                // and away gets homeIsLocal, so exactly one of the two is flagged. Netplay uses
                // the Recording config where local games use Normal.
                var handle = InputSystem.SetUpController(Game.Captain.home.controller, InputManager.Config.Recording, !Configuration.homeIsLocal);
                Game.Captain.home.input = new Game.Input(handle.gameFilter);
                RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.home.controller, Bridge.Side.HOME);
            }

            //Set up away controller
            if (Game.Captain.away.isHuman)
            {
                var handle = InputSystem.SetUpController(Game.Captain.away.controller, InputManager.Config.Recording, Configuration.homeIsLocal);
                Game.Captain.away.input = new Game.Input(handle.gameFilter);
                RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.away.controller, Bridge.Side.AWAY);
                myControllers++;
            }
        }
        // What playback reads back after the human sides' input: the ball and the game events.
        RecorderManager.AddTelemetrySource("Ball", new GameTelemetryRecorder.Ball(Game.Ball._));
        RecorderManager.AddTelemetrySource("GameEvents", new TelemetryRecorder.GameEvents());
    }

    private static void ConfigurePlayback()
    {
        InputSystem.ClearChannels();
        Game.Input.ClearControllers();
        RecorderManager.ClearChannelsForPlayback();
        // Set up home captain's controller
        if (Game.Captain.home.isHuman)
        {
            // Playback uses the same side flags as netplay, with the Playback config, and still
            // registers a recorder channel for each side.
            var handle = InputSystem.SetUpController(Game.Captain.home.controller, InputManager.Config.Playback, !Configuration.homeIsLocal);
            Game.Captain.home.input = new Game.Input(handle.gameFilter);
            RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.home.controller, Bridge.Side.HOME);
        }

        //Set up away controller
        if (Game.Captain.away.isHuman)
        {
            var handle = InputSystem.SetUpController(Game.Captain.away.controller, InputManager.Config.Playback, Configuration.homeIsLocal);
            Game.Captain.away.input = new Game.Input(handle.gameFilter);
            RecorderManager.AddRecordInputChannel(handle.recorder, Game.Captain.away.controller, Bridge.Side.AWAY);
        }
        // Replay-specific telemetry
        RecorderManager.AddTelemetrySource("Ball", new GameTelemetryRecorder.Ball(Game.Ball._));
        RecorderManager.AddTelemetrySource("GameEvents", new TelemetryRecorder.GameEvents());
        // The source is rewound and copied into a fresh MemoryStream, so the copy holds the whole
        // recording. Disposing the BinaryReader then closes only the copy and leaves
        // recordingStream open.
        if (RecorderManager.recordingStream != null)
        {
            RecorderManager.recordingStream.Position = 0;
            MemoryStream s = new MemoryStream();
            StreamExtensions.CopyTo(RecorderManager.recordingStream, s);
            s.Position = 0;
            using (BinaryReader br = new BinaryReader(s))
            {
                RecorderManager.LoadRecording(br);
            }
        }
        else
        {
            // With no in-memory recording, playback loads from the configured file.
            RecorderManager.LoadRecording(Configuration.playbackFile);
        }
    }

    public static void SetReplayConfiguration()
    {
        Configuration.Manager.startedAsPlayback = Configuration.Manager.Data.playback;
        // Only in playback, this reads the configuration stored with the recording: from the
        // in-memory stream rewound to its start if there is one, otherwise from playbackFile.
        if (Configuration.Manager.Data.playback)
        {
            if (RecorderManager.recordingStream != null)
            {
                RecorderManager.recordingStream.Position = 0;
                Configuration.Manager.Deserialise(RecorderManager.recordingStream);
            }
            else
                RecorderManager.LoadRecordingConfiguration(Configuration.Manager.Data.playbackFile);
        }
    }

    /// <summary>
    /// One central location for getting this done when necessary.
    /// NOTE: This is done BEFORE the "local" flags in captains are updated.
    /// </summary>
    public static void ReconfigureControllersOnDisconnection()
    {
        // Recording channels are cleared here and none are added back, so only the local
        // controller and a dummy remain.
        InputSystem.ClearChannels();
        Game.Input.ClearControllers();
        RecorderManager.ClearChannelsForRecording();

        //Restart my local controller.
        //First, figure out which side I was running before the disconnection.
        if (Configuration.isHost)
        {
            // The host keeps home on its own controller with the Normal config and gives away a
            // DummyController; a client does the reverse.
            var handle = InputSystem.SetUpController(Game.Captain.home.controller, InputManager.Config.Normal, false);
            Game.Captain.home.input = new Game.Input(handle.gameFilter);
            Game.Captain.away.input = new Game.Input(new DummyController());

        }
        else
        {
            Game.Captain.home.input = new Game.Input(new DummyController());
            var handle = InputSystem.SetUpController(Game.Captain.away.controller, InputManager.Config.Normal, false);
            Game.Captain.away.input = new Game.Input(handle.gameFilter);
        }
        // Only one device is required now, since only one side has a real controller.
        if (UInput.numberOfConnectedControllers < 1)
        {
            Logging.ErrorMessage("ERROR: You need at least " + 1 + " controller(s) connected", true);
        }

    }
}
