using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A formation: for each of 20 areas, the position of each of the 11 spots (spot 0 is the keeper).
/// Areas 0 to 11 are where the ball is, a grid of 3 columns (left, centre, right) by 4 rows from
/// the team's own goal line; areas 12 to 19 are the set plays (TKO, DKO, TGK, DGK, DCL, TCL, DCR,
/// TCR: take or defend a kick-off, goal kick, corner on the left or right). Positions are laid out
/// for a team that plays upwards (own goal at -z); flip mirrors them for the other end.
///
/// The file is text: "formation 4 4 2" (the lines of outfielders, which is the tactic's name),
/// "interpolation N", then one line per area: its number or set-play name and the 11 positions
/// as "x z" pairs.
/// </summary>
public class Tactic {
	public const int BallAreas = 12, Areas = 20, Spots = 11;
	const int Columns = 3, Rows = 4, FirstSetPlay = 12;
	static readonly string[] setPlayNames = { "TKO", "DKO", "TGK", "DGK", "DCL", "TCL", "DCR", "TCR" };

	public TacticID ID { get; private set; }
	/// <summary>The formation's lines of outfielders, such as "4 4 2".</summary>
	public string name { get; private set; }
	/// <summary>The data file's name (TacticDatabase file).</summary>
	public string file { get; private set; }

	readonly Vector3[,] positions = new Vector3[Areas, Spots];
	int interpolation = 1;

	public Tactic(TacticID id, string file, string text) {
		ID = id;
		this.file = file;
		Parse(text);
	}

	void Parse(string text) {
		var filled = new bool[Areas];
		foreach (string raw in text.Split('\n')) {
			string[] parts = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) continue;
			if (parts[0] == "formation") {
				name = string.Join(" ", parts, 1, parts.Length - 1);
			}
			else if (parts[0] == "interpolation") {
				interpolation = int.Parse(parts[1], CultureInfo.InvariantCulture);
			}
			else {
				int area = AreaIndex(parts[0]);
				if (parts.Length != 1 + Spots * 2) throw new FormatException("Tactic " + file + ": area " + parts[0] + " needs " + Spots + " positions");
				for (int s = 0; s < Spots; s++)
					positions[area, s] = new Vector3(float.Parse(parts[1 + s * 2], CultureInfo.InvariantCulture), 0f, float.Parse(parts[2 + s * 2], CultureInfo.InvariantCulture));
				filled[area] = true;
			}
		}
		if (name == null) throw new FormatException("Tactic " + file + ": no formation line");
		for (int a = 0; a < Areas; a++)
			if (!filled[a]) throw new FormatException("Tactic " + file + ": area " + AreaName(a) + " missing");
	}

	static int AreaIndex(string label) {
		int i = Array.IndexOf(setPlayNames, label);
		return i >= 0 ? FirstSetPlay + i : int.Parse(label, CultureInfo.InvariantCulture);
	}

	static string AreaName(int area) {
		return area >= FirstSetPlay ? setPlayNames[area - FirstSetPlay] : area.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>The text of the file, as Parse reads it.</summary>
	public string Serialise() {
		var sb = new StringBuilder();
		sb.Append("formation ").Append(name).Append('\n');
		sb.Append("interpolation ").Append(interpolation.ToString(CultureInfo.InvariantCulture)).Append('\n');
		for (int a = 0; a < Areas; a++) {
			sb.Append(AreaName(a));
			for (int s = 0; s < Spots; s++)
				sb.Append(' ').Append(positions[a, s].x.ToString("0.00", CultureInfo.InvariantCulture))
				  .Append(' ').Append(positions[a, s].z.ToString("0.00", CultureInfo.InvariantCulture));
			sb.Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>Saves the tactic, as the editor changed it, over its file in Assets/Tactics.</summary>
	public void WriteToFile() {
		string path = Path.Combine(Application.dataPath, "Tactics", file + ".txt");
		File.WriteAllText(path, Serialise());
		Debug.Log("Tactic " + file + " saved to " + path);
	}

	/// <summary>0: the position of the area the ball is in; 1: blended between the areas' centres; 2: blended with easing.</summary>
	public int GetInterpolation() { return interpolation; }
	public void SetInterpolation(int mode) { interpolation = mode; }

	static Vector3 Flip(Vector3 v, bool flip) { return flip ? new Vector3(-v.x, v.y, -v.z) : v; }

	// Grid coordinates of a point: column and row, 0 at the centre of the first area.
	static float GridX(Vector3 p) { return (p.x + Tunables.pitchWidth) / (2f * Tunables.pitchWidth / Columns) - 0.5f; }
	static float GridZ(Vector3 p) { return (p.z + Tunables.pitchLength) / (2f * Tunables.pitchLength / Rows) - 0.5f; }

	static int AreaOf(Vector3 p) {
		int c = Mathf.Clamp(Mathf.RoundToInt(GridX(p)), 0, Columns - 1);
		int r = Mathf.Clamp(Mathf.RoundToInt(GridZ(p)), 0, Rows - 1);
		return r * Columns + c;
	}

	/// <summary>The spot's place with the ball at point, blended between areas as the interpolation says.</summary>
	public Vector3 GetTacticalPosition(Vector3 point, int spot, bool flip) {
		Vector3 p = Flip(point, flip);
		if (interpolation == 0) return Flip(positions[AreaOf(p), spot], flip);
		float gx = Mathf.Clamp(GridX(p), 0f, Columns - 1), gz = Mathf.Clamp(GridZ(p), 0f, Rows - 1);
		int c0 = Mathf.Min((int)gx, Columns - 2), r0 = Mathf.Min((int)gz, Rows - 2);
		float fx = gx - c0, fz = gz - r0;
		if (interpolation == 2) {
			fx = Ease(fx);
			fz = Ease(fz);
		}
		Vector3 near = Vector3.Lerp(positions[r0 * Columns + c0, spot], positions[r0 * Columns + c0 + 1, spot], fx);
		Vector3 far = Vector3.Lerp(positions[(r0 + 1) * Columns + c0, spot], positions[(r0 + 1) * Columns + c0 + 1, spot], fx);
		return Flip(Vector3.Lerp(near, far, fz), flip);
	}

	static float Ease(float t) {
		if (Tunables._ == null || Tunables._.ai == null || Tunables._.ai.aiTacticsInterpolation == null) return Mathf.SmoothStep(0f, 1f, t);
		return Tunables._.ai.aiTacticsInterpolation.f(t * 2f - 1f) * 0.5f + 0.5f;
	}

	/// <summary>The spot's place in the area the ball is in, without blending.</summary>
	public Vector3 GetTacticalPositionRaw(Vector3 point, int spot, bool flip) {
		return Flip(positions[AreaOf(Flip(point, flip)), spot], flip);
	}

	/// <summary>The spot's place in the given area.</summary>
	public Vector3 GetTacticalPositionRaw(int area, int spot, bool flip) {
		return Flip(positions[area, spot], flip);
	}

	/// <summary>Moves the spot's place in the area the ball is in (the tactic editor).</summary>
	public void SetTacticalPositionRaw(Vector3 point, int spot, bool flip, Vector3 pos) {
		positions[AreaOf(Flip(point, flip)), spot] = Flip(new Vector3(pos.x, 0f, pos.z), flip);
	}

	public Vector3 GetTacticalPosition_KickOff(int spot, bool taking, bool flip) {
		return GetTacticalPositionRaw(taking ? FirstSetPlay : FirstSetPlay + 1, spot, flip);
	}

	public Vector3 GetTacticalPosition_GoalKick(int spot, bool taking, bool flip) {
		return GetTacticalPositionRaw(taking ? FirstSetPlay + 2 : FirstSetPlay + 3, spot, flip);
	}
}
