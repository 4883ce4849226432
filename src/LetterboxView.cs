using UnityEngine;

/// <summary>
/// Cinema bars over the top and bottom of the screen during a chance's build-up. Each bar's tween
/// runs from off screen (from) to on screen (to).
/// </summary>
public class LetterboxView : MonoBehaviour
{
	[SerializeField] private TweenPosition m_top_bar;
	[SerializeField] private TweenPosition m_bottom_bar;

	public bool IsPushedIn { get; private set; }

	public void PushIn()
	{
		IsPushedIn = true;
		m_top_bar.PlayForward();
		m_bottom_bar.PlayForward();
	}

	public void PushOut()
	{
		IsPushedIn = false;
		m_top_bar.PlayReverse();
		m_bottom_bar.PlayReverse();
	}
}
