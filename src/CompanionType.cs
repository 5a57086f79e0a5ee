/// <summary>
/// The companions. Each is a bit, so a card can name several and masks are tested with &amp;.
/// </summary>
[System.Flags]
public enum CompanionType
{
	None       = 0,
	Ariadne    = 1 << 0,
	Colbjorn   = 1 << 1,
	Estrella   = 1 << 2,
	Malaclypse = 1 << 3,
}
