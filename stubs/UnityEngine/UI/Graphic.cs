// Stand-in for UnityEngine.UI's graphics (Graphic, Image, RawImage, Text, RectMask2D) and VertexHelper:
// each keeps what it would draw (colour, material, sprite, texture, text). Marking a graphic dirty
// rebuilds its mesh at once (Unity waits for the canvas update).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        // What a graphic without a material of its own draws with.
        static readonly Material s_defaultMaterial = new Material { name = "Default UI Material" };

        readonly VertexHelper m_mesh = new VertexHelper();

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_defaultMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetAllDirty()
        {
            OnPopulateMesh(m_mesh);
        }

        /// <summary>
        /// Fills the mesh to draw; a plain graphic draws nothing headless.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class RectMask2D : UIBehaviour
    {
    }

    /// <summary>
    /// The vertices and triangles of a UI mesh.
    /// </summary>
    public class VertexHelper
    {
        readonly List<Vector3> m_positions = new List<Vector3>();
        readonly List<Color32> m_colors = new List<Color32>();
        readonly List<Vector2> m_uvs = new List<Vector2>();
        readonly List<int> m_indices = new List<int>();

        public void Clear()
        {
            m_positions.Clear();
            m_colors.Clear();
            m_uvs.Clear();
            m_indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_positions.Add(position);
            m_colors.Add(color);
            m_uvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_indices.Add(idx0);
            m_indices.Add(idx1);
            m_indices.Add(idx2);
        }
    }
}
