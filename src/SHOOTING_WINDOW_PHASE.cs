/// <summary>
/// BallManager's shooting window, in the order it passes through them.
/// </summary>
public enum SHOOTING_WINDOW_PHASE
{
	BEFORE,
	LEAD_IN,
	SHOOTING_WINDOW_ACTIVE,
	AFTER
}
