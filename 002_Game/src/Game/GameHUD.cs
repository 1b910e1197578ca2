using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game {
	/// <summary>
	/// The match HUD: score, clock, commentary line and tactic feedback, and the screens between
	/// the phases of play (through EndTimeScreen). A match-flow screen that has no countdown of its
	/// own (full time) moves on by itself after flowScreenTime seconds; so does any screen when the
	/// scene has no EndTimeScreen to show it.
	/// </summary>
	public class GameHUD : MonoBehaviour {
		public static GameHUD _;
		public static GameHUD instance { get { return _; } }

		public GameObject hud;
		public Text homeScore, awayScore, clock, commentary, tacticHome, tacticAway;
		/// <summary>Seconds a match-flow screen without its own countdown stays up.</summary>
		public float flowScreenTime = 10f;

		/// <summary>Periods kicked off so far: 1 and 2 the halves, 3 and 4 those of extra time.</summary>
		int period;
		bool clockRunning;
		int shownHome, shownAway;
		string shownCommentary = string.Empty;

		Action flowCallback;
		float flowCallbackAt = -1f;
		float commentaryUntil = -1f;
		int framesResolved, framesDropped, frameErrors;

		void Awake() {
			_ = this;
		}

		public void FirstUpdate() {
			ShowHUD(true);
			Refresh();
		}

		public void StepUpdate() {
			Refresh();
			ReportPlay();
			if (commentary != null && commentaryUntil >= 0f && Platform.gameTime > commentaryUntil) {
				commentary.text = string.Empty;
				commentaryUntil = -1f;
			}
			if (EndTimeScreen._ != null) EndTimeScreen._.StepUpdate();
			if (flowCallback != null && Platform.gameTime >= flowCallbackAt) Callback();
		}

		void Refresh() {
			if (Referee._ != null) {
				if (homeScore != null) homeScore.text = Referee._.scoreHome.ToString();
				if (awayScore != null) awayScore.text = Referee._.scoreAway.ToString();
			}
			if (clock != null) clock.text = ClockText();
		}

		/// <summary>
		/// Logs what the HUD shows as play goes on: each kick-off of a period (the clock starting
		/// from full) and each goal with the minute of the match it came in.
		/// </summary>
		void ReportPlay() {
			bool running = !Clock.paused;
			if (running && !clockRunning && Clock.timeNormalized >= 1f) {
				period++;
				UnityEngine.Debug.Log("HUD kick-off, period " + period + ", " + Score());
			}
			clockRunning = running;
			if (Referee._ == null) return;
			if (Referee._.scoreHome != shownHome || Referee._.scoreAway != shownAway) {
				string side = Referee._.scoreHome != shownHome ? "home" : "away";
				shownHome = Referee._.scoreHome;
				shownAway = Referee._.scoreAway;
				UnityEngine.Debug.Log("HUD goal " + side + ", minute " + Minute() + ", " + Score());
			}
		}

		/// <summary>The minute of the match: halves of 45, periods of extra time of 15.</summary>
		int Minute() {
			int length = period > 2 ? 15 : 45;
			int start = period > 2 ? 90 + (period - 3) * 15 : (period - 1) * 45;
			return start + Mathf.Max(1, Mathf.CeilToInt((1f - Clock.timeNormalized) * length));
		}

		static string Score() {
			if (Referee._ == null) return string.Empty;
			string score = "home " + Referee._.scoreHome + " - " + Referee._.scoreAway + " away";
			if (Referee._.penaltiesHome > 0 || Referee._.penaltiesAway > 0)
				score += " (penalties " + Referee._.penaltiesHome + " - " + Referee._.penaltiesAway + ")";
			return score;
		}

		/// <summary>The clock as the HUD shows it: minutes and seconds left (added time with a plus).</summary>
		public static string ClockText() {
			float t = Clock.time;
			int secs = Mathf.Abs(Mathf.CeilToInt(t));
			return (t < 0f ? "+" : "") + (secs / 60) + ":" + (secs % 60).ToString("00");
		}

		public void ShowHUD(bool show) {
			if (hud != null) hud.SetActive(show);
		}

		public void ShowPauseScreen(bool show, Action onResume) {
			if (EndTimeScreen._ == null) return;
			if (show) EndTimeScreen._.Show(EndTimeScreen.MessageScreenTypes.pause, onResume);
			else EndTimeScreen._.Hide();
		}

		public void ShowEndTimeScreen(bool show, EndTimeScreen.MessageScreenTypes type, Action callback = null) {
			if (!show) {
				if (EndTimeScreen._ != null) EndTimeScreen._.Hide();
				return;
			}
			if (EndTimeScreen._ == null) {
				if (callback != null) callback();
				return;
			}
			EndTimeScreen._.Show(type, callback);
		}

		/// <summary>Shows a screen between phases of play; the callback runs once when the screen moves on.</summary>
		public void ShowMatchFlowScreen(bool show, EndTimeScreen.MessageScreenTypes type, Action callback) {
			if (!show) {
				ShowEndTimeScreen(false, type);
				return;
			}
			UnityEngine.Debug.Log("HUD " + type + ", " + Score() + (type == EndTimeScreen.MessageScreenTypes.fullTime ? ", ball " + Game.Ball._.pos.ToString("F6") : ""));
			flowCallback = callback;
			Action once = Callback;
			if (EndTimeScreen._ != null) EndTimeScreen._.Show(type, once);
			// Full time has no countdown on the screen; without a screen nothing counts down at all.
			bool timed = EndTimeScreen._ != null && type != EndTimeScreen.MessageScreenTypes.fullTime;
			flowCallbackAt = timed ? float.MaxValue : Platform.gameTime + flowScreenTime;
		}

		/// <summary>The screen moves on (its own countdown or skip, or flowScreenTime): it goes away first.</summary>
		void Callback() {
			if (EndTimeScreen._ != null) EndTimeScreen._.Hide();
			Action cb = flowCallback;
			flowCallback = null;
			flowCallbackAt = -1f;
			if (cb != null) cb();
		}

		public void ShowDisconnectionScreen(string info) {
			if (EndTimeScreen._ != null) EndTimeScreen._.ShowDisconnection(info);
		}

		public void SetCommentaryMessage(string message, float seconds) {
			// A new message is logged; one that only counts on (a drill's time and score) is not.
			if (System.Text.RegularExpressions.Regex.Replace(message, "[0-9]", "") != System.Text.RegularExpressions.Regex.Replace(shownCommentary, "[0-9]", ""))
				UnityEngine.Debug.Log("HUD commentary: " + message);
			shownCommentary = message;
			if (commentary != null) commentary.text = message;
			commentaryUntil = Platform.gameTime + seconds;
		}

		/// <summary>Counts the netplay steps: resolved, dropped for want of remote input, or failed (code 2).</summary>
		public void RegisterFrameResolution(bool finished, int code) {
			if (code == 2) frameErrors++;
			else if (finished) framesResolved++;
			else framesDropped++;
		}

		/// <summary>Flashes the side's tactic name: its alpha follows t (0 hides it).</summary>
		public void TacticSelectionFeedback(float t, bool home) {
			Text label = home ? tacticHome : tacticAway;
			if (label == null) return;
			Tactic tactic = home ? TacticsManager.home : TacticsManager.away;
			string text = tactic != null ? tactic.name : string.Empty;
			if (label.text != text) UnityEngine.Debug.Log("HUD tactic " + (home ? "home" : "away") + " " + text);
			label.text = text;
			Color c = label.color;
			c.a = Mathf.Clamp01(t);
			label.color = c;
		}
	}
}
