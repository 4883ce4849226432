using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The squad list: one SquadEntryView row per player of the active team, in squad order. Dropping
/// a row on another swaps the two players' places in the team, and the team screen's 3D team follows.
/// </summary>
public class SquadView : MonoBehaviour
{
	[SerializeField] GameObject m_entryTemplate;
	[SerializeField] UIGrid m_grid;
	[SerializeField] PlayerModelTeamView m_playerModelTeamView;

	List<SquadEntryView> m_entries = new List<SquadEntryView>();

	void Start()
	{
		foreach (Player player in TeamManager.ActiveTeam.Players)
		{
			SquadEntryView entry = NGUITools.AddChild(m_grid.gameObject, m_entryTemplate).GetComponent<SquadEntryView>();
			entry.Init(player, this);
			entry.GetComponent<UIDragDropItemNotify>().OnDragDropEnded += HandleEntryDropped;
			m_entries.Add(entry);
		}
		FormationSort(TeamManager.ActiveTeam.GetCurrentFormationAsArray());
	}

	void OnDestroy()
	{
		foreach (SquadEntryView entry in m_entries)
		{
			if (entry)
			{
				entry.GetComponent<UIDragDropItemNotify>().OnDragDropEnded -= HandleEntryDropped;
			}
		}
	}

	/// <summary>
	/// Puts the rows in squad order (keeper, the formation's lines, subs) and refreshes them, since
	/// their slots follow the formation.
	/// </summary>
	public void FormationSort(int[] formation)
	{
		List<Player> players = TeamManager.ActiveTeam.Players;
		m_entries.Sort((a, b) => players.IndexOf(a.Player).CompareTo(players.IndexOf(b.Player)));
		for (int i = 0; i < m_entries.Count; i++)
		{
			m_entries[i].transform.SetSiblingIndex(i);
			m_entries[i].RefreshUI();
		}
		m_grid.Reposition();
	}

	public void ResetEntriesColors()
	{
		foreach (SquadEntryView entry in m_entries)
		{
			entry.ResetColor();
		}
	}

	/// <summary>Clears the highlight of every row but the one being dragged.</summary>
	public void ResetNonSelected()
	{
		foreach (SquadEntryView entry in m_entries)
		{
			if (!entry.Selected)
			{
				entry.ResetColor();
			}
		}
	}

	void HandleEntryDropped(UIDragDropItemNotify item, UIDragDropItemNotify target)
	{
		Team team = TeamManager.ActiveTeam;
		if (target == null || target == item || team.IsPlayerUnavailableForSubsitution(target.GetComponent<SquadEntryView>().Player))
		{
			return;
		}
		int index1 = team.Players.IndexOf(item.GetComponent<SquadEntryView>().Player);
		int index2 = team.Players.IndexOf(target.GetComponent<SquadEntryView>().Player);
		team.SwapPlayers(index1, index2);
		FormationSort(team.GetCurrentFormationAsArray());
		// Two of the eleven run to each other's places; a substitute coming in needs new models.
		// SwapPlayers stops the view's own coroutines, so it runs on this one.
		if (index1 < Team.MATCH_DAY_PLAYER_COUNT && index2 < Team.MATCH_DAY_PLAYER_COUNT)
		{
			StartCoroutine(m_playerModelTeamView.SwapPlayers(index1, index2));
		}
		else if (index1 < Team.MATCH_DAY_PLAYER_COUNT || index2 < Team.MATCH_DAY_PLAYER_COUNT)
		{
			m_playerModelTeamView.RefreshPlayerModels();
		}
	}
}
