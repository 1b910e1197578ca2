/*
 * Runs matchmaking over a lobby folder of plain files that programs on this machine share.
 * PostRequest handles each request by type and completes or fails it before returning. Startup
 * must be posted first: it creates the folder and sets started, and every later request except
 * Cancel fails with NotStarted until then. Create advertises a session file and makes it
 * currentSession. Join claims the session's single guest file, and Leave deletes files according
 * to role. The static fields started, found, lastError and currentSession hold all state, and file
 * errors turn into NotConnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The online sessions that Matchmaking finds, creates, joins and leaves. Sessions live in a lobby
/// folder that the programs on this machine share (lobbyPath): a session is a file with its host's
/// address and port; a guest joins by creating the session's guest file (only one can), so both
/// sides see two members; invitations are files too. Requests complete when they are posted.
/// </summary>
public static class Matching {
	public enum ErrorCode {
		NotStarted,
		ConnectionFailed,
		NotConnected,
		GameOutOfDate,
		SessionOutOfDate,
		NotSignedIn,
		AccountAgeRestricted,
		AccountUnelligible,
		SessionUnavailable,
		SessionInvalid,
		FailedToJoin,
		SessionCreationFailed,
		Unknown
	}

	public class Member {
		public string memberName { get; private set; }
		public Member(string name) { memberName = name; }
	}

	public class Session {
		public string id { get; private set; }
		public string hostName { get; private set; }
		public string hostAddress { get; private set; }
		public ushort port { get; private set; }
		public bool isPrivate { get; private set; }
		/// <summary>Whether this program hosts the session.</summary>
		public bool isHost { get; private set; }

		internal Session(string id, string hostName, string hostAddress, ushort port, bool isPrivate, bool isHost) {
			this.id = id;
			this.hostName = hostName;
			this.hostAddress = hostAddress;
			this.port = port;
			this.isPrivate = isPrivate;
			this.isHost = isHost;
		}

		/// <summary>
		/// Each session's files share its id and differ by extension, for example
		/// "&lt;id&gt;.session", "&lt;id&gt;.guest" and "&lt;id&gt;.locked" in lobbyPath.
		/// </summary>
		internal string file { get { return Path.Combine(lobbyPath, id + ".session"); } }
		internal string guestFile { get { return Path.Combine(lobbyPath, id + ".guest"); } }
		internal string lockFile { get { return Path.Combine(lobbyPath, id + ".locked"); } }

		/// <summary>
		/// Null when the guest file cannot be read; a missing file throws FileNotFoundException,
		/// which is an IOException.
		/// </summary>
		string guestName { get { try { return File.ReadAllText(guestFile).Trim(); } catch (IOException) { return null; } } }

		/// <summary>The host, and the guest once one has joined; read from the lobby each time.</summary>
		public int membersCount { get { return File.Exists(file) ? (File.Exists(guestFile) ? 2 : 1) : 0; } }

		/// <summary>
		/// The conditional binds loosest, so a guest reads the guest file and falls back to
		/// playerName only when that read gives null.
		/// </summary>
		public Member GetSelf() { return new Member(isHost ? hostName : guestName ?? playerName); }
		/// <summary>
		/// For a host, the name stays null until a guest file exists.
		/// </summary>
		public Member GetOpponent() { return new Member(isHost ? guestName : hostName); }

		/// <summary>
		/// Equality is by id alone, so the guest's own copy made in Join equals the Session it was
		/// built from.
		/// </summary>
		public override bool Equals(object obj) { var s = obj as Session; return s != null && s.id == id; }
		public override int GetHashCode() { return id.GetHashCode(); }
		public override string ToString() { return id + " (" + hostName + " at " + hostAddress + ":" + port + ")"; }
	}

	/// <summary>The lobby shared by the programs of this machine.</summary>
	public static string lobbyPath = Path.Combine(Path.GetTempPath(), "netplay-lobby");
	/// <summary>This program's name in the lobby.</summary>
	public static string playerName = "Player-" + System.Diagnostics.Process.GetCurrentProcess().Id;
	/// <summary>Sessions older than this (seconds) are left out of searches.</summary>
	public static double sessionLifetime = 600;

	/// <summary>
	/// Set only by a Startup request and never cleared.
	/// </summary>
	static bool started;
	static Session[] found = new Session[0];
	/// <summary>
	/// Written by Fail and reset to Unknown by ClearError.
	/// </summary>
	static ErrorCode lastError = ErrorCode.Unknown;

	public static Session currentSession { get; private set; }
	public static bool inSession { get { return currentSession != null; } }
	public static bool isHost { get { return currentSession != null && currentSession.isHost; } }
	/// <summary>Whether another program has invited this one to its session.</summary>
	public static bool receivedInvitation { get { return started && FindInvitation() != null; } }

	public static Session[] GetFoundSessionsList() { return found; }

	public static void ClearError() { lastError = ErrorCode.Unknown; }

	public static class Requests {
		public class Startup : AsyncRequestBase<ErrorCode> { }
		public class SearchForSessions : AsyncRequestBase<ErrorCode> { }
		public class LeaveSession : AsyncRequestBase<ErrorCode> { }
		public class InviteToSession : AsyncRequestBase<ErrorCode> { }
		public class CreatePublicSession : AsyncRequest<Session, ErrorCode> { }
		public class CreatePrivateSession : AsyncRequest<Session, ErrorCode> { }
		public class AcceptInvitation : AsyncRequest<Session, ErrorCode> { }
		public class JoinSession : AsyncRequest<Session, ErrorCode> {
			public Session session { get; private set; }
			public JoinSession(Session session) { this.session = session; }
		}
		public class LockSession : AsyncRequestBase<ErrorCode> {
			public Session session { get; private set; }
			public LockSession(Session session) { this.session = session; }
		}
		public class Cancel : AsyncRequestBase<ErrorCode> {
			public AsyncRequestBase<ErrorCode> toCancel { get; private set; }
			public Cancel(AsyncRequestBase<ErrorCode> toCancel) { this.toCancel = toCancel; }
		}
	}

	/// <summary>Carries a request out; it is done, or failed with its error, when this returns.</summary>
	public static void PostRequest(AsyncRequestBase<ErrorCode> request) {
		try {
			// Cancel is checked before started, so it works even before Startup.
			if (request is Requests.Cancel) {
				var toCancel = ((Requests.Cancel)request).toCancel;
				if (toCancel != null && toCancel.pending) toCancel.Cancel();
				// Cancelling the matching leaves the session it advertised or joined.
				Leave();
				request.Done();
			}
			else if (request is Requests.Startup) {
				Directory.CreateDirectory(lobbyPath);
				started = true;
				request.Done();
			}
			else if (!started) Fail(request, ErrorCode.NotStarted);
			else if (request is Requests.SearchForSessions) {
				found = Search();
				request.Done();
			}
			else if (request is Requests.CreatePublicSession) Create((Requests.CreatePublicSession)request, false);
			else if (request is Requests.CreatePrivateSession) Create((Requests.CreatePrivateSession)request, true);
			else if (request is Requests.JoinSession) Join((Requests.JoinSession)request, ((Requests.JoinSession)request).session);
			else if (request is Requests.AcceptInvitation) Accept((Requests.AcceptInvitation)request);
			else if (request is Requests.InviteToSession) Invite(request);
			else if (request is Requests.LockSession) {
				File.WriteAllText(((Requests.LockSession)request).session.lockFile, playerName);
				request.Done();
			}
			else if (request is Requests.LeaveSession) {
				Leave();
				request.Done();
			}
			else Fail(request, ErrorCode.Unknown);
		}
		catch (IOException e) {
			Debug.LogWarning("Matching: " + e.Message);
			// Only a request that is still pending is failed here; one already completed or failed
			// keeps its outcome.
			if (request.pending) Fail(request, ErrorCode.NotConnected);
		}
		catch (UnauthorizedAccessException e) {
			Debug.LogWarning("Matching: " + e.Message);
			if (request.pending) Fail(request, ErrorCode.NotConnected);
		}
	}

	static void Fail(AsyncRequestBase<ErrorCode> request, ErrorCode error) {
		lastError = error;
		request.Failed(error);
	}

	static Session Read(string file) {
		var fields = new Dictionary<string, string>();
		foreach (var line in File.ReadAllLines(file)) {
			int space = line.IndexOf(' ');
			// Each line is "name value", split at the first space; a line without a space or
			// starting with one is skipped, and a repeated name keeps its last value.
			if (space > 0) fields[line.Substring(0, space)] = line.Substring(space + 1);
		}
		string id = Path.GetFileNameWithoutExtension(file);
		// A missing field throws KeyNotFoundException and a non-numeric port throws
		// FormatException. The session counts as hosted here when its host name equals this
		// program's playerName.
		return new Session(id, fields["host"], fields["address"], ushort.Parse(fields["port"]), fields["private"] == "1", fields["host"] == playerName);
	}

	/// <summary>Open public sessions of other programs: no guest yet, not locked, not too old.</summary>
	static Session[] Search() {
		var sessions = new List<Session>();
		// Files are visited oldest write first, so the returned array keeps that order.
		foreach (var file in Directory.GetFiles(lobbyPath, "*.session").OrderBy(f => File.GetLastWriteTimeUtc(f))) {
			// For example, with sessionLifetime 600, a file last written 660 seconds ago is
			// skipped.
			if ((DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalSeconds > sessionLifetime) continue;
			Session s;
			try { s = Read(file); }
			catch (Exception e) when (e is IOException || e is KeyNotFoundException || e is FormatException) { continue; }
			// Private sessions, this program's own sessions, and sessions that already have a
			// guest or a lock are left out.
			if (s.isPrivate || s.isHost || File.Exists(s.guestFile) || File.Exists(s.lockFile)) continue;
			sessions.Add(s);
		}
		return sessions.ToArray();
	}

	static void Create(AsyncRequest<Session, ErrorCode> request, bool isPrivate) {
		// Any session this program hosts or has joined is left before the new one is advertised.
		Leave();
		// A port that is free now, for the host's connection.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// The "N" format gives 32 hex digits with no hyphens, which serves as both the id and the
		// file name stem.
		var session = new Session(Guid.NewGuid().ToString("N"), playerName, "127.0.0.1", port, isPrivate, true);
		File.WriteAllLines(session.file, new[] {
			"host " + playerName, "address " + session.hostAddress, "port " + port, "private " + (isPrivate ? "1" : "0")
		});
		currentSession = session;
		request.Done(session);
	}

	static void Join(AsyncRequest<Session, ErrorCode> request, Session session) {
		if (session == null || !File.Exists(session.file)) {
			Fail(request, ErrorCode.SessionUnavailable);
			return;
		}
		try {
			// CreateNew throws when the guest file already exists, so only the first program to
			// create it joins and any later one gets FailedToJoin.
			using (var guest = new FileStream(session.guestFile, FileMode.CreateNew))
			using (var w = new StreamWriter(guest)) w.Write(playerName);
		}
		catch (IOException) {
			Fail(request, ErrorCode.FailedToJoin);
			return;
		}
		// The old session is left only after the claim succeeds, so a failed join keeps it.
		Leave();
		// This is a fresh copy with isHost false, because Read can mark a session as hosted when
		// host names match.
		currentSession = new Session(session.id, session.hostName, session.hostAddress, session.port, session.isPrivate, false);
		request.Done(currentSession);
	}

	/// <summary>Invites another program: the invitation names this program's session.</summary>
	static void Invite(AsyncRequestBase<ErrorCode> request) {
		if (currentSession == null) {
			Fail(request, ErrorCode.SessionInvalid);
			return;
		}
		// The invitation is named after the session id and holds the inviter's name; any other
		// program in the lobby can accept it.
		File.WriteAllText(Path.Combine(lobbyPath, currentSession.id + ".invite"), playerName);
		request.Done();
	}

	static string FindInvitation() {
		if (!Directory.Exists(lobbyPath)) return null;
		foreach (var file in Directory.GetFiles(lobbyPath, "*.invite")) {
			string from;
			try { from = File.ReadAllText(file).Trim(); }
			catch (IOException) { continue; }
			// Invitations written by this program are skipped, and the first other one found is
			// returned.
			if (from != playerName) return file;
		}
		return null;
	}

	static void Accept(AsyncRequest<Session, ErrorCode> request) {
		string invitation = FindInvitation();
		if (invitation == null) {
			Fail(request, ErrorCode.SessionUnavailable);
			return;
		}
		// The invitation is removed before the session is checked, so an invitation to a vanished
		// session is used up and still fails.
		File.Delete(invitation);
		string sessionFile = Path.Combine(lobbyPath, Path.GetFileNameWithoutExtension(invitation) + ".session");
		if (!File.Exists(sessionFile)) {
			Fail(request, ErrorCode.SessionUnavailable);
			return;
		}
		Join(request, Read(sessionFile));
	}

	/// <summary>Leaves the current session: a host removes it, a guest removes its guest file.</summary>
	static void Leave() {
		Session s = currentSession;
		// currentSession is cleared before any deletion, so the program is out of the session even
		// if a deletion throws.
		currentSession = null;
		if (s == null) return;
		if (s.isHost) {
			// A host deletes the session, guest, lock and invitation files, so membersCount reads
			// 0 on the guest's side.
			File.Delete(s.file);
			File.Delete(s.guestFile);
			File.Delete(s.lockFile);
			File.Delete(Path.Combine(lobbyPath, s.id + ".invite"));
		}
		else File.Delete(s.guestFile);
	}
}
