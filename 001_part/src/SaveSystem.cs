using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the player's saves (cup, tutorial progress, session) as files under
/// Application.persistentDataPath. Each file holds a header, the payload's length and a checksum,
/// so a missing file reports FILE_NOT_FOUND and a cut or altered one FILE_CORRUPTED through the
/// callers' error callbacks. Operations complete at once, so IsBusy stays false.
/// </summary>
public static class SaveSystem {
	public enum Errors {
		NONE,
		FILE_CORRUPTED,
		INVALID_USER,
		OUT_OF_MEMORY,
		FILE_NOT_FOUND,
		UNKNOWN_ERROR
	}

	const string CUP_FILE = "cup.sav";
	const string TUTORIAL_FILE = "tutorial.sav";
	const string SESSION_FILE = "session.sav";
	const int FILE_MAGIC = 0x53415645; // "SAVE"

	static string folder;

	public static bool IsBusy { get { return false; } }

	public static void Init() {
		folder = Path.Combine(Application.persistentDataPath, "saves");
		Directory.CreateDirectory(folder);
	}

	static string PathOf(string file) {
		if (folder == null) Init();
		return Path.Combine(folder, file);
	}

	/// Writes a token and a version string ahead of a save's data.
	public static void WriteVersion(int token, string version, BinaryWriter bw) {
		bw.Write(token);
		bw.Write(version);
	}

	/// The version written by WriteVersion, or null when the data does not start with the token.
	/// The reader is left after the version, or wherever the probe stopped (callers rewind).
	public static string ReadVersion(int token, BinaryReader br) {
		if (br.BaseStream.Length - br.BaseStream.Position < 4 || br.ReadInt32() != token) {
			return null;
		}
		try {
			return br.ReadString();
		}
		catch (EndOfStreamException) {
			return null;
		}
	}

	public static bool SaveCup(ISavable cup, Action onComplete, Action<Errors> onError) { return Save(CUP_FILE, cup, onComplete, onError); }
	public static void LoadCup(Action<BinaryReader> onData, Action onComplete, Action<Errors> onError) { Load(CUP_FILE, onData, onComplete, onError); }
	public static bool CupSaveExists() { return File.Exists(PathOf(CUP_FILE)); }
	public static void DeleteCupSave() { File.Delete(PathOf(CUP_FILE)); }

	public static bool SaveTutorial(ISavable tutorials, Action onComplete, Action<Errors> onError) { return Save(TUTORIAL_FILE, tutorials, onComplete, onError); }
	public static void LoadTutorial(Action<BinaryReader> onData, Action onComplete, Action<Errors> onError) { Load(TUTORIAL_FILE, onData, onComplete, onError); }
	public static bool TutorialSaveExists() { return File.Exists(PathOf(TUTORIAL_FILE)); }

	public static bool SaveSession(ISavable session, Action onComplete, Action<Errors> onError) { return Save(SESSION_FILE, session, onComplete, onError); }
	public static void LoadSession(Action<BinaryReader> onData, Action onComplete, Action<Errors> onError) { Load(SESSION_FILE, onData, onComplete, onError); }
	public static bool SessionSaveExists() { return File.Exists(PathOf(SESSION_FILE)); }

	static int Checksum(byte[] data) {
		unchecked {
			int sum = 17;
			foreach (byte b in data) sum = sum * 31 + b;
			return sum;
		}
	}

	static bool Save(string file, ISavable data, Action onComplete, Action<Errors> onError) {
		try {
			byte[] payload = data.Serialise();
			using (var bw = new BinaryWriter(File.Create(PathOf(file)))) {
				bw.Write(FILE_MAGIC);
				bw.Write(payload.Length);
				bw.Write(Checksum(payload));
				bw.Write(payload);
			}
		}
		catch (Exception e) {
			Debug.LogWarning("Could not write save " + file + ": " + e.Message);
			if (onError != null) onError(Errors.UNKNOWN_ERROR);
			return true;
		}
		data.OnSaved();
		if (onComplete != null) onComplete();
		return true;
	}

	static void Load(string file, Action<BinaryReader> onData, Action onComplete, Action<Errors> onError) {
		byte[] payload;
		Errors error = Read(PathOf(file), out payload);
		if (error != Errors.NONE) {
			if (onError != null) onError(error);
			return;
		}
		using (var br = new BinaryReader(new MemoryStream(payload))) {
			if (onData != null) onData(br);
		}
		if (onComplete != null) onComplete();
	}

	static Errors Read(string path, out byte[] payload) {
		payload = null;
		if (!File.Exists(path)) return Errors.FILE_NOT_FOUND;
		try {
			using (var br = new BinaryReader(File.OpenRead(path))) {
				if (br.BaseStream.Length < 12 || br.ReadInt32() != FILE_MAGIC) return Errors.FILE_CORRUPTED;
				int length = br.ReadInt32();
				int checksum = br.ReadInt32();
				if (length < 0 || length != br.BaseStream.Length - 12) return Errors.FILE_CORRUPTED;
				payload = br.ReadBytes(length);
				if (Checksum(payload) != checksum) {
					payload = null;
					return Errors.FILE_CORRUPTED;
				}
			}
		}
		catch (IOException) {
			return Errors.UNKNOWN_ERROR;
		}
		return Errors.NONE;
	}
}
