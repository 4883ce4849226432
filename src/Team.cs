using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;

/// <summary>
/// A team as the game server stores it: every value lives under its Parse key. Players are kept in
/// squad order: the first is the keeper, the first eleven are the match-day players filling the
/// current formation's slots line by line (defenders, midfielders, forwards), the rest are subs.
/// </summary>
[ParseClassName("Team")]
public class Team : ParseObject
{
	public enum Mentality
	{
		Balanced,
		Defensive,
		Attacking
	}

	public enum FormationArea
	{
		Defence,
		Midfield,
		Forward
	}

	public enum BadgeType
	{
		Crest,
		Flag
	}

	[Serializable]
	public class Badge
	{
		public string m_id = string.Empty;
		public Color m_color = Color.white;
		public BadgeType m_type;
	}

	public const int MATCH_DAY_PLAYER_COUNT = 11;
	const string DEFAULT_FORMATION = "4-4-2";

	// Skill factor per FitnessState, lowest for ExtremelyTired, highest for InForm.
	static readonly float[] s_fitnessSkillFactors = { 0.6f, 0.8f, 0.9f, 1.0f, 1.1f };
	// Skill factor of a match-day player whose slot is not his best position.
	const float OUT_OF_POSITION_SKILL_FACTOR = 0.75f;

	public event Action<string> TeamNameChanged;
	public event Action<Badge> TeamBadgeChanged;
	public event Action<Mentality> MentalityChanged;

	[ParseFieldName("name")]
	public string Name
	{
		get { return GetProperty<string>(); }
		set
		{
			SetProperty(value);
			if (TeamNameChanged != null)
			{
				TeamNameChanged(value);
			}
		}
	}

	[ParseFieldName("badge")]
	public Badge TeamBadge
	{
		get { return GetProperty<Badge>() ?? new Badge(); }
		set
		{
			SetProperty(value);
			if (TeamBadgeChanged != null)
			{
				TeamBadgeChanged(value);
			}
		}
	}

	[ParseFieldName("mentality")]
	public Mentality CurrentMentality
	{
		get { return GetProperty<Mentality>(); }
		set
		{
			SetProperty(value);
			if (MentalityChanged != null)
			{
				MentalityChanged(value);
			}
		}
	}

	/// <summary>Defenders, midfielders and forwards, as "4-4-2".</summary>
	[ParseFieldName("formation")]
	public string CurrentFormation
	{
		get { return GetProperty<string>() ?? DEFAULT_FORMATION; }
		set { SetProperty(value); }
	}

	[ParseFieldName("reputation")]
	public int Reputation { get { return GetProperty<int>(); } set { SetProperty(value); } }

	[ParseFieldName("coins")]
	public int Coins { get { return GetProperty<int>(); } set { SetProperty(value); } }

	[ParseFieldName("diamonds")]
	public int Diamonds { get { return GetProperty<int>(); } set { SetProperty(value); } }

	[ParseFieldName("stadiumId")]
	public string CurrentStadiumID { get { return GetProperty<string>(); } set { SetProperty(value); } }

	[ParseFieldName("kitShirtColor")]
	public Color KitShirtColor { get { return GetColor("kitShirtColor", Color.white); } set { SetProperty(value); } }

	[ParseFieldName("kitShirtSecondColor")]
	public Color KitShirtSecondColor { get { return GetColor("kitShirtSecondColor", Color.white); } set { SetProperty(value); } }

	[ParseFieldName("kitShortsColor")]
	public Color KitShortsColor { get { return GetColor("kitShortsColor", Color.white); } set { SetProperty(value); } }

	[ParseFieldName("kitSocksColor")]
	public Color KitSocksColor { get { return GetColor("kitSocksColor", Color.white); } set { SetProperty(value); } }

	[ParseFieldName("kitNumberColor")]
	public Color KitNumberColor { get { return GetColor("kitNumberColor", Color.black); } set { SetProperty(value); } }

	/// <summary>The stored pattern index (KitManager.KIT_PATTERN).</summary>
	[ParseFieldName("kitPattern")]
	public int KitPattern { get { return GetProperty<int>(); } set { SetProperty(value); } }

	/// <summary>Ids of the items the team owns.</summary>
	[ParseFieldName("inventory")]
	public List<string> Inventory
	{
		get { return GetList<string>("inventory"); }
	}

	/// <summary>The squad in order; reading it numbers each player's TeamIndex.</summary>
	[ParseFieldName("players")]
	public List<Player> Players
	{
		get
		{
			List<Player> players = GetList<Player>("players");
			for (int i = 0; i < players.Count; i++)
			{
				players[i].TeamIndex = i;
			}
			return players;
		}
		set { SetProperty(value); }
	}

	public List<Player> MatchDayPlayers
	{
		get
		{
			List<Player> players = Players;
			return players.GetRange(0, Math.Min(MATCH_DAY_PLAYER_COUNT, players.Count));
		}
	}

	public Player MatchGK { get { return Players.Count > 0 ? Players[0] : null; } }

	public bool DoesTeamHaveEnoughPlayers { get { return Players.Count >= MATCH_DAY_PLAYER_COUNT; } }

	public bool AreAllPlayersFullyFit { get { return Players.TrueForAll(p => p.IsFullyFit); } }

	public bool AreAllMatchDayPlayersFullyFit { get { return MatchDayPlayers.TrueForAll(p => p.IsFullyFit); } }

	public bool HasSameId(Team other)
	{
		return other != null && (ReferenceEquals(this, other) || (ObjectId != null && ObjectId == other.ObjectId));
	}

	/// <summary>Makes every player fully fit; each one who was not raises CurrentFitnessStateChanged.</summary>
	public void HealAllPlayers()
	{
		foreach (Player player in Players)
		{
			if (!player.IsFullyFit)
			{
				player.CurrentFitnessState = Player.FitnessState.Fit;
			}
		}
	}

	public void SwapPlayers(int index1, int index2)
	{
		List<Player> players = Players;
		Player player = players[index1];
		players[index1] = players[index2];
		players[index2] = player;
	}

	/// <summary>Player counts of the lines: {defenders, midfielders, forwards}.</summary>
	public int[] GetCurrentFormationAsArray()
	{
		string[] lines = CurrentFormation.Split('-');
		int[] formation = new int[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			formation[i] = int.Parse(lines[i]);
		}
		return formation;
	}

	/// <summary>
	/// The slot the player fills: "GK", then per line L, LC, C, RC, R with the line's letter (B, M, F),
	/// as LB LCB RCB RB; "SUB" beyond the eleven.
	/// </summary>
	public string GetPlayerPositionKeyCode(Player player)
	{
		int line, slot, count;
		int index = GetSlot(player, out line, out slot, out count);
		if (index < 0)
		{
			return string.Empty;
		}
		if (index >= MATCH_DAY_PLAYER_COUNT)
		{
			return "SUB";
		}
		if (line < 0)
		{
			return "GK";
		}
		string side;
		if (count == 1 || (count % 2 == 1 && slot == count / 2))
		{
			side = "C";
		}
		else if (slot == 0 || slot == count - 1)
		{
			side = slot == 0 ? "L" : "R";
		}
		else
		{
			side = slot < count / 2 ? "LC" : "RC";
		}
		return side + "BMF"[line];
	}

	/// <summary>Subs and players outside the team are never out of position.</summary>
	public bool IsInBestPosition(Player player)
	{
		int line, slot, count;
		int index = GetSlot(player, out line, out slot, out count);
		if (index < 0 || index >= MATCH_DAY_PLAYER_COUNT)
		{
			return true;
		}
		return player.Position == (line < 0 ? Player.PlayerPosition.Goalkeeper : (Player.PlayerPosition)(2 - line));
	}

	public bool IsPlayerUnavailableForSubsitution(Player player)
	{
		return player.IsInjured || player.IsBanned;
	}

	/// <summary>
	/// The player's Skill times his fitness factor, and times OUT_OF_POSITION_SKILL_FACTOR when his
	/// slot is not his best position.
	/// </summary>
	public float GetPlayerSkillWithModifiers(Player player)
	{
		float skill = player.Skill * s_fitnessSkillFactors[(int)player.CurrentFitnessState];
		if (!IsInBestPosition(player))
		{
			skill *= OUT_OF_POSITION_SKILL_FACTOR;
		}
		return skill;
	}

	/// <summary>
	/// Sum of the modified skills of the match-day players whose slot lies in the area, rounded.
	/// The keeper's slot counts as Defence.
	/// </summary>
	public int TotalSkillInFormationArea(FormationArea area)
	{
		float total = 0;
		foreach (Player player in MatchDayPlayers)
		{
			int line, slot, count;
			GetSlot(player, out line, out slot, out count);
			if (Math.Max(line, 0) == (int)area)
			{
				total += GetPlayerSkillWithModifiers(player);
			}
		}
		return Mathf.RoundToInt(total);
	}

	// The player's squad index (-1 if not in the team); for an outfield match-day slot also its line
	// (0 defence, 1 midfield, 2 attack; -1 the keeper), its place in the line and the line's count.
	int GetSlot(Player player, out int line, out int slot, out int count)
	{
		int index = Players.IndexOf(player);
		line = -1;
		slot = 0;
		count = 1;
		if (index < 1 || index >= MATCH_DAY_PLAYER_COUNT)
		{
			return index;
		}
		int[] formation = GetCurrentFormationAsArray();
		slot = index - 1;
		for (line = 0; line < formation.Length - 1 && slot >= formation[line]; line++)
		{
			slot -= formation[line];
		}
		count = formation[line];
		return index;
	}

	Color GetColor(string key, Color defaultColor)
	{
		Color color;
		return TryGetValue(key, out color) ? color : defaultColor;
	}

	List<T> GetList<T>(string key)
	{
		List<T> list;
		if (!TryGetValue(key, out list) || list == null)
		{
			list = new List<T>();
			this[key] = list;
		}
		return list;
	}
}
