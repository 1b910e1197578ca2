/*
 * Vec3 versions of Intersects' closest-point, distance, sphere, line and capsule-versus-AABB
 * queries, returning segment parameters t in the same way. CapsuleAABBIntersect takes the absolute
 * value of S first, so negative half-extents act as positive. LineIntersectTs solves in the x/y
 * plane rather than x/z. As before, any rejected test yields +∞, and the earliest t wins.
 */
using System;
using UnityEngine;

public class IntersectsFixed
{
	public static Vec3 ClosestPointToAABB(Vec3 min, Vec3 max, Vec3 C)
	{
		// A point already inside the box comes back unchanged.
		C.x = Mathf.Clamp(C.x,min.x,max.x);
		C.y = Mathf.Clamp(C.y,min.y,max.y);
		C.z = Mathf.Clamp(C.z,min.z,max.z);
		return C;
	}
	/// <summary>
	/// Squared distance between point C and AABB.
	/// </summary>
	public static float Distance2ToAABB(Vec3 min, Vec3 max, Vec3 C) // source http://wiki.businessballs.com/mediawiki/index.php?title=Collision_detection#Sphere_versus_AABB
	{
		float distance;
		float distance2 = 0;
		// Only axes where C lies outside [min, max] add to the sum, so a point inside gives 0.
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


	/// <summary>
	/// Credit http://stackoverflow.com/questions/13640159/erratic-result-intersection-between-a-line-segment-and-a-sphere
	/// </summary>
	/// <returns>true if ray intersects, t is the closer of the two intersection t</returns>
	public static bool RaySphereIntersect(Vec3 A, Vec3 B, Vec3 C, float r1, out float t1, out float t2)
	{
		Vec3 AB = B-A;
		Vec3 AC = A-C;
		float ci = Vec3.Dot(AB,AC);
		float @as = Vec3.Dot(AC,AC);
		float bi = Vec3.Dot(AB,AB);
		// When the discriminant is negative, both outputs are 0 and the result is false. When A
		// equals B, bi is 0 and the roots divide by it.
		float dd = ci*ci - bi*(@as - r1*r1);
		if (dd < 0)
		{
			t1 = 0;
			t2 = 0;
			return false;
		}
		// The plus root goes to t1, so t1 ≥ t2, for example 0.75 and 0.25 for a unit sphere at x 2
		// hit from 0 to 4.
		t1 = (-ci + Mathf.Sqrt(dd))/bi;
		t2 = (-ci - Mathf.Sqrt(dd))/bi;
		return true;
	}

	/// <summary>
	/// Credit http://stackoverflow.com/questions/13640159/erratic-result-intersection-between-a-line-segment-and-a-sphere
	/// </summary>
	/// <returns>true if ray intersects, t is the closer of the two intersection t</returns>
	public static bool RaySphereIntersectLimitedToBox(Vec3 A, Vec3 B, Vec3 C, float r1, Vec3 S, Vec3 M, out float t1)
	{
		// The mask M zeroes the cylinder's axis, so one routine handles edge cylinders and, with
		// all ones, corner spheres.
		Vec3 AB = Vec3.Scale(A,M)-C;
		Vec3 AC = Vec3.Scale(B,M)-C;
		Vec3 c = AC-AB;
		float b = Vec3.Dot(c, AB);
		float @as = Vec3.Dot(AB, AB);
		float d = Vec3.Dot(c,c);
		float dd = (b * b) - d * (@as - (r1*r1));
		if (dd < 0)
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		// Entering root only; a root outside [0,1] is off the segment and becomes +∞.
		t1 = (-b - Mathf.Sqrt(dd)) / d;
		if (t1 < 0 || t1 > 1) // check if segment
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		float dst = Distance2ToAABB(S*-1,S,(B-A)*t1+A);
		// Keeps the hit only if it is r from the ±S box, within 0.001, so face-region hits are
		// left to the plane tests.
		if (Mathf.Abs(dst - r1*r1)>0.001f) // check if segment point isn't (not axis aligned)
		{
			t1 = Single.PositiveInfinity;
			return false;
		}
		return true;
	}

	public static bool RaySphereIntersect(Vec3 A, Vec3 B, float r1, out float t1, out float t2)
	{
		Vec3 AB = B-A;
		// Sphere at the origin, so A takes the place of A−C.
		float ci = Vec3.Dot(AB,A);
		float @as = Vec3.Dot(A,A);
		float bi = Vec3.Dot(AB,AB);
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


	public static Vec3 LineLineIntersect(Vec3 A, Vec3 B, Vec3 C, Vec3 D)
	{
		// n is a 2D cross-product ratio built from the x and z components, and it is 0 in the
		// denominator when D×B is 0 in XZ. The point is found by moving n along B−A from A.
		var n = (-D.x*A.z + D.x*C.z + A.x*D.z - C.x*D.z)/(D.x*B.z - B.x*D.z);
		return A+(B-A)*n;
	}

	public static float[] LineIntersectTs(Vec3 v1,Vec3 v2,Vec3 v3,Vec3 v4)
	{
		// Same pair of parameters as the x/z form, solved with x and y; parallel v2 and v4 make
		// both denominators 0.
		return new float[] {(-v4.x*v1.y + v4.x*v3.y + v1.x *v4.y - v3.x*v4.y)/(v4.x*v2.y - v2.x*v4.y),(v2.x*v1.y - v1.x*v2.y + v3.x*v2.y - v2.x*v3.y)/(v2.x*v4.y - v4.x*v2.y)};
	}

	/// <summary>
	/// source http://gamedev.stackexchange.com/questions/18436/most-efficient-aabb-vs-ray-collision-algorithms
	/// </summary>
	public static float CapsuleAABBIntersect(Vec3 A, Vec3 B, Vec3 S, float r)
	{
		// Taking absolute values lets callers pass S with any sign.
		S.x = Mathf.Abs(S.x);
		S.y = Mathf.Abs(S.y);
		S.z = Mathf.Abs(S.z);

		float t1 = (-S.x-r - A.x) / (B.x - A.x);
		float t2 = (S.x+r - A.x) / (B.x - A.x);
		float t3 = (-S.y-r - A.y) / (B.y - A.y);
		float t4 = (S.y+r - A.y) / (B.y - A.y);
		float t7 = (-S.z-r - A.z) / (B.z - A.z);
		float t8 = (S.z+r - A.z) / (B.z - A.z);

		Vec3 Z1 = (B-A)*t1+A;
		Vec3 Z2 = (B-A)*t2+A;
		Vec3 Z3 = (B-A)*t3+A;
		Vec3 Z4 = (B-A)*t4+A;
		Vec3 Z7 = (B-A)*t7+A;
		Vec3 Z8 = (B-A)*t8+A;

		// A face-plane hit at ±(S+r) counts only within [0,1] and within the unexpanded face on
		// the other two axes.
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
		// Twelve edge cylinders and eight corner spheres cover the rounded parts of the expanded
		// box.
		Vec3 face1 = new Vec3(1,1,0), face2 = new Vec3(1,0,1), face3 = new Vec3(0,1,1), corner = new Vec3(1,1,1);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,S.y,0),r,S,face1,out a1);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,S.y,0),r,S,face1,out a2);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(0,S.y,-S.z),r,S,face3,out a3);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(0,S.y,S.z),r,S,face3,out a4);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,-S.y,0),r,S,face1,out a5);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,-S.y,0),r,S,face1,out a6);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(0,-S.y,-S.z),r,S,face3,out a7);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(0,-S.y,S.z),r,S,face3,out a8);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,0,S.z),r,S,face2,out a9);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,0,-S.z),r,S,face2,out a10);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,0,S.z),r,S,face2,out a11);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,0,-S.z),r,S,face2,out a12);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,S.y,S.z),r,S,corner,out b1);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,S.y,-S.z),r,S,corner,out b2);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,-S.y,S.z),r,S,corner,out b3);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(S.x,-S.y,-S.z),r,S,corner,out b4);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,S.y,S.z),r,S,corner,out b5);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,S.y,-S.z),r,S,corner,out b6);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,-S.y,S.z),r,S,corner,out b7);
		RaySphereIntersectLimitedToBox(A,B,new Vec3(-S.x,-S.y,-S.z),r,S,corner,out b8);

		// The earliest valid contact wins; +∞ means the capsule never touches the box on this
		// segment.
		return Mathf.Min(t1,t2,t3,t4,t7,t8,a1,a2,a3,a4,a5,a6,a7,a8,a9,a10,a11,a12,b1,b2,b3,b4,b5,b6,b7,b8);
	}
}
