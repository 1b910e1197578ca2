/*
 * Base snapshot that remembers the recordable object it belongs to; target is set only at
 * construction.
 */
using UnityEngine;


public class FrameStateRecord {
	public FrameStateRecord (IRecordable target) {
		this.target = target;
	}
	
	public IRecordable target { get; private set; }
}
