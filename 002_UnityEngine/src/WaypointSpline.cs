/*
 * Builds a CubicSpline either from a mesh's world-space vertices or from this object's child
 * transforms, dropping consecutive duplicates, and answers point and region queries by distance.
 * Setup runs once from Start, or lazily from GetSplinePoint, while IsInRegion and Interpolate use
 * m_spline directly. Incoming distances are shifted and scaled by the optional mapping, and
 * regions are stored as fractions of Dist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaypointSpline : MonoBehaviour
{
	public const float k_maxRadius = 9999.9f;

	[Serializable]
	public class SplineRegion
	{
		/// <summary>
		/// m_start and m_end are fractions of Dist, and an m_end below m_start makes the region
		/// wrap past the spline's end.
		/// </summary>
		public float m_start = 0.0f;
		public float m_end = 1.0f;
		public Color m_color = Color.white;
		public string m_description = String.Empty;
	}

	[Serializable]
	public class SplineMapping
	{
		public float m_offset = 0.0f;
		public float m_scale = 1.0f;
	}

	[SerializeField] private Color m_color = Color.green;
	[SerializeField] private MeshFilter m_meshFilter = null;
	[SerializeField] private bool m_isLooping = false;
	[SerializeField] private bool m_useMapping = true;
	[SerializeField] private SplineRegion[] m_splineRegions = null;
	[SerializeField] private SplineMapping m_splineMapping = new SplineMapping();
	[SerializeField] private bool m_debug = false;

	private Transform[] m_waypoints;
	private CubicSpline m_spline;
	private bool m_isSetup = false;

	public float Dist
	{
		get { return m_spline != null ? m_spline.Dist : 0.0f; }
	}

	public int RegionCount
	{
		get { return m_splineRegions != null ? m_splineRegions.Length : 0; }
	}

	public MeshFilter MeshFilter
	{
		get { return m_meshFilter; }
		set { m_meshFilter = value; }
	}

	private void Start()
	{
		if (!m_isSetup)
		{
			Setup();
		}
	}

	public void Setup()
	{
		if (m_meshFilter != null)
		{
			SetupFromMesh(m_meshFilter);
		}
		else
		{
			m_isSetup = true;

			// Collect all waypoints
			int waypointCount = transform.childCount;

			// Don't bother if there's less than 2
			if (waypointCount <= 1)
			{
				m_waypoints = null;
				m_spline = null;
				return;
			}

			// Records each child within Mathf.Epsilon, as a squared length, of the previous child,
			// and index 0 is never a duplicate. For example, children at A, A, B give [1].
			List<int> duplicateIndices = new List<int>();
			for (int i = 1; i < waypointCount; ++i)
			{
				Vector3 pointDiff = transform.GetChild(i).position - transform.GetChild(i - 1).position;
				if (pointDiff.sqrMagnitude <= Mathf.Epsilon)
				{
					duplicateIndices.Add(i);
				}
			}
			int numValidPoints = waypointCount - duplicateIndices.Count;

			int currDuplicateIndex = 0;
			if (numValidPoints > 0)
			{
				m_waypoints = new Transform[numValidPoints];
				Vector3[] waypointPositions = new Vector3[numValidPoints];
				for (int i = 0; i < waypointCount; ++i)
				{
					// Add only unique points
					bool addPoint = true;
					// duplicateIndices is ascending, so one cursor walks it alongside i, and
					// subtracting the cursor compacts the kept points. For example, 4 children
					// with [1] fill slots 0, 1, 2 from children 0, 2, 3.
					if ((duplicateIndices.Count > 0) && (currDuplicateIndex < duplicateIndices.Count))
					{
						if (i == duplicateIndices[currDuplicateIndex])
						{
							addPoint = false;
							currDuplicateIndex++;
						}
					}
					if (addPoint)
					{
						m_waypoints[i - currDuplicateIndex] = transform.GetChild(i);
						waypointPositions[i - currDuplicateIndex] = m_waypoints[i - currDuplicateIndex].position;
					}
				}
				if (numValidPoints > 1)
				{
					m_spline = new CubicSpline(waypointPositions, m_isLooping);
				}
				else
				{
					m_spline = null;
				}
			}
			else
			{
				m_waypoints = null;
			}
		}
	}

	private void SetupFromMesh(MeshFilter meshFilter)
	{
		m_isSetup = true;

		m_waypoints = null;
		m_spline = null;

		Mesh mesh = meshFilter.sharedMesh;
		Vector3[] sourcePositions = mesh.vertices;
		int numPositions = mesh.vertexCount;
		Vector3[] vertices = new Vector3[numPositions];

		if (numPositions <= 1)
		{
			// Don't bother if there aren't enough points
			return;
		}

		// Vertices go from the mesh object's local space to world space and are passed on in
		// vertex order.
		for (int i = 0; i < numPositions; ++i)
		{
			vertices[i] = meshFilter.transform.TransformPoint(sourcePositions[i]);
		}

		m_spline = new CubicSpline(vertices, m_isLooping);
	}

	public Vector3 GetSplinePoint(float d, bool ignoreMapping = false)
	{
		if (!ignoreMapping)
		{
			d = ApplyMapping(d);
		}
		if (!m_isSetup)
		{
			Setup();
		}
		return m_spline.GetSplinePoint(d);
	}

	public bool IsInRegion(int index, float d, float subRegionStart = 0.0f, float subRegionEnd = 1.0f)
	{
		// After mapping, d is wrapped into 0..Dist by whole spline lengths. For example, with Dist
		// 100, d = -30 becomes 70 and d = 250 becomes 50.
		d = ApplyMapping(d);

		while (d < 0.0f)
		{
			d += m_spline.Dist;
		}
		while (d > m_spline.Dist)
		{
			d -= m_spline.Dist;
		}

		if ((m_splineRegions != null) && (m_splineRegions.Length > index))
		{
			float regionStart = m_splineRegions[index].m_start;
			float regionEnd = m_splineRegions[index].m_end;

			// A region whose end is below its start wraps through the spline's end. Its end is
			// lifted by 1, and d is lifted by Dist when it lies before the old end. For example,
			// with Dist 100 and a region from 0.8 to 0.2, d = 10 becomes 110, which is inside
			// 80..120.
			if (regionEnd < regionStart)
			{
				if (d < (regionEnd * m_spline.Dist))
				{
					d += m_spline.Dist;
				}
				regionEnd = regionEnd + 1.0f;
			}

			// The sub-range picks a fraction of the region, and both ends are inclusive. For
			// example, a region from 0.2 to 0.6 with Dist 100 and a sub-range of 0.5 to 1 tests d
			// from 40 to 60.
			if ((d >= ((regionStart + ((regionEnd - regionStart) * subRegionStart)) * m_spline.Dist)) && 
				(d <= ((regionStart + ((regionEnd - regionStart) * subRegionEnd)) * m_spline.Dist)))
			{
				return true;
			}
		}
		return false;
	}

	public SplineRegion GetRegion(int i)
	{
		if ((m_splineRegions == null) || (i > (m_splineRegions.Length - 1))) {
			return null;
		}
		return m_splineRegions[i];
	}

	public Vector3[] Interpolate(int N, float start = 0.0f, float end = 1.0f)
	{
		return m_spline.Interpolate(N, start, end);
	}

	private float ApplyMapping(float d)
	{
		if (m_useMapping) {
			d -= m_splineMapping.m_offset;
			d *= m_splineMapping.m_scale;
		}
		return d;
	}

	private float ApplyInverseMapping(float d)
	{
		if (m_useMapping) {
			if (m_splineMapping.m_scale >= 0.0f) {
				d /= m_splineMapping.m_scale;
			}
			d += m_splineMapping.m_offset;
		}
		return d;
	}
}
