/*
 * A two-dimensional line in the form n·p + d, where the sign shows which side a point lies on,
 * with blending between two lines.
 */
using UnityEngine;

public struct Plane2d
{
	public Vector2	Normal;
	public float	Distance;

	//----------------------------------------------------------------------------------------------------------

	public Plane2d (float nx, float ny, float dist)
	{
		Normal = new Vector2(nx, ny);
		Distance = dist;
	}

	//----------------------------------------------------------------------------------------------------------

	public float PointDistance(Vector2 pt)
	{
		// This is a signed distance, exact only when Normal has unit length, and zero on the line.
		return Vector2.Dot(Normal, pt) + Distance;
	}

	//----------------------------------------------------------------------------------------------------------

	public static Plane2d Lerp(Plane2d a, Plane2d b, float t)
	{
		// The blended normal is renormalised so distances stay true; opposite normals blended at t
		// 0.5 give a zero vector, which normalized leaves as zero.
		return new Plane2d
		{
			Normal = Vector2.Lerp(a.Normal, b.Normal, t).normalized,
			Distance = Mathf.Lerp(a.Distance, b.Distance, t)
		};
	}
}
