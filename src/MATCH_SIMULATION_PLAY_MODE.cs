/// <summary>
/// SINGLE_PHASE repeats one phase; MATCH chains phases as the match events move the ball.
/// </summary>
public enum MATCH_SIMULATION_PLAY_MODE
{
	SINGLE_PHASE,
	MATCH
}
