// Stand-in for the Unity engine's UI (UnityEngine.UI): a Canvas that shows its children when
// enabled, and Text and Image graphics laid out by their RectTransform. Nothing is drawn; the
// screen report reads them.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    /// <summary>Preferred size is measured from the text's lines and font size.</summary>
    public class Text : Graphic
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public int fontSize = 14;
        public float preferredWidth { get { return TextMeasure.Size(value, fontSize).x; } }
        public float preferredHeight { get { return TextMeasure.Size(value, fontSize).y; } }
    }

    public class Image : Graphic
    {
    }
}
