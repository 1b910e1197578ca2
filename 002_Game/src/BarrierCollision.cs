/*
 * Value type holding a barrier's bounce, transform and surface flags; defaultBC is an all-default
 * instance.
 */
using UnityEngine;

public struct BarrierCollision
{
	public float bounce;
	public Vector3 localScale;
	public Vector3 position;
	public Quaternion orientation;
	public bool isNetting;
	public bool isTopOfNet;
	public bool isPractice;
	public bool isAdvertising;

	public static BarrierCollision defaultBC = new BarrierCollision();
}
