/*
 * Resizes and moves a practice barrier. Start records the collider's starting size, and
 * ScaleToSize divides by that size to scale the sibling "target" mesh.
 */
using UnityEngine;

public class PracticeBarrier : Barrier
{
	private Vector3 initialSize = Vector3.zero;
	
	protected override void Start()
	{
		base.Start();
		initialSize = collider.bounds.size;
	}
	
	public void ScaleToSize(Vector3 size)
	{
		transform.localScale = size;
		var mesh = transform.parent.Find("target");
		// The mesh's x axis takes the z ratio, and its z axis takes the x ratio.
		mesh.localScale = new Vector3(size.z/initialSize.z, size.y/initialSize.y, size.x/initialSize.x);
		mesh.localPosition = -Vector3x.Y*initialSize.y*mesh.localScale.y*0.5f;
	}
	
	public void ResetToDefaultSize()
	{
		ScaleToSize(initialSize);
	}
	
	public void PlaceAt(Vector3 newPos)
	{
		transform.parent.position = Global._.MapGameToWorldSpace(newPos);
	}
}
