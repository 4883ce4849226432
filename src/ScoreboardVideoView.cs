using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The stadium screen's replay of a goal: the clip for the event (flipped for the goal side) with
/// the scorer, shot speed and score. ScoreboardEndedCallback is raised when the replay ends.
/// </summary>
public class ScoreboardVideoView : MonoBehaviour
{
	[SerializeField] GameObject	m_contents;
	[SerializeField] UISprite	m_videoSprite;
	[SerializeField] UILabel	m_playerNameLabel;
	[SerializeField] UILabel	m_shotSpeedLabel;
	[SerializeField] UILabel	m_scoreLabel;
	[SerializeField] float		m_duration = 3.0f;

	float m_timeLeft;

	public static event Action ScoreboardEndedCallback;

	public void Play(ScoreboardEvent scoreboardEvent, Dictionary<string, object> info, UIBasicSprite.Flip flip)
	{
		m_videoSprite.spriteName = scoreboardEvent.ToString();
		m_videoSprite.flip = flip;
		m_playerNameLabel.text = info["shootingPlayerName"].ToString();
		m_shotSpeedLabel.text = info["shootingSpeed"] + " MPH";
		m_scoreLabel.text = info["activeTeamScore"] + " - " + info["passiveTeamScore"];
		m_timeLeft = m_duration;
		NGUITools.SetActive(m_contents, true);
	}

	void Update()
	{
		if (m_timeLeft <= 0.0f)
		{
			return;
		}

		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft <= 0.0f)
		{
			NGUITools.SetActive(m_contents, false);
			if (ScoreboardEndedCallback != null)
			{
				ScoreboardEndedCallback();
			}
		}
	}
}
