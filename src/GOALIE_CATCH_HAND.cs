/// <summary>
/// The hand that holds a caught ball.
/// </summary>
public enum GOALIE_CATCH_HAND
{
	BOTH,
	LEFT,
	RIGHT
}
