using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team screen's player info area, with its own heal-all button shown while a player is not
/// fully fit. While it shows, the 3D team's plinths show the match-day players' fitness.
/// </summary>
public class TeamView : MonoBehaviour
{
	[SerializeField] UIButton m_healAllButton;
	[SerializeField] PlayerModelTeamView m_playerModelTeamView;

	void OnEnable()
	{
		if (TeamManager.ActiveTeam != null)
		{
			NGUITools.SetActiveSelf(m_healAllButton.gameObject, !TeamManager.ActiveTeam.AreAllPlayersFullyFit);
			foreach (Player player in TeamManager.ActiveTeam.Players)
			{
				player.CurrentFitnessStateChanged += HandlePlayerCurrentFitnessStateChanged;
			}
			RefreshPlinths();
		}
	}

	void OnDisable()
	{
		if (TeamManager.ActiveTeam != null)
		{
			foreach (Player player in TeamManager.ActiveTeam.Players)
			{
				player.CurrentFitnessStateChanged -= HandlePlayerCurrentFitnessStateChanged;
			}
		}
	}

	/// <summary>Called once the players have been healed elsewhere: the button is no longer needed.</summary>
	public void HealAll()
	{
		NGUITools.SetActiveSelf(m_healAllButton.gameObject, false);
	}

	void HandlePlayerCurrentFitnessStateChanged(Player.FitnessState fitnessState)
	{
		RefreshPlinths();
	}

	/// <summary>Left alone until the models have loaded; each model shows its fitness as it spawns.</summary>
	void RefreshPlinths()
	{
		if (!m_playerModelTeamView.HaveModelsBeenLoaded)
		{
			return;
		}
		List<Player> players = TeamManager.ActiveTeam.MatchDayPlayers;
		for (int i = 0; i < players.Count; i++)
		{
			MainMenu3DPlayerView model = m_playerModelTeamView.GetPlayerModel(i);
			if (model != null)
			{
				model.RefreshView(players[i].CurrentFitnessState);
			}
		}
	}
}
