/*
 * Draws a UI diamond from four vertices on the axes through the local origin. Each vertex is
 * pushed out by half the rect width times its own factor, and two triangles fill the shape.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/Primitives/Diamond Graph")]
	public class DiamondGraph : UIPrimitiveBase
	{
		[SerializeField]
		private float m_a = 1.0f;

		[SerializeField]
		private float m_b = 1.0f;

		[SerializeField]
		private float m_c = 1.0f;

		[SerializeField]
		private float m_d = 1.0f;

		public float A { get { return m_a; } set { m_a = value; } }
		public float B { get { return m_b; } set { m_b = value; } }
		public float C { get { return m_c; } set { m_c = value; } }
		public float D { get { return m_d; } set { m_d = value; } }

		/// <summary>
		/// Factors are clamped to 0..1 and written back to their fields. Height is never read:
		/// width 200 with A 0.5 puts the left point at (-50, 0), and B 1 puts the top at (0, 100).
		/// Each vertex uses the graphic's colour and a corner UV.
		/// </summary>
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			float focalSize;

			// Handle width
			var rect = rectTransform.rect;
			focalSize = rect.width / 2;

			// Handle percentages
			m_a = System.Math.Min(1.0f, System.Math.Max(0.0f, m_a));
			m_b = System.Math.Min(1.0f, System.Math.Max(0.0f, m_b));
			m_c = System.Math.Min(1.0f, System.Math.Max(0.0f, m_c));
			m_d = System.Math.Min(1.0f, System.Math.Max(0.0f, m_d));

			// Use pretty color
			Color32 col32 = color;

			// Construct bounding vertices
			vh.AddVert(new Vector3(-focalSize * m_a, 0), col32, new Vector2(0.0f, 0.0f));
			vh.AddVert(new Vector3(0, focalSize * m_b), col32, new Vector2(0.0f, 1.0f));
			vh.AddVert(new Vector3(focalSize * m_c,  0), col32, new Vector2(1.0f, 1.0f));
			vh.AddVert(new Vector3(0, -focalSize * m_d), col32, new Vector2(1.0f, 0.0f));

			// Bind vertices with triangles
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}
}
