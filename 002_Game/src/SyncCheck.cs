/*
 * After each render of the attached camera, draws a small white diamond moving in a circle around
 * the screen centre, so stalls and skipped frames can be seen.
 */
using UnityEngine;

public class SyncCheck : MonoBehaviour 
{
	public Material mat;

	float frame = 0;

	void OnPostRender()
	{
		frame ++;
		float s = 0.1f;
		// The radius is 0.3 of the viewport, and one lap takes about 63 frames (2π × 10);
		// subtracting s/2 centres the 0.1-wide diamond on the circle.
		float x = 0.5f + Mathf.Cos(frame/10)*0.3f - s/2;
		float y = 0.5f + Mathf.Sin(frame/10)*0.3f - s/2;
		if (!mat)
		{
			Debug.LogError("Please Assign a material on the inspector");
			return;
		}
		GL.PushMatrix();
		mat.SetPass(0);
		GL.LoadOrtho();
		GL.Begin(GL.QUADS);              
		GL.Color(Color.white);          
		GL.Vertex3(x     , s / 2 + y, 0);
		GL.Vertex3(s / 2 + x, s + y, 0);
		GL.Vertex3(s + x, s / 2 + y, 0);
		GL.Vertex3(s / 2 + x, y, 0);
		GL.End(); 
		GL.PopMatrix ();
	}
}
