// Stand-in for UILineRenderer of the Unity UI Extensions package (UnityEngine.UI.Extensions), a UI
// graphic that draws a line through points. It holds only the member the project calls: Points.
// It keeps the points it is given and draws nothing.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        /// <summary>The points of the line, in the graphic's rectangle.</summary>
        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                m_points = value;
                SetVerticesDirty();
            }
        }
    }
}
