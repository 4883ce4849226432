using UnityEngine;

/// <summary>
/// The match clock "MM:SS": each Tick restarts it at the minute and its seconds run up over the
/// real seconds that one match minute lasts. It holds while the match is paused and never goes back.
/// </summary>
public class MatchTimeView : MonoBehaviour
{
	[SerializeField] UILabel m_timeLabel;

	int		m_minute;
	float	m_seconds;
	float	m_secondsPerSecond;

	/// <summary>fraction is the part of the minute already played; secondsPerMinute the real seconds of one match minute.</summary>
	public void StartTimer(float minute, float fraction, float secondsPerMinute)
	{
		m_seconds = (int)minute == m_minute ? Mathf.Max(m_seconds, fraction * 60.0f) : fraction * 60.0f;
		m_minute = (int)minute;
		m_secondsPerSecond = 60.0f / secondsPerMinute;
		ShowTime();
	}

	void Start()
	{
		MatchStateController.MatchEventOccured += HandleMatchEventOccured;
	}

	void OnDestroy()
	{
		MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
	}

	void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
	{
		if (matchEvent == MatchStateController.MatchEvent.PauseMatch)
		{
			m_secondsPerSecond = 0.0f;
		}
	}

	public void ToggleView(bool show)
	{
		NGUITools.SetActive(gameObject, show);
	}

	void Update()
	{
		m_seconds = Mathf.Min(m_seconds + Time.deltaTime * m_secondsPerSecond, 59.0f);
		ShowTime();
	}

	void ShowTime()
	{
		m_timeLabel.text = m_minute.ToString("00") + ":" + ((int)m_seconds).ToString("00");
	}
}
