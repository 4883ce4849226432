using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The in-match tactics panel: one row per player of the active team (the match-day players, plus
/// the bench when substitutions are allowed), closed by its button or, with a timer, when the
/// time is up. OnCloseView's flag says whether a substitution was made; none is made here.
/// </summary>
public class InGameSquadView : MonoBehaviour
{
	[SerializeField] GameObject	m_contents;
	[SerializeField] UIGrid		m_grid;
	[SerializeField] UILabel	m_rowTemplate;
	[SerializeField] UILabel	m_timerLabel;
	[SerializeField] UIButton	m_closeButton;
	[SerializeField] float		m_timeLimit = 20.0f;

	bool	m_useTimer;
	float	m_timeLeft;

	public static event Action<bool> OnCloseView;

	void Start()
	{
		EventDelegate.Add(m_closeButton.onClick, Close);
	}

	void OnDestroy()
	{
		EventDelegate.Remove(m_closeButton.onClick, Close);
	}

	/// <summary>timeUsed is the part of the time limit already gone.</summary>
	public void Init(bool useTimer, bool ignoreSubstitutions, float timeUsed)
	{
		ClearList();
		Team team = TeamManager.ActiveTeam;
		IEnumerable<Player> players = ignoreSubstitutions ? (IEnumerable<Player>)team.MatchDayPlayers : team.Players;
		foreach (Player player in players)
		{
			UILabel row = NGUITools.AddChild(m_grid.gameObject, m_rowTemplate.gameObject).GetComponent<UILabel>();
			row.text = player.Name + (team.IsPlayerUnavailableForSubsitution(player) ? " (unavailable)" : "");
		}
		m_grid.Reposition();

		m_useTimer = useTimer;
		m_timeLeft = m_timeLimit - timeUsed;
		NGUITools.SetActive(m_timerLabel.gameObject, useTimer);
		NGUITools.SetActive(m_contents, true);
	}

	public void ClearList()
	{
		foreach (Transform row in m_grid.GetChildList())
		{
			m_grid.RemoveChild(row);
			NGUITools.Destroy(row.gameObject);
		}
	}

	public void Hide()
	{
		m_useTimer = false;
		NGUITools.SetActive(m_contents, false);
	}

	void Update()
	{
		if (!m_useTimer)
		{
			return;
		}

		m_timeLeft -= Time.deltaTime;
		m_timerLabel.text = Mathf.CeilToInt(Mathf.Max(m_timeLeft, 0.0f)).ToString();
		if (m_timeLeft <= 0.0f)
		{
			Close();
		}
	}

	void Close()
	{
		Hide();
		if (OnCloseView != null)
		{
			OnCloseView(false);
		}
	}
}
