/*
 * Builds six fixed routing tables, one game table and one recorder table for each of three modes,
 * mapping each action to the platform controller, the turn-based queue or the recorder. SetConfig
 * wraps the chosen pair in fresh InputFilter instances exposed as gameFilter and recorderFilter,
 * which stay null until it is first called. In all three modes pause, UISubmit, quitGame and the
 * two handedness changes read the platform, while the remaining actions switch source with the
 * mode. StepUpdate and RegisterState forward per-step work to the queue outside playback, and
 * StepUpdate also goes to the recorder.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager {
    /// <summary>
    /// The last three names are aliases with the same values as the first three, so SetConfig
    /// handles Recording exactly as Netplay, Normal as Local and PlaybackFromRecorder as Playback.
    /// </summary>
    public enum Config {
        Local, Netplay, Playback,
        Normal = Local, Recording = Netplay, PlaybackFromRecorder = Playback
    };

    Config currentConfig;

    public IController gameFilter {get; private set;}
	public IController recorderFilter {get; private set;}

    /// <summary>
    /// Built once in the constructor; InputFilter copies a table into its own dictionary, so a
    /// filter already handed out does not see later edits to these.
    /// </summary>
    Dictionary<InputActions, IController> gameFilter_Local;
    Dictionary<InputActions, IController> gameFilter_NetPlay;
    Dictionary<InputActions, IController> gameFilter_Playback;

    Dictionary<InputActions, IController> recorderFilter_Local;
    Dictionary<InputActions, IController> recorderFilter_NetPlay;
    Dictionary<InputActions, IController> recorderFilter_Playback;

	/// <summary>
	/// Serves as an IController source in the Playback tables and is stepped by StepUpdate whenever
	/// it is not null.
	/// </summary>
	public ControllerRecorder recorder;

	IController platform;
	/// <summary>
	/// Gameplay source in the Netplay tables; it is stepped and asked to register state only when
	/// not in playback.
	/// </summary>
	TurnBasedController queue;

    bool isPlayback;
	
	public InputManager(IController _platform, ControllerRecorder _recorder,
                                                TurnBasedController _queue) {
		recorder = _recorder;
		platform = _platform;
        queue = _queue;

        // Local: every listed action reads the platform controller directly.
        gameFilter_Local = new Dictionary<InputActions, IController> {
			{ InputActions.STICKS, platform 		},
			{ InputActions.shoot, platform			},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, platform },
			{ InputActions.nextTactic, platform 	},
			{ InputActions.offerFriendly, platform  },
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, platform		}
		};

		// Netplay: sticks, shoot, both tactic changes, offerFriendly and gesture come from the
		// queue's turn-based input, while the rest stay on the local platform.
		gameFilter_NetPlay = new Dictionary<InputActions, IController> {
			{ InputActions.STICKS, queue 			},
			{ InputActions.shoot, queue				},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, queue 	},
			{ InputActions.nextTactic, queue 		},
			{ InputActions.offerFriendly, queue     },
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, queue			}
		};

		gameFilter_Playback = new Dictionary<InputActions, IController> {
			{ InputActions.STICKS, recorder 		},
			{ InputActions.shoot, recorder			},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, recorder	},
			{ InputActions.nextTactic, recorder		},
			{ InputActions.offerFriendly, recorder  },
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, recorder		}
		};

		// Each recorder table matches the game table of the same mode, entry for entry.
		recorderFilter_Local = new Dictionary<InputActions, IController> { 
			{ InputActions.STICKS, platform 		},
			{ InputActions.shoot, platform			},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, platform },
			{ InputActions.nextTactic, platform 	},
			{ InputActions.offerFriendly, platform  },
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, platform		} 
		};

		recorderFilter_NetPlay = new Dictionary<InputActions, IController> { 
			{ InputActions.STICKS, queue 			},
			{ InputActions.shoot, queue				},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, queue 	},
			{ InputActions.nextTactic, queue 		},
			{ InputActions.offerFriendly, queue 	},
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, queue			}
		};

		recorderFilter_Playback = new Dictionary<InputActions, IController> {
			{ InputActions.STICKS, recorder 		},
			{ InputActions.shoot, recorder			},
			{ InputActions.pause, platform			},
			{ InputActions.UISubmit, platform		},
			{ InputActions.quitGame, platform		},
			{ InputActions.previousTactic, recorder },
			{ InputActions.nextTactic, recorder		},
			{ InputActions.offerFriendly, recorder  },
			{ InputActions.changeToLeftHanded, platform	},
			{ InputActions.changeToRightHanded, platform	},
			{ InputActions.gesture, recorder		}
		};
	}
	
	public void SetConfig(Config config) {
		// A value outside the three cases leaves both filters as they were, yet still updates
		// isPlayback and currentConfig.
		switch (config) {
            case Config.Local:
                gameFilter = new InputFilter(gameFilter_Local);
                recorderFilter = new InputFilter(recorderFilter_Local);
                break;
            case Config.Netplay:
                gameFilter = new InputFilter(gameFilter_NetPlay);
                recorderFilter = new InputFilter(recorderFilter_NetPlay);
                break;
            case Config.Playback:
                gameFilter = new InputFilter(gameFilter_Playback);
                recorderFilter = new InputFilter(recorderFilter_Playback);
                break;
		}

        isPlayback = (config == Config.Playback);

        currentConfig = config;
    }
	
	public void StepUpdate() {
        // Skipped in playback, where gameplay input comes from the recorder; the queue steps
        // before the recorder.
        if (!isPlayback && queue != null) {
            queue.StepUpdate();
        }
        if (recorder != null) {
            recorder.StepUpdate();
        }
	}
	
	public void RegisterState() {
        if (!isPlayback && queue != null) {
            queue.RegisterState();
        }
	}
}
