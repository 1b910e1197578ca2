/*
 * Holds the program's settings in two layers: a dictionary of named Parameter entries whose values
 * are kept as strings, and typed static properties on Configuration whose setters are private.
 * Registering a parameter supplies a default plus a set delegate, which parses a string into the
 * matching live property, and a get delegate, which reads the live property back. Loading reads
 * tab-separated key and value strings from a binary file into the stored strings only, so
 * ApplyDeserialisedSettings must run afterwards to push them through the set delegates into the
 * live properties. Saving writes the stored strings, sorted by key and ended by an END marker, to
 * a binary file and a readable text copy. The nested Data and Game classes read and write the
 * stored strings directly, parsing on each get, and never touch the live properties.
 */
using System;
using System.Collections.Generic;

using System.IO;

using System.Linq;

/// <summary>
/// All members are static, so there is one process-wide configuration shared by every caller.
/// </summary>
public static class Configuration
{
    /// <summary>
    /// Compile-time constant, so its value is copied into each caller when that caller is compiled;
    /// callers in other assemblies keep the old value until they are rebuilt.
    /// </summary>
    public const int MAXRECORDFRAMES = 108000;

    /// <summary>
    /// Owns the parameter registry and its persistence. configData must be created before
    /// AddParameter or any lookup runs, because every method here dereferences it without a null
    /// check.
    /// </summary>
    public static class Manager
    {
        /// <summary>
        /// One registered setting: the stored string, the default it resets to, and the delegates
        /// that move a value between that string and the live property.
        /// </summary>
        public class Parameter
        {
            /// <summary>
            /// Receives the stored string form; the registered handlers parse it and assign the
            /// live property, so text that does not parse makes the handler throw.
            /// </summary>
            public delegate void SetDelegate(string value);

            /// <summary>
            /// Returns the live property boxed as object, which is what GetValue hands back, rather
            /// than the stored string.
            /// </summary>
            public delegate object GetDelegate();

            /// <summary>
            /// The dictionary key this entry is registered under, such as "Configuration.seed".
            /// </summary>
            public string name;

            /// <summary>
            /// The stored string form. Serialise writes it, Deserialise overwrites it and the Data
            /// and Game accessors parse it on each read; changing it leaves the live property alone
            /// until set is invoked.
            /// </summary>
            public string val;

            public SetDelegate set;

            public GetDelegate get;

            /// <summary>
            /// When true the entry is included by Serialise with playbackOnly set; RegisterOther
            /// marks seven entries this way: version, netPlay, seed, homeTeam, awayTeam,
            /// KeeperLevel and AILevel.
            /// </summary>
            public bool playbackSetting;

            /// <summary>
            /// Kept as the original object so Reset can rebuild the string from its ToString each
            /// time.
            /// </summary>
            public object defaultVal;

            /// <summary>
            /// A null default yields an empty string rather than a null val, so freshly registered
            /// entries always have text for Serialise to write. Example: default 9999 becomes
            /// "9999" and default false becomes "False".
            /// </summary>
            public Parameter(string name, object def, bool playbackSetting, SetDelegate set, GetDelegate get)
            {
                defaultVal = def;
                val = def == null ? string.Empty : def.ToString();
                this.name = name;
                this.set = set;
                this.get = get;
                this.playbackSetting = playbackSetting;
            }

            /// <summary>
            /// Restores only the stored string; the live property keeps its current value until the
            /// set delegate runs again, for example through ApplyDeserialisedSettings.
            /// </summary>
            public void Reset()
            {
                val = defaultVal == null ? string.Empty : defaultVal.ToString();
            }
        }

        /// <summary>
        /// Typed views over the stored strings. Each getter goes through Get, which throws
        /// SystemException for an unregistered key, and parses the string on every read; each
        /// setter writes through the dictionary indexer, which throws KeyNotFoundException instead.
        /// Setting a value here changes what Serialise will save but leaves the live Configuration
        /// property untouched.
        /// </summary>
        public class Data
        {
            public static string version
            {
                get => Manager.Get("Configuration.version");
                set => Manager.configData["Configuration.version"].val = value.ToString();
            }

            public static bool disableLogMessages
            {
                // bool.Parse accepts "True" or "False" in any letter case, matching what
                // bool.ToString wrote; any other text, including an empty string, throws
                // FormatException.
                get => bool.Parse(Manager.Get("Configuration.disableLogMessages"));
                set => Manager.configData["Configuration.disableLogMessages"].val = value.ToString();
            }

            public static bool showGCA
            {
                get => bool.Parse(Manager.Get("Configuration.showGCA"));
                set => Manager.configData["Configuration.showGCA"].val = value.ToString();
            }

            public static bool windForward
            {
                get => bool.Parse(Manager.Get("Configuration.windForward"));
                set => Manager.configData["Configuration.windForward"].val = value.ToString();
            }

            public static bool playback
            {
                get => bool.Parse(Manager.Get("Configuration.playback"));
                set => Manager.configData["Configuration.playback"].val = value.ToString();
            }

            public static string playbackFile
            {
                get => Manager.Get("Configuration.playbackFile");
                set => Manager.configData["Configuration.playbackFile"].val = value.ToString();
            }

            /// <summary>
            /// float.Parse and float.ToString both follow the current culture, so a value must be
            /// read back under the same decimal separator it was written with; the registered
            /// default 1 is stored as "1" and reads back as 1.0f.
            /// </summary>
            public static float playSpeed
            {
                get => float.Parse(Manager.Get("Configuration.playSpeed"));
                set => Manager.configData["Configuration.playSpeed"].val = value.ToString();
            }

            public static bool gamePauseOnFrame
            {
                get => bool.Parse(Manager.Get("Configuration.gamePauseOnFrame"));
                set => Manager.configData["Configuration.gamePauseOnFrame"].val = value.ToString();
            }

            public static bool editorPauseOnFrame
            {
                get => bool.Parse(Manager.Get("Configuration.editorPauseOnFrame"));
                set => Manager.configData["Configuration.editorPauseOnFrame"].val = value.ToString();
            }

            public static bool startDebuggerOnFrame
            {
                get => bool.Parse(Manager.Get("Configuration.startDebuggerOnFrame"));
                set => Manager.configData["Configuration.startDebuggerOnFrame"].val = value.ToString();
            }

            public static int framesToStep
            {
                get => int.Parse(Manager.Get("Configuration.framesToStep"));
                set => Manager.configData["Configuration.framesToStep"].val = value.ToString();
            }

            public static float playSpeedToStop
            {
                get => float.Parse(Manager.Get("Configuration.playSpeedToStop"));
                set => Manager.configData["Configuration.playSpeedToStop"].val = value.ToString();
            }

            public static int framesToNormalSpeed
            {
                get => int.Parse(Manager.Get("Configuration.framesToNormalSpeed"));
                set => Manager.configData["Configuration.framesToNormalSpeed"].val = value.ToString();
            }

            public static int fastStartAtFrame
            {
                get => int.Parse(Manager.Get("Configuration.fastStartAtFrame"));
                set => Manager.configData["Configuration.fastStartAtFrame"].val = value.ToString();
            }

            public static string remoteHost
            {
                get => Manager.Get("Configuration.remoteHost");
                set => Manager.configData["Configuration.remoteHost"].val = value.ToString();
            }

            public static bool debugJoysticker
            {
                get => bool.Parse(Manager.Get("Configuration.debugJoysticker"));
                set => Manager.configData["Configuration.debugJoysticker"].val = value.ToString();
            }

            public static bool debugVSyncOff
            {
                get => bool.Parse(Manager.Get("Configuration.debugVSyncOff"));
                set => Manager.configData["Configuration.debugVSyncOff"].val = value.ToString();
            }

            public static bool stickLagTest
            {
                get => bool.Parse(Manager.Get("Configuration.stickLagTest"));
                set => Manager.configData["Configuration.stickLagTest"].val = value.ToString();
            }

            public static int port
            {
                get => int.Parse(Manager.Get("Configuration.port"));
                set => Manager.configData["Configuration.port"].val = value.ToString();
            }

            public static bool netPlay
            {
                get => bool.Parse(Manager.Get("Configuration.netPlay"));
                set => Manager.configData["Configuration.netPlay"].val = value.ToString();
            }

            public static bool isHost
            {
                get => bool.Parse(Manager.Get("Configuration.isHost"));
                set => Manager.configData["Configuration.isHost"].val = value.ToString();
            }

            public static bool homeIsLocal
            {
                get => bool.Parse(Manager.Get("Configuration.homeIsLocal"));
                set => Manager.configData["Configuration.homeIsLocal"].val = value.ToString();
            }

            public static bool platformPS4_lagReduction
            {
                get => bool.Parse(Manager.Get("Configuration.platformPS4_lagReduction"));
                set => Manager.configData["Configuration.platformPS4_lagReduction"].val = value.ToString();
            }

            public static int platformPS4_enableCameraOnPasses
            {
                get => int.Parse(Manager.Get("Configuration.platformPS4_enableCameraOnPasses"));
                set => Manager.configData["Configuration.platformPS4_enableCameraOnPasses"].val = value.ToString();
            }

            public static bool penaltyShootOut
            {
                get => bool.Parse(Manager.Get("Configuration.penaltyShootOut"));
                set => Manager.configData["Configuration.penaltyShootOut"].val = value.ToString();
            }

            public static bool timingBar
            {
                get => bool.Parse(Manager.Get("Configuration.timingBar"));
                set => Manager.configData["Configuration.timingBar"].val = value.ToString();
            }

            public static int fixedLag
            {
                get => int.Parse(Manager.Get("Configuration.fixedLag"));
                set => Manager.configData["Configuration.fixedLag"].val = value.ToString();
            }

            public static bool useFixedLag
            {
                get => bool.Parse(Manager.Get("Configuration.useFixedLag"));
                set => Manager.configData["Configuration.useFixedLag"].val = value.ToString();
            }

            /// <summary>
            /// Registered with the double 0.01, whose text "0.01" is parsed here as a float.
            /// </summary>
            public static float lagchangeSpeed
            {
                get => float.Parse(Manager.Get("Configuration.lagchangeSpeed"));
                set => Manager.configData["Configuration.lagchangeSpeed"].val = value.ToString();
            }

            /// <summary>
            /// Registered with the int 3, stored as "3", which double.Parse reads as 3.0.
            /// </summary>
            public static double lagSecurity
            {
                get => double.Parse(Manager.Get("Configuration.lagSecurity"));
                set => Manager.configData["Configuration.lagSecurity"].val = value.ToString();
            }

            public static bool noSyncCheck
            {
                get => bool.Parse(Manager.Get("Configuration.noSyncCheck"));
                set => Manager.configData["Configuration.noSyncCheck"].val = value.ToString();
            }

            /// <summary>
            /// Relies on MenuState.Parse accepting the text that MenuState.ToString produced when
            /// the setter or a MenuState default stored the value.
            /// </summary>
            public static MenuState disclaimerMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.disclaimerMenuState"));
                set => Manager.configData["Configuration.disclaimerMenuState"].val = value.ToString();
            }

            public static MenuState mainMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.mainMenuState"));
                set => Manager.configData["Configuration.mainMenuState"].val = value.ToString();
            }

            public static MenuState playMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.playMenuState"));
                set => Manager.configData["Configuration.playMenuState"].val = value.ToString();
            }

            public static MenuState playTypeMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.playTypeMenuState"));
                set => Manager.configData["Configuration.playTypeMenuState"].val = value.ToString();
            }

            public static MenuState netplayMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.netplayMenuState"));
                set => Manager.configData["Configuration.netplayMenuState"].val = value.ToString();
            }

            public static MenuState leaderboardsMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.leaderboardsMenuState"));
                set => Manager.configData["Configuration.leaderboardsMenuState"].val = value.ToString();
            }

            public static MenuState matchmakingMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.matchmakingMenuState"));
                set => Manager.configData["Configuration.matchmakingMenuState"].val = value.ToString();
            }

            public static MenuState teamSelection1PMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.teamSelection1PMenuState"));
                set => Manager.configData["Configuration.teamSelection1PMenuState"].val = value.ToString();
            }

            public static MenuState teamSelection2PMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.teamSelection2PMenuState"));
                set => Manager.configData["Configuration.teamSelection2PMenuState"].val = value.ToString();
            }

            public static MenuState teamSelectionNPMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.teamSelectionNPMenuState"));
                set => Manager.configData["Configuration.teamSelectionNPMenuState"].val = value.ToString();
            }

            public static MenuState squadScreen1PMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.squadScreen1PMenuState"));
                set => Manager.configData["Configuration.squadScreen1PMenuState"].val = value.ToString();
            }

            public static MenuState squadScreen2PMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.squadScreen2PMenuState"));
                set => Manager.configData["Configuration.squadScreen2PMenuState"].val = value.ToString();
            }

            public static MenuState euroCupGroupsMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.euroCupGroupsMenuState"));
                set => Manager.configData["Configuration.euroCupGroupsMenuState"].val = value.ToString();
            }

            public static MenuState euroCupFinalsMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.euroCupFinalsMenuState"));
                set => Manager.configData["Configuration.euroCupFinalsMenuState"].val = value.ToString();
            }

            public static MenuState euroCupHomeMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.euroCupHomeMenuState"));
                set => Manager.configData["Configuration.euroCupHomeMenuState"].val = value.ToString();
            }

            public static MenuState optionsMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.optionsMenuState"));
                set => Manager.configData["Configuration.optionsMenuState"].val = value.ToString();
            }

            public static MenuState creditsMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.creditsMenuState"));
                set => Manager.configData["Configuration.creditsMenuState"].val = value.ToString();
            }

            public static MenuState tutorialMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.tutorialMenuState"));
                set => Manager.configData["Configuration.tutorialMenuState"].val = value.ToString();
            }

            public static MenuState teamSelectionECMenuState
            {
                get => MenuState.Parse(Manager.Get("Configuration.teamSelectionECMenuState"));
                set => Manager.configData["Configuration.teamSelectionECMenuState"].val = value.ToString();
            }

            public static bool isCupMatch
            {
                get => bool.Parse(Manager.Get("Configuration.isCupMatch"));
                set => Manager.configData["Configuration.isCupMatch"].val = value.ToString();
            }

            public static int cupFixtureID
            {
                get => int.Parse(Manager.Get("Configuration.cupFixtureID"));
                set => Manager.configData["Configuration.cupFixtureID"].val = value.ToString();
            }

            /// <summary>
            /// Enum.Parse with this overload matches member names case-sensitively, also accepts a
            /// numeric string, and throws ArgumentException for a name that ScreenID does not
            /// define.
            /// </summary>
            public static ScreenID lastLoadedMenu
            {
                get => (ScreenID)Enum.Parse(typeof(ScreenID), Manager.Get("Configuration.lastLoadedMenu"));
                set => Manager.configData["Configuration.lastLoadedMenu"].val = value.ToString();
            }

            public static bool ambientCrowd
            {
                get => bool.Parse(Manager.Get("Configuration.ambientCrowd"));
                set => Manager.configData["Configuration.ambientCrowd"].val = value.ToString();
            }

            public static int seed
            {
                get => int.Parse(Manager.Get("Configuration.seed"));
                set => Manager.configData["Configuration.seed"].val = value.ToString();
            }

            public static TeamID homeTeam
            {
                get => (TeamID)Enum.Parse(typeof(TeamID), Manager.Get("Configuration.homeTeam"));
                set => Manager.configData["Configuration.homeTeam"].val = value.ToString();
            }

            public static TeamID awayTeam
            {
                get => (TeamID)Enum.Parse(typeof(TeamID), Manager.Get("Configuration.awayTeam"));
                set => Manager.configData["Configuration.awayTeam"].val = value.ToString();
            }

            public static Tutorial.Exercise exerciseID
            {
                get => (Tutorial.Exercise)Enum.Parse(typeof(Tutorial.Exercise), Manager.Get("Configuration.exerciseID"));
                set => Manager.configData["Configuration.exerciseID"].val = value.ToString();
            }

            public static bool isTutorialExercise
            {
                get => bool.Parse(Manager.Get("Configuration.isTutorialExercise"));
                set => Manager.configData["Configuration.isTutorialExercise"].val = value.ToString();
            }

            public static AISkillLevel KeeperLevel
            {
                get => (AISkillLevel)Enum.Parse(typeof(AISkillLevel), Manager.Get("Configuration.KeeperLevel"));
                set => Manager.configData["Configuration.KeeperLevel"].val = value.ToString();
            }

            public static AISkillLevel AILevel
            {
                get => (AISkillLevel)Enum.Parse(typeof(AISkillLevel), Manager.Get("Configuration.AILevel"));
                set => Manager.configData["Configuration.AILevel"].val = value.ToString();
            }

            public static string proxyIP
            {
                get => Manager.Get("Configuration.proxyIP");
                set => Manager.configData["Configuration.proxyIP"].val = value.ToString();
            }

            public static bool matchmaking
            {
                get => bool.Parse(Manager.Get("Configuration.matchmaking"));
                set => Manager.configData["Configuration.matchmaking"].val = value.ToString();
            }

            public static CupSlotID changingSlotTeam
            {
                get => (CupSlotID)Enum.Parse(typeof(CupSlotID), Manager.Get("Configuration.changingSlotTeam"));
                set => Manager.configData["Configuration.changingSlotTeam"].val = value.ToString();
            }
        }

        /// <summary>
        /// Per-side captain settings stored under "Game.Captain.home.*" and "Game.Captain.away.*".
        /// Unlike Data, these getters index configData directly, so a key absent from the
        /// dictionary raises KeyNotFoundException rather than the SystemException from Get.
        /// </summary>
        public static class Game
        {
            public static class Captain
            {
                public static class home
                {
                    public static bool isHuman
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.home.isHuman"].val);
                        set => Manager.configData["Game.Captain.home.isHuman"].val = value.ToString();
                    }

                    public static bool playUpwards
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.home.playUpwards"].val);
                        set => Manager.configData["Game.Captain.home.playUpwards"].val = value.ToString();
                    }

                    public static bool noPlayers
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.home.noPlayers"].val);
                        set => Manager.configData["Game.Captain.home.noPlayers"].val = value.ToString();
                    }

                    /// <summary>
                    /// Stored and parsed as an int; int.Parse throws FormatException on an empty or
                    /// non-numeric string.
                    /// </summary>
                    public static int controller
                    {
                        get => int.Parse(Manager.configData["Game.Captain.home.controller"].val);
                        set => Manager.configData["Game.Captain.home.controller"].val = value.ToString();
                    }
                }

                public static class away
                {
                    public static bool isHuman
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.away.isHuman"].val);
                        set => Manager.configData["Game.Captain.away.isHuman"].val = value.ToString();
                    }

                    public static bool playUpwards
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.away.playUpwards"].val);
                        set => Manager.configData["Game.Captain.away.playUpwards"].val = value.ToString();
                    }

                    public static bool noPlayers
                    {
                        get => bool.Parse(Manager.configData["Game.Captain.away.noPlayers"].val);
                        // This setter looks the entry up through GetParameter, so a missing key
                        // throws SystemException here, while the other Game setters throw
                        // KeyNotFoundException.
                        set => Manager.GetParameter("Game.Captain.away.noPlayers").val = value.ToString();
                    }

                    public static int controller
                    {
                        get => int.Parse(Manager.configData["Game.Captain.away.controller"].val);
                        set => Manager.configData["Game.Captain.away.controller"].val = value.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// A plain static field that starts false and sits outside configData, so Serialise,
        /// Deserialise and Reset neither save nor restore it.
        /// </summary>
        public static bool startedAsPlayback;

        /// <summary>
        /// Keyed by the full dotted parameter name, such as "Configuration.playSpeed". Stays null
        /// until assigned, which is what isInitialised tests.
        /// </summary>
        public static Dictionary<string, Parameter> configData;

        /// <summary>
        /// Path.Combine with an empty first part returns the file name alone, so the file resolves
        /// against the process working directory.
        /// </summary>
        public static string savePath => Path.Combine(string.Empty, "configuration.bin");

        /// <summary>
        /// Written alongside the binary file by Serialise() so it can be read by eye; no
        /// Deserialise overload reads it.
        /// </summary>
        public static string savePathText => Path.Combine(string.Empty, "configuration.txt");

        /// <summary>
        /// Reports only that the dictionary exists, not that any parameter has been registered.
        /// </summary>
        public static bool isInitialised => configData != null;

        /// <summary>
        /// Returns the stored string, not the live value. The explicit check turns a missing key
        /// into a SystemException that names the key, which is the error every Data getter raises.
        /// </summary>
        private static string Get(string key)
        {
            if (configData.ContainsKey(key))
            {
                return configData[key].val;
            }

            throw new SystemException(" ** ERROR: parameter not registered: " + key + ", add to Register() section");
        }

        /// <summary>
        /// Same lookup as Get but returns the whole entry, so callers can reach its delegates or
        /// assign val.
        /// </summary>
        private static Parameter GetParameter(string key)
        {
            if (configData.ContainsKey(key))
            {
                return configData[key];
            }

            throw new SystemException(" ** ERROR: parameter not registered: " + key + ", add to Register() section");
        }

        /// <summary>
        /// Returns the live property through the get delegate, so the result can differ from the
        /// stored string after SetValue without apply or after a Data setter. An unregistered key
        /// or a null entry gives null instead of throwing.
        /// </summary>
        public static object GetValue(string key)
        {
            if (configData.ContainsKey(key))
            {
                Parameter par = configData[key];
                if (par != null)
                {
                    return par.get();
                }
            }

            return null;
        }

        /// <summary>
        /// Always pushes the value into the live property through the set delegate; apply also
        /// copies it into the stored string so that Serialise persists it. Example:
        /// SetValue("Configuration.port", 8000) makes Configuration.port 8000, but a later
        /// Serialise still writes the old string unless apply is true.
        /// </summary>
        public static void SetValue(string key, object value, bool apply = false)
        {
            // This path uses the indexer, so with apply true an unknown key throws
            // KeyNotFoundException before GetParameter can raise its SystemException; a null value
            // throws NullReferenceException at ToString.
            if (apply)
            {
                configData[key].val = value.ToString();
            }

            // Both the stored string and the delegate receive value.ToString(), so the delegate
            // has to parse that text form; for instance a bool true arrives as "True".
            GetParameter(key).set(value.ToString());
        }

        /// <summary>
        /// Registration must happen after configData exists and before any lookup of that key.
        /// Dictionary.Add throws ArgumentException for a name that is already registered and leaves
        /// the first entry in place.
        /// </summary>
        public static void AddParameter(string name, object def, bool playbackSetting, Parameter.SetDelegate set, Parameter.GetDelegate get)
        {
            Parameter par = new Parameter(name, def, playbackSetting, set, get);
            configData.Add(name, par);
        }

        /// <summary>
        /// Overwrites both save files with every parameter. FileMode.Create truncates an existing
        /// file at open, so if writing fails part way the previous contents are already gone.
        /// </summary>
        public static void Serialise()
        {
            using (FileStream fsBin = new FileStream(savePath, FileMode.Create))
            {
                using (FileStream fsText = new FileStream(savePathText, FileMode.Create))
                {
                    using (BinaryWriter bw = new BinaryWriter(fsBin))
                    {
                        // Disposing the writers innermost first flushes the text writer and then
                        // the binary writer; each writer closes the stream it wraps.
                        using (StreamWriter sw = new StreamWriter(fsText))
                        {
                            // playbackOnly is false here, so every entry is saved, not only the
                            // playback ones.
                            Serialise(bw, sw, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each selected entry as one length-prefixed BinaryWriter string of the form key,
        /// tab, value, then the sentinel "END" that the Deserialise overloads stop on. The writers
        /// are neither flushed nor closed here, since the caller owns them, and the optional text
        /// writer receives the same lines.
        /// </summary>
        public static void Serialise(BinaryWriter bw, StreamWriter sw = null, bool playbackOnly = false)
        {
            // Sorting the keys with the default string comparer makes the output order independent
            // of registration order, so two saves of equal settings under the same culture produce
            // the same sequence.
            List<string> keys = configData.Keys.ToList();
            keys.Sort();

            foreach (string key in keys)
            {
                // With playbackOnly false every entry passes; with it true only entries registered
                // with playbackSetting set are written.
                if (!playbackOnly || configData[key].playbackSetting)
                {
                    // Tabs inside a value are written as they are, and Deserialise keeps only the
                    // text between the first and second tab, so values are expected to contain no
                    // tab.
                    bw.Write(key.ToString() + "\t" + configData[key].val.ToString());
                    if (sw != null)
                    {
                        sw.WriteLine(key.ToString() + "\t" + configData[key].val.ToString());
                    }
                }
            }

            // Written even when no entry is selected, so an empty save consists of this one
            // string.
            bw.Write("END");
        }

        /// <summary>
        /// Reads strings until "END" and overwrites only the stored strings; the live properties
        /// change only when ApplyDeserialisedSettings runs afterwards. Entries the stream does not
        /// mention keep their current stored value.
        /// </summary>
        public static void Deserialise(BinaryReader br)
        {
            while (true)
            {
                // A stream that ends before "END" makes ReadString throw EndOfStreamException.
                string line = br.ReadString();
                if (line == "END")
                {
                    break;
                }

                // Example: the line for Configuration.port splits on its tab into
                // "Configuration.port" and "9999"; a line with no tab has a single part, so
                // data[1] throws IndexOutOfRangeException.
                string[] data = line.Split('\t');

                // The indexer throws KeyNotFoundException for a name not already in configData
                // rather than adding it, so such a line stops the load and the lines before it
                // stay applied.
                configData[data[0]].val = data[1];
            }
        }

        /// <summary>
        /// Same parsing as the BinaryReader overload but leaves the caller's stream usable: the
        /// bytes from its current position onward are copied into a private stream and the original
        /// position is restored.
        /// </summary>
        public static void Deserialise(MemoryStream ms)
        {
            MemoryStream copy = new MemoryStream();
            long position = ms.Position;
            ms.CopyTo(copy);
            // CopyTo advanced the caller's stream to its end; restoring the position lets the
            // caller read the same bytes again after this call.
            ms.Position = position;
            // The copy is positioned at its end after CopyTo, so it is rewound before reading.
            copy.Position = 0;

            // Disposing this reader closes only the copy, not the caller's stream.
            using (BinaryReader br = new BinaryReader(copy))
            {
                while (true)
                {
                    string line = br.ReadString();
                    if (line == "END")
                    {
                        break;
                    }

                    string[] data = line.Split('\t');

                    configData[data[0]].val = data[1];
                }
            }
        }

        /// <summary>
        /// Loads the binary save into the stored strings. Any exception while opening or reading,
        /// including a missing file, is swallowed and the current stored strings are written out as
        /// a fresh save instead; lines read before a failure remain in configData and go into that
        /// save.
        /// </summary>
        public static void Deserialise()
        {
            FileStream fs = null;

            try
            {
                // FileShare.ReadWrite lets the file open even while another handle has it open for
                // reading or writing.
                fs = new FileStream(savePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // The reader now owns the stream and closes it on dispose, so fs is cleared to
                    // keep the finally block from disposing it a second time.
                    fs = null;
                    Deserialise(br);
                    br.Close();
                }
            }
            catch
            {
                // On a first run this creates both files so the next load finds them. If Serialise
                // itself throws, that exception leaves this method after the finally block runs.
                Serialise();
                return;
            }
            finally
            {
                // Non-null only when the FileStream opened but the reader was never created.
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Pushes every stored string into its live property through the set delegates, in
        /// dictionary enumeration order. Call it after Deserialise or Reset for those values to
        /// take effect.
        /// </summary>
        public static void ApplyDeserialisedSettings()
        {
            foreach (string key in configData.Keys)
            {
                Parameter par = configData[key];

                try
                {
                    // Example: the stored "9999" for Configuration.port is parsed by its delegate,
                    // which sets Configuration.port to 9999.
                    par.set(configData[key].val);
                }
                catch
                {
                    // The failing key and value are logged to the Unity console before the
                    // exception is rethrown, so entries that come after it in the enumeration are
                    // not applied.
                    UnityEngine.Debug.LogError("** ERROR could not apply configuration parameter " + key + " = " + configData[key].val);
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets every stored string back to its default text; the live properties and the save
        /// files stay as they are until ApplyDeserialisedSettings or Serialise is called.
        /// </summary>
        public static void Reset()
        {
            foreach (Configuration.Manager.Parameter curr in configData.Values)
            {
                curr.Reset();
            }
        }

        /// <summary>
        /// An unknown name is ignored without error, unlike Get and GetParameter, which throw.
        /// </summary>
        public static void ResetParameter(string name)
        {
            if (configData.TryGetValue(name, out Parameter par))
            {
                par.Reset();
            }
        }

        /// <summary>
        /// Resets the stored strings of eleven menu entries; the disclaimer, play type, cup groups,
        /// cup finals, cup home, options, credits, tutorial and cup team selection states keep
        /// their values.
        /// </summary>
        public static void ResetMenus()
        {
            Configuration.Manager.ResetParameter("Configuration.mainMenuState");
            Configuration.Manager.ResetParameter("Configuration.playMenuState");
            Configuration.Manager.ResetParameter("Configuration.netplayMenuState");
            Configuration.Manager.ResetParameter("Configuration.leaderboardsMenuState");
            Configuration.Manager.ResetParameter("Configuration.matchmakingMenuState");
            Configuration.Manager.ResetParameter("Configuration.teamSelection1PMenuState");
            Configuration.Manager.ResetParameter("Configuration.teamSelection2PMenuState");
            Configuration.Manager.ResetParameter("Configuration.teamSelectionNPMenuState");
            Configuration.Manager.ResetParameter("Configuration.squadScreen1PMenuState");
            Configuration.Manager.ResetParameter("Configuration.squadScreen2PMenuState");
            Configuration.Manager.ResetParameter("Configuration.lastLoadedMenu");
        }

        /// <summary>
        /// Registers every Configuration.* parameter with its default, playback flag and delegates.
        /// It has to run once after configData is created, because a second call throws on the
        /// first duplicate name. Registration does not assign the live properties, so
        /// Configuration.playSpeed still reads 0 instead of its default 1 until
        /// ApplyDeserialisedSettings or SetValue runs.
        /// </summary>
        public static void RegisterOther()
        {
            // String-valued entries assign the text directly; the other delegates parse it the
            // same way as the matching Data getter.
            Configuration.Manager.AddParameter("Configuration.version", string.Empty, true, delegate (string value)
            {
                Configuration.version = value;
            }, () => Configuration.version);

            Configuration.Manager.AddParameter("Configuration.disableLogMessages", false, false, delegate (string value)
            {
                Configuration.disableLogMessages = bool.Parse(value);
            }, () => Configuration.disableLogMessages);

            Configuration.Manager.AddParameter("Configuration.showGCA", false, false, delegate (string value)
            {
                Configuration.showGCA = bool.Parse(value);
            }, () => Configuration.showGCA);

            Configuration.Manager.AddParameter("Configuration.windForward", false, false, delegate (string value)
            {
                Configuration.windForward = bool.Parse(value);
            }, () => Configuration.windForward);

            Configuration.Manager.AddParameter("Configuration.playback", false, false, delegate (string value)
            {
                Configuration.playback = bool.Parse(value);
            }, () => Configuration.playback);

            Configuration.Manager.AddParameter("Configuration.playbackFile", string.Empty, false, delegate (string value)
            {
                Configuration.playbackFile = value;
            }, () => Configuration.playbackFile);

            // The default is the int 1, stored as "1"; float.Parse in the delegate turns it into
            // 1.0f.
            Configuration.Manager.AddParameter("Configuration.playSpeed", 1, false, delegate (string value)
            {
                Configuration.playSpeed = float.Parse(value);
            }, () => Configuration.playSpeed);

            Configuration.Manager.AddParameter("Configuration.gamePauseOnFrame", false, false, delegate (string value)
            {
                Configuration.gamePauseOnFrame = bool.Parse(value);
            }, () => Configuration.gamePauseOnFrame);

            Configuration.Manager.AddParameter("Configuration.editorPauseOnFrame", false, false, delegate (string value)
            {
                Configuration.editorPauseOnFrame = bool.Parse(value);
            }, () => Configuration.editorPauseOnFrame);

            Configuration.Manager.AddParameter("Configuration.startDebuggerOnFrame", false, false, delegate (string value)
            {
                Configuration.startDebuggerOnFrame = bool.Parse(value);
            }, () => Configuration.startDebuggerOnFrame);

            Configuration.Manager.AddParameter("Configuration.framesToStep", 0, false, delegate (string value)
            {
                Configuration.framesToStep = int.Parse(value);
            }, () => Configuration.framesToStep);

            Configuration.Manager.AddParameter("Configuration.playSpeedToStop", 100, false, delegate (string value)
            {
                Configuration.playSpeedToStop = float.Parse(value);
            }, () => Configuration.playSpeedToStop);

            Configuration.Manager.AddParameter("Configuration.framesToNormalSpeed", 0, false, delegate (string value)
            {
                Configuration.framesToNormalSpeed = int.Parse(value);
            }, () => Configuration.framesToNormalSpeed);

            Configuration.Manager.AddParameter("Configuration.fastStartAtFrame", 400, false, delegate (string value)
            {
                Configuration.fastStartAtFrame = int.Parse(value);
            }, () => Configuration.fastStartAtFrame);

            Configuration.Manager.AddParameter("Configuration.remoteHost", "127.0.0.1", false, delegate (string value)
            {
                Configuration.remoteHost = value;
            }, () => Configuration.remoteHost);

            Configuration.Manager.AddParameter("Configuration.debugJoysticker", false, false, delegate (string value)
            {
                Configuration.debugJoysticker = bool.Parse(value);
            }, () => Configuration.debugJoysticker);

            Configuration.Manager.AddParameter("Configuration.debugVSyncOff", false, false, delegate (string value)
            {
                Configuration.debugVSyncOff = bool.Parse(value);
            }, () => Configuration.debugVSyncOff);

            Configuration.Manager.AddParameter("Configuration.stickLagTest", false, false, delegate (string value)
            {
                Configuration.stickLagTest = bool.Parse(value);
            }, () => Configuration.stickLagTest);

            Configuration.Manager.AddParameter("Configuration.port", 9999, false, delegate (string value)
            {
                Configuration.port = int.Parse(value);
            }, () => Configuration.port);

            Configuration.Manager.AddParameter("Configuration.netPlay", false, true, delegate (string value)
            {
                Configuration.netPlay = bool.Parse(value);
            }, () => Configuration.netPlay);

            Configuration.Manager.AddParameter("Configuration.isHost", false, false, delegate (string value)
            {
                Configuration.isHost = bool.Parse(value);
            }, () => Configuration.isHost);

            Configuration.Manager.AddParameter("Configuration.homeIsLocal", false, false, delegate (string value)
            {
                Configuration.homeIsLocal = bool.Parse(value);
            }, () => Configuration.homeIsLocal);

            Configuration.Manager.AddParameter("Configuration.platformPS4_lagReduction", false, false, delegate (string value)
            {
                Configuration.platformPS4_lagReduction = bool.Parse(value);
            }, () => Configuration.platformPS4_lagReduction);

            Configuration.Manager.AddParameter("Configuration.platformPS4_enableCameraOnPasses", 15, false, delegate (string value)
            {
                Configuration.platformPS4_enableCameraOnPasses = int.Parse(value);
            }, () => Configuration.platformPS4_enableCameraOnPasses);

            Configuration.Manager.AddParameter("Configuration.penaltyShootOut", false, false, delegate (string value)
            {
                Configuration.penaltyShootOut = bool.Parse(value);
            }, () => Configuration.penaltyShootOut);

            Configuration.Manager.AddParameter("Configuration.timingBar", false, false, delegate (string value)
            {
                Configuration.timingBar = bool.Parse(value);
            }, () => Configuration.timingBar);

            Configuration.Manager.AddParameter("Configuration.fixedLag", 10, false, delegate (string value)
            {
                Configuration.fixedLag = int.Parse(value);
            }, () => Configuration.fixedLag);

            Configuration.Manager.AddParameter("Configuration.useFixedLag", false, false, delegate (string value)
            {
                Configuration.useFixedLag = bool.Parse(value);
            }, () => Configuration.useFixedLag);

            Configuration.Manager.AddParameter("Configuration.lagchangeSpeed", 0.01, false, delegate (string value)
            {
                Configuration.lagchangeSpeed = float.Parse(value);
            }, () => Configuration.lagchangeSpeed);

            Configuration.Manager.AddParameter("Configuration.lagSecurity", 3, false, delegate (string value)
            {
                Configuration.lagSecurity = double.Parse(value);
            }, () => Configuration.lagSecurity);

            Configuration.Manager.AddParameter("Configuration.noSyncCheck", false, false, delegate (string value)
            {
                Configuration.noSyncCheck = bool.Parse(value);
            }, () => Configuration.noSyncCheck);

            // Registered with an empty default, so the stored string stays empty until a value is
            // written, and this delegate passes that empty string to MenuState.Parse.
            Configuration.Manager.AddParameter("Configuration.disclaimerMenuState", string.Empty, false, delegate (string value)
            {
                Configuration.disclaimerMenuState = MenuState.Parse(value);
            }, () => Configuration.disclaimerMenuState);

            Configuration.Manager.AddParameter("Configuration.mainMenuState", string.Empty, false, delegate (string value)
            {
                Configuration.mainMenuState = MenuState.Parse(value);
            }, () => Configuration.mainMenuState);

            // The default is a MenuState object, stored through its ToString and read back by
            // MenuState.Parse both in this delegate and in the Data getter.
            Configuration.Manager.AddParameter("Configuration.playMenuState", new MenuState(ScreenID.Main, ScreenTransition.Fade), false, delegate (string value)
            {
                Configuration.playMenuState = MenuState.Parse(value);
            }, () => Configuration.playMenuState);

            Configuration.Manager.AddParameter("Configuration.playTypeMenuState", new MenuState(ScreenID.Play, ScreenTransition.Fade), false, delegate (string value)
            {
                Configuration.playTypeMenuState = MenuState.Parse(value);
            }, () => Configuration.playTypeMenuState);

            Configuration.Manager.AddParameter("Configuration.netplayMenuState", new MenuState(ScreenID.Play, ScreenTransition.Fade), false, delegate (string value)
            {
                Configuration.netplayMenuState = MenuState.Parse(value);
            }, () => Configuration.netplayMenuState);

            Configuration.Manager.AddParameter("Configuration.leaderboardsMenuState", new MenuState(ScreenID.NetPlay, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.leaderboardsMenuState = MenuState.Parse(value);
            }, () => Configuration.leaderboardsMenuState);

            Configuration.Manager.AddParameter("Configuration.matchmakingMenuState", new MenuState(ScreenID.NetPlay, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.matchmakingMenuState = MenuState.Parse(value);
            }, () => Configuration.matchmakingMenuState);

            Configuration.Manager.AddParameter("Configuration.teamSelection1PMenuState", new MenuState(ScreenID.PlayType, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.teamSelection1PMenuState = MenuState.Parse(value);
            }, () => Configuration.teamSelection1PMenuState);

            Configuration.Manager.AddParameter("Configuration.teamSelection2PMenuState", new MenuState(ScreenID.PlayType, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.teamSelection2PMenuState = MenuState.Parse(value);
            }, () => Configuration.teamSelection2PMenuState);

            Configuration.Manager.AddParameter("Configuration.teamSelectionNPMenuState", new MenuState(ScreenID.NetPlay, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.teamSelectionNPMenuState = MenuState.Parse(value);
            }, () => Configuration.teamSelectionNPMenuState);

            Configuration.Manager.AddParameter("Configuration.squadScreen1PMenuState", new MenuState(ScreenID.TeamSelection1P, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.squadScreen1PMenuState = MenuState.Parse(value);
            }, () => Configuration.squadScreen1PMenuState);

            Configuration.Manager.AddParameter("Configuration.squadScreen2PMenuState", new MenuState(ScreenID.TeamSelection2P, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.squadScreen2PMenuState = MenuState.Parse(value);

            }, () => Configuration.squadScreen2PMenuState);

            Configuration.Manager.AddParameter("Configuration.euroCupGroupsMenuState", new MenuState(ScreenID.EuroCupHome, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.euroCupGroupsMenuState = MenuState.Parse(value);
            }, () => Configuration.euroCupGroupsMenuState);

            Configuration.Manager.AddParameter("Configuration.euroCupFinalsMenuState", new MenuState(ScreenID.EuroCupHome, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.euroCupFinalsMenuState = MenuState.Parse(value);
            }, () => Configuration.euroCupFinalsMenuState);

            Configuration.Manager.AddParameter("Configuration.euroCupHomeMenuState", new MenuState(ScreenID.Play, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.euroCupHomeMenuState = MenuState.Parse(value);
            }, () => Configuration.euroCupHomeMenuState);

            Configuration.Manager.AddParameter("Configuration.optionsMenuState", new MenuState(ScreenID.Main, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.optionsMenuState = MenuState.Parse(value);
            }, () => Configuration.optionsMenuState);

            Configuration.Manager.AddParameter("Configuration.creditsMenuState", new MenuState(ScreenID.Main, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.creditsMenuState = MenuState.Parse(value);
            }, () => Configuration.creditsMenuState);

            Configuration.Manager.AddParameter("Configuration.tutorialMenuState", new MenuState(ScreenID.Main, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.tutorialMenuState = MenuState.Parse(value);
            }, () => Configuration.tutorialMenuState);

            Configuration.Manager.AddParameter("Configuration.teamSelectionECMenuState", new MenuState(ScreenID.EuroCupGroups, ScreenTransition.SlideRight), false, delegate (string value)
            {
                Configuration.teamSelectionECMenuState = MenuState.Parse(value);
            }, () => Configuration.teamSelectionECMenuState);

            Configuration.Manager.AddParameter("Configuration.isCupMatch", false, false, delegate (string value)
            {
                Configuration.isCupMatch = bool.Parse(value);
            }, () => Configuration.isCupMatch);

            Configuration.Manager.AddParameter("Configuration.cupFixtureID", -1, false, delegate (string value)
            {
                Configuration.cupFixtureID = int.Parse(value);
            }, () => Configuration.cupFixtureID);

            // Enum defaults are stored by member name, so ScreenID.None becomes "None", which
            // Enum.Parse reads back.
            Configuration.Manager.AddParameter("Configuration.lastLoadedMenu", ScreenID.None, false, delegate (string value)
            {
                Configuration.lastLoadedMenu = (ScreenID)Enum.Parse(typeof(ScreenID), value);
            }, () => Configuration.lastLoadedMenu);

            Configuration.Manager.AddParameter("Configuration.ambientCrowd", false, false, delegate (string value)
            {
                Configuration.ambientCrowd = bool.Parse(value);
            }, () => Configuration.ambientCrowd);

            // Marked as a playback setting, so Serialise with playbackOnly includes it; the
            // default 1234 is stored as "1234".
            Configuration.Manager.AddParameter("Configuration.seed", 1234, true, delegate (string value)
            {
                Configuration.seed = int.Parse(value);
            }, () => Configuration.seed);

            Configuration.Manager.AddParameter("Configuration.homeTeam", TeamID.Italy, true, delegate (string value)
            {
                Configuration.homeTeam = (TeamID)Enum.Parse(typeof(TeamID), value);
            }, () => Configuration.homeTeam);

            Configuration.Manager.AddParameter("Configuration.awayTeam", TeamID.England, true, delegate (string value)
            {
                Configuration.awayTeam = (TeamID)Enum.Parse(typeof(TeamID), value);
            }, () => Configuration.awayTeam);

            Configuration.Manager.AddParameter("Configuration.exerciseID", Tutorial.Exercise.Dribbling, false, delegate (string value)
            {
                Configuration.exerciseID = (Tutorial.Exercise)Enum.Parse(typeof(Tutorial.Exercise), value);
            }, () => Configuration.exerciseID);

            Configuration.Manager.AddParameter("Configuration.isTutorialExercise", false, false, delegate (string value)
            {
                Configuration.isTutorialExercise = bool.Parse(value);
            }, () => Configuration.isTutorialExercise);

            Configuration.Manager.AddParameter("Configuration.KeeperLevel", AISkillLevel.Amateur, true, delegate (string value)
            {
                Configuration.KeeperLevel = (AISkillLevel)Enum.Parse(typeof(AISkillLevel), value);
            }, () => Configuration.KeeperLevel);

            Configuration.Manager.AddParameter("Configuration.AILevel", AISkillLevel.Amateur, true, delegate (string value)
            {
                Configuration.AILevel = (AISkillLevel)Enum.Parse(typeof(AISkillLevel), value);
            }, () => Configuration.AILevel);

            Configuration.Manager.AddParameter("Configuration.proxyIP", "localhost", false, delegate (string value)
            {
                Configuration.proxyIP = value;
            }, () => Configuration.proxyIP);

            Configuration.Manager.AddParameter("Configuration.matchmaking", false, false, delegate (string value)
            {
                Configuration.matchmaking = bool.Parse(value);
            }, () => Configuration.matchmaking);

            Configuration.Manager.AddParameter("Configuration.changingSlotTeam", CupSlotID.K0, false, delegate (string value)
            {
                Configuration.changingSlotTeam = (CupSlotID)Enum.Parse(typeof(CupSlotID), value);
            }, () => Configuration.changingSlotTeam);
        }

    }

    /// <summary>
    /// Live values read by the rest of the program. Their private setters are reachable only from
    /// inside Configuration, and in this code only the RegisterOther delegates assign them, so each
    /// holds its type default until a delegate runs.
    /// </summary>
    public static string version { get; private set; }

    public static bool disableLogMessages { get; private set; }

    public static bool showGCA { get; private set; }

    public static bool windForward { get; private set; }

    public static bool playback { get; private set; }

    public static string playbackFile { get; private set; }

    public static float playSpeed { get; private set; }

    public static bool gamePauseOnFrame { get; private set; }

    public static bool editorPauseOnFrame { get; private set; }

    public static bool startDebuggerOnFrame { get; private set; }

    public static int framesToStep { get; private set; }

    public static float playSpeedToStop { get; private set; }

    public static int framesToNormalSpeed { get; private set; }

    public static int fastStartAtFrame { get; private set; }

    public static string remoteHost { get; private set; }

    public static bool debugJoysticker { get; private set; }

    public static bool debugVSyncOff { get; private set; }

    public static bool stickLagTest { get; private set; }

    public static int port { get; private set; }

    public static bool netPlay { get; private set; }

    public static bool isHost { get; private set; }

    public static bool homeIsLocal { get; private set; }

    public static bool platformPS4_lagReduction { get; private set; }

    public static int platformPS4_enableCameraOnPasses { get; private set; }

    public static bool penaltyShootOut { get; private set; }

    public static bool timingBar { get; private set; }

    public static int fixedLag { get; private set; }

    public static bool useFixedLag { get; private set; }

    public static float lagchangeSpeed { get; private set; }

    public static double lagSecurity { get; private set; }

    public static bool noSyncCheck { get; private set; }

    /// <summary>
    /// Holds the parsed MenuState, while Data.disclaimerMenuState parses from the stored string on
    /// each read and can therefore differ from it.
    /// </summary>
    public static MenuState disclaimerMenuState { get; private set; }

    public static MenuState mainMenuState { get; private set; }

    public static MenuState playMenuState { get; private set; }

    public static MenuState playTypeMenuState { get; private set; }

    public static MenuState netplayMenuState { get; private set; }

    public static MenuState leaderboardsMenuState { get; private set; }

    public static MenuState matchmakingMenuState { get; private set; }

    public static MenuState teamSelection1PMenuState { get; private set; }

    public static MenuState teamSelection2PMenuState { get; private set; }

    public static MenuState teamSelectionNPMenuState { get; private set; }

    public static MenuState squadScreen1PMenuState { get; private set; }

    public static MenuState squadScreen2PMenuState { get; private set; }

    public static MenuState euroCupGroupsMenuState { get; private set; }

    public static MenuState euroCupFinalsMenuState { get; private set; }

    public static MenuState euroCupHomeMenuState { get; private set; }

    public static MenuState optionsMenuState { get; private set; }

    public static MenuState creditsMenuState { get; private set; }

    public static MenuState tutorialMenuState { get; private set; }

    public static MenuState teamSelectionECMenuState { get; private set; }

    public static bool isCupMatch { get; private set; }

    public static int cupFixtureID { get; private set; }

    public static ScreenID lastLoadedMenu { get; private set; }

    public static bool ambientCrowd { get; private set; }

    public static int seed { get; private set; }

    public static TeamID homeTeam { get; private set; }

    public static TeamID awayTeam { get; private set; }

    public static Tutorial.Exercise exerciseID { get; private set; }

    public static bool isTutorialExercise { get; private set; }

    public static AISkillLevel KeeperLevel { get; private set; }

    public static AISkillLevel AILevel { get; private set; }

    public static string proxyIP { get; private set; }

    public static bool matchmaking { get; private set; }

    public static CupSlotID changingSlotTeam { get; private set; }
}
