/// <summary>
/// Whether a dive depends on the angle (degrees, 0 = straight at the goal) at which the ball
/// comes in: any angle, only inside m_min_angle..m_max_angle, or only outside it.
/// </summary>
public enum GK_ANIM_ANGLE_RESTRICTION_TYPE
{
	NONE,
	INSIDE_RANGE,
	OUTSIDE_RANGE
}
