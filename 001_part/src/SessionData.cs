/*
 * Keeps one Profile behind static properties and moves it to and from the session save file. The
 * data property creates default values on first use, so the properties work before any load. Init
 * fills the profile through SaveSystem.LoadSession: the reader callback deserialises into a fresh
 * Profile and swaps it in only on success, while the error callback records the error for
 * ShowLoadingError. Profile implements ISavable, so SaveSystem.Save asks it for its bytes and
 * wraps them with the file header and checksum.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's profile: favourite teams, computer difficulty, language, audio volumes and the
/// handedness switch. Init loads it from the save (SaveSystem) once; Save writes it. A damaged or
/// unreadable save leaves the defaults in place and sets loadingFailed, which the main menu reports
/// through ShowLoadingError.
/// </summary>
public static class SessionData {
	/// <summary>
	/// Written first and checked on load; a payload that does not start with it makes Deserialise
	/// throw, which Init treats as a corrupted file. Only the token is compared: the version string
	/// read back is not checked against CURRENT_VERSION.
	/// </summary>
	const int VERSION_TOKEN = 0x5E55104;
	const string CURRENT_VERSION = "1.0";

	class Profile : ISavable {
		public TeamID homeTeam = TeamID.Unknown;
		public TeamID awayTeam = TeamID.Unknown;
		public TeamID netplayTeam = TeamID.Unknown;
		public AISkillLevel AIDifficulty = AISkillLevel.Amateur;
		public AISkillLevel keeperDifficulty = AISkillLevel.Amateur;
		public bool useDefaultLanguage = true;
		public e_Languages language = e_Languages.eL_English;
		public bool controllerHandinessSwitchAllowed = true;
		public float musicVolume = 1f;
		public float crowdVolume = 1f;
		public float FXVolume = 1f;

		public byte[] Serialise() {
			var ms = new MemoryStream();
			using (var bw = new BinaryWriter(ms)) {
				Serialise(bw);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// The field order here is the file format. Deserialise reads the same fields in the same
		/// order and widths, so a new field must be added to both at the same place.
		/// </summary>
		public void Serialise(BinaryWriter bw) {
			SaveSystem.WriteVersion(VERSION_TOKEN, CURRENT_VERSION, bw);
			bw.Write((int)homeTeam);
			bw.Write((int)awayTeam);
			bw.Write((int)netplayTeam);
			bw.Write((int)AIDifficulty);
			bw.Write((int)keeperDifficulty);
			bw.Write(useDefaultLanguage);
			bw.Write((int)language);
			bw.Write(controllerHandinessSwitchAllowed);
			bw.Write(musicVolume);
			bw.Write(crowdVolume);
			bw.Write(FXVolume);
		}

		public void Deserialise(BinaryReader br) {
			if (SaveSystem.ReadVersion(VERSION_TOKEN, br) == null) throw new InvalidDataException("Not a profile save");
			homeTeam = (TeamID)br.ReadInt32();
			awayTeam = (TeamID)br.ReadInt32();
			netplayTeam = (TeamID)br.ReadInt32();
			AIDifficulty = (AISkillLevel)br.ReadInt32();
			keeperDifficulty = (AISkillLevel)br.ReadInt32();
			useDefaultLanguage = br.ReadBoolean();
			language = (e_Languages)br.ReadInt32();
			controllerHandinessSwitchAllowed = br.ReadBoolean();
			musicVolume = br.ReadSingle();
			crowdVolume = br.ReadSingle();
			FXVolume = br.ReadSingle();
		}

		public void OnSaved() {
		}
	}

	static Profile profile;
	static SaveSystem.Errors loadingError = SaveSystem.Errors.NONE;

	/// <summary>
	/// Reading or setting any property before Init creates this default profile. After that, Init
	/// sees profile already set and loads no save.
	/// </summary>
	static Profile data { get { return profile ?? (profile = new Profile()); } }

	public static bool loadingFailed { get; private set; }

	public static TeamID homeTeam { get { return data.homeTeam; } set { data.homeTeam = value; } }
	public static TeamID awayTeam { get { return data.awayTeam; } set { data.awayTeam = value; } }
	public static TeamID netplayTeam { get { return data.netplayTeam; } set { data.netplayTeam = value; } }
	public static AISkillLevel AIDifficulty { get { return data.AIDifficulty; } set { data.AIDifficulty = value; } }
	public static AISkillLevel keeperDifficulty { get { return data.keeperDifficulty; } set { data.keeperDifficulty = value; } }
	public static bool useDefaultLanguage { get { return data.useDefaultLanguage; } set { data.useDefaultLanguage = value; } }
	public static e_Languages language { get { return data.language; } set { data.language = value; } }
	public static bool controllerHandinessSwitchAllowed { get { return data.controllerHandinessSwitchAllowed; } set { data.controllerHandinessSwitchAllowed = value; } }
	/// <summary>
	/// The setters clamp to 0..1, so 1.3 is stored as 1. Values read from the save are kept as
	/// written.
	/// </summary>
	public static float musicVolumeNormalised { get { return data.musicVolume; } set { data.musicVolume = Mathf.Clamp01(value); } }
	public static float crowdVolumeNormalised { get { return data.crowdVolume; } set { data.crowdVolume = Mathf.Clamp01(value); } }
	public static float FXVolumeNormalised { get { return data.FXVolume; } set { data.FXVolume = Mathf.Clamp01(value); } }

	/// <summary>Loads the profile the first time, then calls onLoaded (at once on later calls).</summary>
	public static void Init(Action onLoaded) {
		if (profile != null) {
			if (onLoaded != null) onLoaded();
			return;
		}
		// Set before loading, so a failed load leaves these defaults and a later Init does not
		// load again.
		profile = new Profile();
		if (!SaveSystem.SessionSaveExists()) {
			if (onLoaded != null) onLoaded();
			return;
		}
		SaveSystem.LoadSession(br => {
			var loaded = new Profile();
			try {
				loaded.Deserialise(br);
				// Swapped in only after every field has been read, so a read that throws midway
				// leaves the defaults whole.
				profile = loaded;
			}
			catch (Exception e) {
				Debug.LogWarning("Profile save could not be read (" + e.Message + "); defaults are used.");
				Fail(SaveSystem.Errors.FILE_CORRUPTED);
			}
		}, onLoaded, err => {
			Debug.LogWarning("Profile save could not be loaded (" + err + "); defaults are used.");
			Fail(err);
			if (onLoaded != null) onLoaded();
		});
	}

	static void Fail(SaveSystem.Errors err) {
		loadingFailed = true;
		loadingError = err;
	}

	public static void Save(Action onComplete) {
		// Failures are only logged, and onComplete still runs so the caller goes on either way.
		SaveSystem.SaveSession(data, onComplete, err => {
			Debug.LogWarning("Profile save could not be written (" + err + ")");
			if (onComplete != null) onComplete();
		});
	}

	/// <summary>Shows the loading error once in the dialog box, and clears it.</summary>
	public static void ShowLoadingError() {
		if (DialogBox._ != null) {
			DialogBox._.SetCallbacks(null, null);
			DialogBox._.content.key = loadingError == SaveSystem.Errors.FILE_CORRUPTED ? "ErrorCorruptedDataLoad" : "ErrorUnexpectedLoading";
			DialogBox._.Show(DialogBox.MsgType.Warning, DialogBox.BoxType.Simple);
		}
		// Cleared even when there is no dialog box; loadingError keeps its value.
		loadingFailed = false;
	}
}
