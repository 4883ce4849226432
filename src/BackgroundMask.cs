using System;
using UnityEngine;

/// <summary>
/// A full-screen mask that fades in (MaskBackground) to hide scene changes and out
/// (UnmaskBackground) to show the scene. Fades run in real time. The scene's mask object drives
/// its widget; when the scene has none, one is made (starting opaque, as after a load).
/// </summary>
public class BackgroundMask : MonoBehaviour
{
	const float DEFAULT_FADE_DURATION = 0.5f;

	[SerializeField] private UIWidget m_mask_widget;

	private static BackgroundMask s_instance;

	private float m_opacity = 1f;
	private float m_target_opacity = 1f;
	private float m_fade_speed;
	private Action m_on_complete;

	/// <summary>
	/// 0 when the scene shows, 1 when it is fully hidden.
	/// </summary>
	public static float Opacity
	{
		get { return s_instance != null ? s_instance.m_opacity : 0f; }
	}

	private void Awake()
	{
		s_instance = this;
		ApplyOpacity();
	}

	public static void MaskBackground(float duration = DEFAULT_FADE_DURATION, Action onComplete = null)
	{
		GetInstance().StartFade(1f, duration, onComplete);
	}

	public static void UnmaskBackground(float duration = DEFAULT_FADE_DURATION, Action onComplete = null)
	{
		GetInstance().StartFade(0f, duration, onComplete);
	}

	private static BackgroundMask GetInstance()
	{
		if (s_instance == null)
		{
			new GameObject("BackgroundMask").AddComponent<BackgroundMask>();
		}
		return s_instance;
	}

	private void StartFade(float target, float duration, Action onComplete)
	{
		m_target_opacity = target;
		m_on_complete = onComplete;
		if (duration <= 0f)
		{
			m_opacity = target;
			FadeFinished();
		}
		else
		{
			m_fade_speed = 1f / duration;
		}
	}

	private void Update()
	{
		if (m_opacity == m_target_opacity)
		{
			return;
		}
		m_opacity = Mathf.MoveTowards(m_opacity, m_target_opacity, m_fade_speed * Time.unscaledDeltaTime);
		if (m_opacity == m_target_opacity)
		{
			FadeFinished();
		}
		else
		{
			ApplyOpacity();
		}
	}

	private void FadeFinished()
	{
		ApplyOpacity();
		Action onComplete = m_on_complete;
		m_on_complete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void ApplyOpacity()
	{
		if (m_mask_widget != null)
		{
			m_mask_widget.alpha = m_opacity;
		}
	}
}
