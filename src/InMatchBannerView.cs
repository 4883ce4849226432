using UnityEngine;
using System;

/// <summary>
/// A banner ("KICK OFF", "HALF TIME", ...) shown for a while; OnFinished is raised when it goes.
/// A new Init replaces the banner on show.
/// </summary>
public class InMatchBannerView : MonoBehaviour
{
	[SerializeField] UILabel	m_bannerLabel;
	[SerializeField] GameObject	m_contents;
	[SerializeField] float		m_duration = 2.0f;

	float m_timeLeft;

	public event Action OnFinished;

	public void Init(string text)
	{
		m_bannerLabel.text = text;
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
			if (OnFinished != null)
			{
				OnFinished();
			}
		}
	}
}
