/// How a label shows its letters.
public enum TextDisplayMode
{
	Normal,
	Lowercase,
	Uppercase
}
