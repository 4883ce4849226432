/// <summary>
/// The 22 blob players in frame order: 0-10 the home (active) side, 11-21 the away side, each
/// side's keeper first, then a 4-4-2 from left to right.
/// </summary>
public enum PLAYER_POSITIONS
{
	HOME_GK,
	HOME_LB,
	HOME_LCB,
	HOME_RCB,
	HOME_RB,
	HOME_LM,
	HOME_LCM,
	HOME_RCM,
	HOME_RM,
	HOME_LF,
	HOME_RF,
	AWAY_GK,
	AWAY_LB,
	AWAY_LCB,
	AWAY_RCB,
	AWAY_RB,
	AWAY_LM,
	AWAY_LCM,
	AWAY_RCM,
	AWAY_RM,
	AWAY_LF,
	AWAY_RF
}
