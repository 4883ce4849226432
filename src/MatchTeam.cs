using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// One side of a match chance: its kit and its outfield match-day players. Each chance hands the
/// recorded runs to the first players in order; those are the chance's players.
/// </summary>
public class MatchTeam : MonoBehaviour
{
	private List<PlayerData> m_outfield_players = new List<PlayerData>();
	private readonly List<PlayerData> m_chance_players = new List<PlayerData>();

	public Texture2D KitTexture { get; set; }
	public Color KitNumberColour { get; private set; } = Color.white;
	public List<PlayerData> OutfieldPlayers => m_outfield_players;

	public void SetupTeam(Team team)
	{
		if (KitTexture != null)
		{
			Destroy(KitTexture);
		}
		KitTexture = KitManager.LoadKit(false, true, false, team.KitShirtColor, team.KitShirtSecondColor, team.KitShortsColor, team.KitSocksColor, (KitManager.KIT_PATTERN)team.KitPattern);
		KitNumberColour = team.KitNumberColor;

		m_outfield_players = new List<PlayerData>();
		m_chance_players.Clear();
		for (int i = 0; i < team.MatchDayPlayers.Count; i++)
		{
			Player player = team.MatchDayPlayers[i];
			if (player.Position != Player.PlayerPosition.Goalkeeper)
			{
				m_outfield_players.Add(new PlayerData(player, i));
			}
		}
	}

	/// <summary>
	/// Loads the player's model in the team's kit as a MatchPlayer under parent, named prefix + name.
	/// </summary>
	public MatchPlayer AddTeamPlayer(PlayerData playerData, string prefix, Transform parent)
	{
		GameObject playerObject = new GameObject(prefix + playerData.Name);
		playerObject.transform.SetParent(parent, false);
		MatchPlayer matchPlayer = playerObject.AddComponent<MatchPlayer>();
		matchPlayer.Setup(PlayerManager.LoadMatchPlayer(playerData.ModelID), KitTexture, KitNumberColour);
		playerData.MatchPlayer = matchPlayer;
		return matchPlayer;
	}

	/// <summary>
	/// Gives each recorded player of the JSON array to the next outfield player (one with no team
	/// player behind him when the roster runs out), then calls back with both.
	/// </summary>
	public void ImportData(JSONValue json, Transform parent, string prefix, Action<JSONObject, PlayerData> onPlayerImported = null)
	{
		m_chance_players.Clear();
		foreach (JSONValue playerJson in json.Array)
		{
			int index = m_chance_players.Count;
			if (index >= m_outfield_players.Count)
			{
				m_outfield_players.Add(new PlayerData(null, index + 1));
			}
			PlayerData playerData = m_outfield_players[index];
			if (playerData.MatchPlayer == null)
			{
				AddTeamPlayer(playerData, prefix, parent);
			}
			playerData.MatchPlayer.ImportPath(playerJson.Obj);
			m_chance_players.Add(playerData);

			if (onPlayerImported != null)
			{
				onPlayerImported(playerJson.Obj, playerData);
			}
		}
	}

	/// <summary>
	/// The current chance's players, in a new list.
	/// </summary>
	public List<MatchPlayer> GetAllPlayers()
	{
		return m_chance_players.ConvertAll(playerData => playerData.MatchPlayer);
	}

	/// <summary>
	/// The player's slot on his team's side (HOME_ values).
	/// </summary>
	public PLAYER_POSITIONS GetPlayerPosition(MatchPlayer player)
	{
		return (PLAYER_POSITIONS)m_outfield_players.Find(playerData => playerData.MatchPlayer == player).FormationSlot;
	}
}
