/*
 * Declares the abstract Entity contract (a network flag mask, position, velocity and facing) and
 * NullEntity, whose only state is a settable position. NullEntity's facing stays Vector3x.Z and
 * its velocity stays zero, and writes to either are ignored.
 */
using UnityEngine;
using System;
using Debug = System.Diagnostics.Debug;
using DebugTimer = System.Diagnostics.Stopwatch;

using Vec3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace Game {
	public class NullEntity : Entity {
		
		Vec3 _pos;
		
		public NullEntity() {
		}
		
		public override Entity.NetMask netMask { get { return NetMask.facing; } }
		
		public override Vec3 facing {
			get { return Vector3x.Z; }
			set {  }
		}
		
		public override Vec3 vel {
			get { return Vec3.zero; }
			set {  }
		}
		
		public override Vec3 pos {
			get { return _pos; }
			set { _pos = value; }
		}
		
	}
	
	public abstract class Entity : ProcThread {
		[Flags]
		public enum NetMask {
			/// <summary>
			/// These values are bit flags and can be combined; NullEntity reports only facing.
			/// </summary>
			pos = 1,
			facing = 2,
			posFromVel = 4
		}
		
		public abstract NetMask netMask { get; }
		public abstract Vec3 pos { get; set; }
		/// <summary>
		/// posND returns pos unless a subclass overrides it.
		/// </summary>
		public virtual Vec3 posND { get { return pos; } }
		public abstract Vec3 vel { get; set; }
		public abstract Vec3 facing { get; set; }
	}
}
