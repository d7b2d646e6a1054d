// Stand-in for the Unity UI Extensions add-on: the primitive base the game's DiamondGraph draws on,
// a line renderer that keeps its points, and the lookup of a UI element's canvas.

namespace UnityEngine.UI.Extensions
{
    public abstract class UIPrimitiveBase : MaskableGraphic
    {
    }

    public class UILineRenderer : UIPrimitiveBase
    {
        // A line needs two points at least.
        [SerializeField] Vector2[] m_points = new Vector2[2];
        [SerializeField] bool m_relativeSize = true;

        public bool drivenExternally;

        public Vector2[] Points { get { return m_points; } set { m_points = value; } }
        public bool RelativeSize { get { return m_relativeSize; } set { m_relativeSize = value; } }
    }

    public static class UIExtensionMethods
    {
        /// <summary>
        /// The nearest canvas above the element (or on it).
        /// </summary>
        public static Canvas GetParentCanvas(this RectTransform rt)
        {
            return rt.GetComponentInParent<Canvas>();
        }
    }
}
