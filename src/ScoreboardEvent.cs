/// <summary>What the stadium scoreboard replays.</summary>
public enum ScoreboardEvent
{
	Goal,
	HotShot
}
