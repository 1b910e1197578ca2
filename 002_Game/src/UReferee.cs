using UnityEngine;
using Game;

/// <summary>
/// The engine side of the referee: it makes the Game.Referee, steps it, gives it the length of
/// the halves, and shows what it signals (the exclusion circle at set plays, the marked player,
/// cards, the practice warning).
/// </summary>
public class UReferee : MonoBehaviour, RefereePlatform {
	public static UReferee _;

	/// <summary>Clock seconds in a half, and in a half of extra time.</summary>
	public int halfDuration = 180;
	public int extraTimeHalfDuration = 60;

	public GameObject exclusionCircle;
	public GameObject playerMarker;
	public GameObject yellowCard;
	public GameObject redCard;
	public GameObject practiceWarning;

	Referee referee;

	public int defaultDuration { get { return halfDuration; } }
	public int extraTimeDuration { get { return extraTimeHalfDuration; } }
	public Game.Player markedPlayer { get; private set; }

	void Awake() {
		_ = this;
	}

	void Start() {
		referee = new Referee(this);
	}

	public void StepUpdate() {
		referee.Update();
	}

	public void ShowExclusionCircle(Vector3 pos, float size) {
		if (exclusionCircle == null) return;
		exclusionCircle.SetActive(size > 0f);
		exclusionCircle.transform.position = Global._.MapGameToWorldSpace(pos);
		exclusionCircle.transform.localScale = Vector3.one * size * 2f;
	}

	public void MarkPlayer(Game.Player p) {
		markedPlayer = p;
		if (playerMarker != null) playerMarker.SetActive(true);
	}

	public void UnMarkPlayer(Game.Player p) {
		if (markedPlayer != p) return;
		markedPlayer = null;
		if (playerMarker != null) playerMarker.SetActive(false);
	}

	public void ShowYellowCard(Game.Player p) { Show(yellowCard); }
	public void ShowRedCard(Game.Player p) { Show(redCard); }
	public void BallPracticeWarning() { Show(practiceWarning); }

	void Show(GameObject o) {
		if (o != null) o.SetActive(true);
	}
}
