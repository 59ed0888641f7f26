/// <summary>
/// Holds a text panel's script attributes as raw strings; each field is parsed or used later, so
/// none is checked here.
/// </summary>
public class SetTextAtrribute{
	public string Name;	// OBJ name
	public string Text;	// OBJ Text
	public string Parent;	// OBJ parent
	public string X;	// OBJ X position
	public string Y;	// OBJ Y position
	public string Refmode;	// origin mode
	public string Width;	// OBJ Width
	public string Height;	// OBJ Height
	public string Align;	// OBJ Align
	public string OverText;	// overtext character
	public string Language;	// Character
	public string BaseColor;	// BasicColor
	public string HalfTone;	// Backdrop
}
