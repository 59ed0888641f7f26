using System.Collections.Generic;

namespace DrawingHelper
{
    /// <summary>A drawing command's attributes as the script gives them; LayerID is the layer read as a number.</summary>
    public class DrawingAttributes
    {
        public string name, filename, text, parent, x, y, refmode, height, width, layer, align, aspect,
            overtext, language, color, basecolor, halftone;
        public DRAWING_TYPE type;
        public int LayerID;
    }

    /// <summary>A text with its tags taken out.</summary>
    public class TextAndAttribute
    {
        public string Text;
        public List<Tag> Tags = new List<Tag>();
    }

    /// <summary>One tag (font, border) with its key and value pairs.</summary>
    public class Tag
    {
        public string TagName;
        public List<string> Key = new List<string>();
        public List<string> Value = new List<string>();
    }
}
