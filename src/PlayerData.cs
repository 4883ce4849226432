using System;

/// <summary>
/// A match-day player as a match chance uses him: his skill, model and, once loaded, his
/// MatchPlayer. A chance player with no team player behind him (debug scenes) plays at
/// DEFAULT_SKILL with the default model. Serializable: a scene's PlayerData fields start as an
/// empty one, as Unity's serializer makes them.
/// </summary>
[Serializable]
public class PlayerData
{
	public const float DEFAULT_SKILL = 0.5f;
	const string DEFAULT_MODEL_ID = "Default";

	public Player Player { get; }

	/// <summary>
	/// The player's index among his team's match-day players (0 is the keeper).
	/// </summary>
	public int FormationSlot { get; }

	public MatchPlayer MatchPlayer { get; set; }

	/// <summary>
	/// 0 to 1: the player's skill out of 100.
	/// </summary>
	public float Skill => Player != null ? Player.Skill / 100f : DEFAULT_SKILL;
	public string ModelID => Player != null ? Player.PlayerModelID : DEFAULT_MODEL_ID;
	public string Name => Player != null ? Player.Name : "Player" + FormationSlot;

	public PlayerData()
	{
	}

	public PlayerData(Player player, int formationSlot)
	{
		Player = player;
		FormationSlot = formationSlot;
	}
}
