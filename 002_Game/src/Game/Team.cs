/*
 * Team holds only a reference to its Captain, and nothing in this class sets that reference.
 */
using UnityEngine;
using System;


using Debug = System.Diagnostics.Debug;
using DebugTimer = System.Diagnostics.Stopwatch;

using Vec3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

using Vectrosity;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace Game {
	public class Team {
		public Captain captain;
	}
}
