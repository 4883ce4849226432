/// <summary>
/// How much of a match player is drawn: all, all but the head (seen through his own eyes), nothing.
/// </summary>
public enum PLAYER_VISIBILITY
{
	ALL,
	HEADLESS,
	NONE
}
