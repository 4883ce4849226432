/// <summary>
/// How a goalkeeper's save sends the ball away. RELATIVE_FORCE: the ball takes the dive's
/// m_relative_ball_deflection_force in the goalkeeper's frame (x mirrored for a dive to the left).
/// REFLECT: the ball bounces off the goalkeeper's plane at the speed of that force.
/// </summary>
public enum DEFLECTION_TYPE
{
	RELATIVE_FORCE,
	REFLECT
}
