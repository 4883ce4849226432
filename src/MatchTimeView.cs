using UnityEngine;

/// <summary>
/// The match clock "MM:SS": each Tick restarts it at the minute and its seconds run up over the
/// real seconds that one match minute lasts.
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
		m_minute = (int)minute;
		m_seconds = fraction * 60.0f;
		m_secondsPerSecond = 60.0f / secondsPerMinute;
		ShowTime();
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
