using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// This component connects n number of RectTransform components with a UILineRenderer components.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(UILineRenderer))]
	[AddComponentMenu("UI/Extensions/UI Line Connector")]
	public class UILineConnector : MonoBehaviour
	{
		//the RectTransform list for the line to pass through
        public RectTransform[] transforms;

		/// <summary>
		/// Anchored positions from the last pass, used to skip rebuilding the line when nothing has
		/// moved.
		/// </summary>
		private Vector2[] previousPositions;

		//reference to the canvas rect transform
		private RectTransform canvas;

		//reference to the local rect transform
		private RectTransform rt;

		//reference to the line renderer
		private UILineRenderer lr;
		#region MonoBehaviour implementation

		/// <summary>
		/// Both references are cached once, so the connector has to stay under the same canvas
		/// after it wakes.
		/// </summary>
		private void Awake()
		{
			//get the reference to the canvas
			canvas = UIExtensionMethods.GetParentCanvas(GetComponentInParent<RectTransform>()).GetComponent<RectTransform>();
			// This is the transform whose pivot is used as the sample point on every connected
			// transform.
			rt = GetComponent<RectTransform>();
			lr = GetComponent<UILineRenderer>();
		}


		//this update checks for changes to the transforms and applies the line rendering
		private void Update()
		{
			//keeps the line sticky but capable of being overridden
            if (transforms == null || transforms.Length<1)
                return;

			//skip this update if the positions of each of the transforms hasn't changed from the previous pass
            if (previousPositions != null && previousPositions.Length == transforms.Length)
            {
                // A length mismatch skips this check and forces a rebuild, so adding or removing a
                // transform always redraws.
                bool hasChanged = false;
                for (int i = 0; i < transforms.Length; i++)
                {
                    // Only anchoredPosition is compared, so a change in rotation, scale or parent
                    // alone will not redraw the line.
                    if (!hasChanged && previousPositions[i] != transforms[i].anchoredPosition)
                        hasChanged = true;
                }

                //if no change was detected dont run the rest of the code
                if (!hasChanged)
                    return;
            }

            //pull the pivot of the transform as the point (irrelevant of where the pivot actually is)
			Vector2 localPoint = rt.pivot;
			// Each point is expressed in the renderer's own local space, where it draws the line.
			Vector2 pivot = canvas.pivot;

            //create some arrays
            Vector3[] pos = new Vector3[transforms.Length];
            Vector3[] localPos = new Vector3[transforms.Length];
            Vector2[] vectors = new Vector2[transforms.Length];

            //loop through the transforms
            for (int i = 0; i < transforms.Length; i++)
            {
                //get the world space positions of the transforms
                pos[i] = transforms[i].TransformPoint(localPoint);
            }

            //loop through the positions
            for (int i = 0; i < transforms.Length; i++)
            {
                //get the local positions from the world space
                localPos[i] = rt.InverseTransformPoint(pos[i]);
            }

            //loop through the local positions
            for (int i = 0; i < transforms.Length; i++)
            {
                //build a vector from the position
                vectors[i] = new Vector2(localPos[i].x, localPos[i].y);
            }

            //set the points of the UILineRenderer to the vectors
            lr.Points = vectors;
            // These points are absolute local coordinates rather than fractions of the rect, so
            // relative sizing is turned off.
            lr.RelativeSize = false;
            lr.drivenExternally = true;

            //store the previous positions in case theres no change next pass
            previousPositions = new Vector2[transforms.Length];
            // The positions are stored only after the line is set, so the next frame compares
            // against what was actually drawn.
            for (int i = 0; i < transforms.Length; i++)
            {
                previousPositions[i] = transforms[i].anchoredPosition;
            }
		}
		#endregion
	}
}
