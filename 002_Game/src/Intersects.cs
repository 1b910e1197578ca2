/*
 * Static geometry helpers on UnityEngine.Vector3, plus a few on Vec3, that return parameters t
 * along a segment A→B, where t 0 is A and t 1 is B. They cover closest points, point-to-AABB
 * distance, segment-versus-sphere roots, and line intersections in the XZ plane.
 * CapsuleAABBIntersect combines them: it finds the first t at which a sphere of radius r moving
 * from A to B touches an origin-centred box with half-extents S. It tests six expanded face
 * planes, twelve edge cylinders and eight corner spheres, and returns the minimum; rejected tests
 * give +∞ so that Min ignores them.
 */
using System;
using UnityEngine;

public class Intersects
{
	/// <summary>
	/// Returns the unclamped t of the point on line AB closest to P, using x and z only. Example: A
	/// (0,0,0), B (2,0,0) and P (1,0,5) give 2/4 = 0.5. If A and B coincide in XZ, the denominator
	/// is 0.
	/// </summary>
	public static float ClosestPointToLineXZT(Vector3 A, Vector3 B, Vector3 P)
	{ // credit http://stackoverflow.com/questions/1909646/python-formula-to-find-point-on-a-line-closest-to-another-point
		A-=P;
		B-=P;
		return (A.x*A.x-B.x*A.x+A.z*(A.z-B.z))/(A.x*A.x-2*B.x*A.x+B.x*B.x+(A.z-B.z)*(A.z-B.z));
	}
	/// <summary>
	/// Squared distance between point C and AABB.
	/// </summary>
	public static float Distance2ToAABB(Vector3 min, Vector3 max, Vector3 C) // source http://wiki.businessballs.com/mediawiki/index.php?title=Collision_detection#Sphere_versus_AABB
	{
		float distance;
		float distance2 = 0;
		// Adds the squared overshoot on each axis that lies outside the box; a point inside gives
		// 0. Example: box ±1 and C (3,0,2) give 4+1 = 5.
		for (int i = 0; i < 3; i++)
		{
			if (C[i] < min[i])
			{
				distance = C[i] - min[i];
				distance2 += distance * distance;
			}
			else if (C[i] > max[i])
			{
				distance = C[i] - max[i];
				distance2 += distance * distance;
			}
		}
		return distance2;
	}
	public static Vector3 ClosestPointToAABB(Vector3 min, Vector3 max, Vector3 C)
	{ // source http://wiki.businessballs.com/mediawiki/index.php?title=Collision_detection#Sphere_versus_AABB
		// Clamping each axis separately gives the nearest box point; a point already inside is
		// returned unchanged.
		C.x = Mathf.Clamp(C.x,min.x,max.x);
		C.y = Mathf.Clamp(C.y,min.y,max.y);
		C.z = Mathf.Clamp(C.z,min.z,max.z);
		return C;
	}

	// Credit http://stackoverflow.com/questions/13640159/erratic-result-intersection-between-a-line-segment-and-a-sphere
	/// <returns>true if ray intersects, t is the closer of the two intersection t</returns>
	public static bool RaySphereIntersect(Vector3 A, Vector3 B, Vector3 C, float r1, out float t1, out float t2)
	{
		Vector3 AB = B-A;
		Vector3 AC = A-C;
		float ci = Vector3.Dot(AB,AC);
		float @as = Vector3.Dot(AC,AC);
		float bi = Vector3.Dot(AB,AB);
		// Discriminant of |A+t(B−A)−C|² = r². When it is negative, both outputs are 0 and the
		// result is false. A equal to B makes bi 0.
		float dd = ci*ci - bi*(@as - r1*r1);
		if (dd < 0)
		{
			t1 = 0;
			t2 = 0;
			return false;
		}
		// t1 takes the plus root, so t1 ≥ t2. Example: A (0,0,0), B (4,0,0), C (2,0,0) and r 1
		// give t1 0.75 and t2 0.25.
		t1 = (-ci + Mathf.Sqrt(dd))/bi;
		t2 = (-ci - Mathf.Sqrt(dd))/bi;
		return true;
	}

	/// <returns>true if ray intersects, t is the closer of the two intersection t</returns>
	public static bool RaySphereIntersectLimitedToBox(Vector3 A, Vector3 B, Vector3 C, float r1, Vector3 S, Vector3 M, out float t1)
	{
		// M zeroes one axis of A and B before C is subtracted, which turns the sphere into an
		// infinite cylinder along that axis. With M all ones it stays a sphere.
		Vector3 AB = Vector3.Scale(A,M)-C;
		Vector3 AC = Vector3.Scale(B,M)-C;
		Vector3 c = AC-AB;
        float b = Vector3.Dot(c, AB);
        float @as = Vector3.Dot(AB, AB);
		float d = Vector3.Dot(c,c);
        float dd = (b * b) - d * (@as - (r1*r1));
        if (dd < 0)
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		// Only the entering root is kept, and it must lie within the segment.
		t1 = (-b - Mathf.Sqrt(dd)) / d;
		if (t1 < 0 || t1 > 1) // check if segment
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		float dst = Distance2ToAABB(S*-1,S,(B-A)*t1+A);
		// The hit point must lie exactly r from the box (±S) within 0.001. This keeps hits on the
		// rounded edge or corner and rejects those that belong to a face.
		if (Mathf.Abs(dst - r1*r1)>0.001f) // check if segment point isn't (not axis aligned)
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		return true;
	}
	/// <summary>
	/// Same quadratic as the overload above, with the sphere centred at the origin.
	/// </summary>
	public static bool RaySphereIntersect(Vector3 A, Vector3 B, float r1, out float t1, out float t2)
	{
		Vector3 AB = B-A;
		float ci = Vector3.Dot(AB,A);
		float @as = Vector3.Dot(A,A);
		float bi = Vector3.Dot(AB,AB);
		float dd = ci*ci - bi*(@as - r1*r1);
		if (dd < 0)
		{
			t1 = 0;
			t2 = 0;
			return false;
		}
		t1 = (-ci + Mathf.Sqrt(dd))/bi;
		t2 = (-ci - Mathf.Sqrt(dd))/bi;
		return true;
	}

	/// <summary>
	/// For a start point inside the box, returns the smallest non-negative t at which A→B reaches
	/// one of the planes x = ±S.x or z = ±S.z, ignoring y. Example: A (0,0,0), B (2,0,1) and S
	/// (1,0,1) give 0.5. It returns +∞ when no plane is ahead.
	/// </summary>
	public static float RayAABBIntersectInsideOutFlat(Vec3 A, Vec3 B, Vec3 S) // source http://gamedev.stackexchange.com/questions/18436/most-efficient-aabb-vs-ray-collision-algorithms
	{
		float t1 = (S.x - A.x) / (B.x - A.x);
		float t2 = (-S.x - A.x) / (B.x - A.x);
		float t5 = (S.z - A.z) / (B.z - A.z);
		float t6 = (-S.z - A.z) / (B.z - A.z);
		if (t1 < 0)
		{
			t1 = Single.PositiveInfinity;
		}
		if (t2 < 0)
		{
			t2 = Single.PositiveInfinity;
		}
		if (t5 < 0)
		{
			t5 = Single.PositiveInfinity;
		}
		if (t6 < 0)
		{
			t6 = Single.PositiveInfinity;
		}
		
		return Mathf.Min(t1,t2,t5,t6);
	}

	public static Vec3 LineLineIntersect(Vec3 A, Vec3 B, Vec3 C, Vec3 D)
	{
		// Treats B and D as direction vectors. The factor is the 2D cross-product ratio
		// ((C−A)×D)/(B×D) in XZ, and it is 0 in the denominator when the lines are parallel.
		return A+B*((-D.x*A.z + D.x*C.z + A.x*D.z - C.x*D.z)/(D.x*B.z - B.x*D.z));
	}

	public static float[] LineIntersectTs(Vec3 v1,Vec3 v2,Vec3 v3,Vec3 v4)
	{
		// The first value is the parameter s along v1+s·v2 and the second the parameter u along
		// v3+u·v4, both solved in XZ. Both divide by 0 when v2 and v4 are parallel.
		return new float[] {(-v4.x*v1.z + v4.x*v3.z + v1.x *v4.z - v3.x*v4.z)/(v4.x*v2.z - v2.x*v4.z),(v2.x*v1.z - v1.x*v2.z + v3.x*v2.z - v2.x*v3.z)/(v2.x*v4.z - v4.x*v2.z)};
	}

	public static float CapsuleAABBIntersect(Vector3 A, Vector3 B, Vector3 S, float r) // source http://gamedev.stackexchange.com/questions/18436/most-efficient-aabb-vs-ray-collision-algorithms
	{
		// Hits on the planes at ±(S+r) on each axis. Example: A (−5,0,0), B (5,0,0), S (1,1,1) and
		// r 0.5 give t1 0.35, which is the result.
		float t1 = (-S.x-r - A.x) / (B.x - A.x);
		float t2 = (S.x+r - A.x) / (B.x - A.x);
		float t3 = (-S.y-r - A.y) / (B.y - A.y);
		float t4 = (S.y+r - A.y) / (B.y - A.y);
		float t7 = (-S.z-r - A.z) / (B.z - A.z);
		float t8 = (S.z+r - A.z) / (B.z - A.z);

		Vector3 Z1 = (B-A)*t1+A;
		Vector3 Z2 = (B-A)*t2+A;
		Vector3 Z3 = (B-A)*t3+A;
		Vector3 Z4 = (B-A)*t4+A;
		Vector3 Z7 = (B-A)*t7+A;
		Vector3 Z8 = (B-A)*t8+A;

		// A face hit counts only inside [0,1] and within the unexpanded face on the other two
		// axes; hits outside that region are handled by the edge and corner tests.
		if (t1 < 0 || t1 > 1 || Mathf.Abs(Z1.y) > S.y || Mathf.Abs(Z1.z) > S.z)
		{
			t1 = Single.PositiveInfinity;
		}
		if (t2 < 0 || t2 > 1 || Mathf.Abs(Z2.y) > S.y || Mathf.Abs(Z2.z) > S.z)
		{
			t2 = Single.PositiveInfinity;
		}
		if (t3 < 0 || t3 > 1 || Mathf.Abs(Z3.x) > S.x || Mathf.Abs(Z3.z) > S.z)
		{
			t3 = Single.PositiveInfinity;
		}
		if (t4 < 0 || t4 > 1 || Mathf.Abs(Z4.x) > S.x || Mathf.Abs(Z4.z) > S.z)
		{
			t4 = Single.PositiveInfinity;
		}
		if (t7 < 0 || t7 > 1 || Mathf.Abs(Z7.x) > S.x || Mathf.Abs(Z7.y) > S.y)
		{
			t7 = Single.PositiveInfinity;
		}
		if (t8 < 0 || t8 > 1 || Mathf.Abs(Z8.x) > S.x || Mathf.Abs(Z8.y) > S.y)
		{
			t8 = Single.PositiveInfinity;
		}

		float a1,a2,a3,a4,a5,a6,a7,a8,a9,a10,a11,a12,
				b1,b2,b3,b4,b5,b6,b7,b8;
		// A zero in a mask picks the cylinder axis: face1 runs along z, face2 along y and face3
		// along x. The corner mask keeps full spheres.
		Vector3 face1 = new Vector3(1,1,0), face2 = new Vector3(1,0,1), face3 = new Vector3(0,1,1), corner = new Vector3(1,1,1);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,S.y,0),r,S,face1,out a1);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,S.y,0),r,S,face1,out a2);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(0,S.y,-S.z),r,S,face3,out a3);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(0,S.y,S.z),r,S,face3,out a4);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,-S.y,0),r,S,face1,out a5);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,-S.y,0),r,S,face1,out a6);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(0,-S.y,-S.z),r,S,face3,out a7);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(0,-S.y,S.z),r,S,face3,out a8);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,0,S.z),r,S,face2,out a9);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,0,-S.z),r,S,face2,out a10);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,0,S.z),r,S,face2,out a11);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,0,-S.z),r,S,face2,out a12);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,S.y,S.z),r,S,corner,out b1);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,S.y,-S.z),r,S,corner,out b2);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,-S.y,S.z),r,S,corner,out b3);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(S.x,-S.y,-S.z),r,S,corner,out b4);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,S.y,S.z),r,S,corner,out b5);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,S.y,-S.z),r,S,corner,out b6);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,-S.y,S.z),r,S,corner,out b7);
		RaySphereIntersectLimitedToBox(A,B,new Vector3(-S.x,-S.y,-S.z),r,S,corner,out b8);

		return Mathf.Min(t1,t2,t3,t4,t7,t8,a1,a2,a3,a4,a5,a6,a7,a8,a9,a10,a11,a12,b1,b2,b3,b4,b5,b6,b7,b8);
	}
}
