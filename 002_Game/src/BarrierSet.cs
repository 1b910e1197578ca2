/*
 * Groups barriers under one game object and its collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarrierSet
{
	public GameObject			gameObject;
	public Collider				collider;
	public List<Barrier>		list = new List<Barrier>();
}
