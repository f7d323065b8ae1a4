// Stand-in for Unity's uGUI (Canvas, RectTransform, UI.Graphic, UI.Text): keeps the values set and lays text out
// roughly (one line of text is fontSize pixels high), drawing nothing.
namespace UnityEngine
{
    /// <summary>
    /// The root of a uGUI hierarchy.
    /// </summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    /// <summary>
    /// A uGUI transform: a box anchored in its parent, which is taken to fill the screen.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>The bottom left corner's offset from anchorMin, in pixels.</summary>
        public Vector2 offsetMin;

        /// <summary>The top right corner's offset from anchorMax, in pixels.</summary>
        public Vector2 offsetMax;

        /// <summary>The box in pixels, centred on its pivot.</summary>
        public Rect rect
        {
            get
            {
                float width = (anchorMax.x - anchorMin.x) * Screen.width + offsetMax.x - offsetMin.x;
                float height = (anchorMax.y - anchorMin.y) * Screen.height + offsetMax.y - offsetMin.y;
                return new Rect(-width * 0.5f, -height * 0.5f, width, height);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the uGUI elements that draw.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        /// <summary>The element's RectTransform, added the first time there is none.</summary>
        public RectTransform rectTransform
        {
            get
            {
                var rectTransform = GetComponent<RectTransform>();
                if (rectTransform == null)
                    rectTransform = gameObject.AddComponent<RectTransform>();
                return rectTransform;
            }
        }
    }

    /// <summary>
    /// A uGUI text.
    /// </summary>
    public class Text : Graphic
    {
        public string text = "";

        public int fontSize = 14;

        public Font font;

        /// <summary>The height the text needs: fontSize pixels for each line.</summary>
        public float preferredHeight
        {
            get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * fontSize; }
        }
    }
}
