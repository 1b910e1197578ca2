using System.Collections.Generic;
using UnityEngine;

namespace Game {
	/// <summary>
	/// The marks slide tackles leave on the grass: a mark is added where a slide starts and
	/// follows the slider. In Clean mode the referee clears them at restarts.
	/// </summary>
	public class TackleMarks {
		public enum DisplayMode {
			Clean
		}

		public const int MaxMarks = 32;

		public struct Mark {
			public Vector3 start;
			public Vector3 end;
			public Vector3 facing;
		}

		static TackleMarks instance;
		public static TackleMarks _ { get { return instance ?? (instance = new TackleMarks()); } }

		public DisplayMode mode = DisplayMode.Clean;
		readonly List<Mark> marks = new List<Mark>();

		public IList<Mark> all { get { return marks; } }

		/// <summary>Adds a mark; -1 when all MaxMarks are in use.</summary>
		public int AddMark(Vector3 pos, Vector3 facing) {
			if (marks.Count >= MaxMarks) return -1;
			marks.Add(new Mark { start = pos, end = pos, facing = facing });
			return marks.Count - 1;
		}

		public void UpdatePos(int id, Vector3 pos) {
			if (id < 0 || id >= marks.Count) return;
			Mark m = marks[id];
			m.end = pos;
			marks[id] = m;
		}

		public void Clear() {
			marks.Clear();
		}
	}
}
