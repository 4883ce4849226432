using UnityEngine;

/// <summary>
/// A loaded match player model: its body and head renderers and its animations. Goalie and
/// MatchPlayer parent it and dress it in a kit.
/// </summary>
public class MatchPlayerModel : MonoBehaviour
{
	const string KIT_TEXTURE_PROPERTY = "_MainTex";
	const string NUMBER_COLOUR_PROPERTY = "_NumberColor";

	[SerializeField] private Renderer m_body_renderer;
	[SerializeField] private Renderer m_head_renderer;

	public Animation Animation => GetComponentInChildren<Animation>();

	/// <summary>
	/// A null texture keeps the current one.
	/// </summary>
	public void SetKit(Texture2D kitTexture, Color numberColour)
	{
		if (m_body_renderer == null)
		{
			return;
		}
		if (kitTexture != null)
		{
			m_body_renderer.material.SetTexture(KIT_TEXTURE_PROPERTY, kitTexture);
		}
		m_body_renderer.material.SetColor(NUMBER_COLOUR_PROPERTY, numberColour);
	}

	public void SetVisibility(bool body, bool head)
	{
		if (m_body_renderer != null)
		{
			m_body_renderer.enabled = body;
		}
		if (m_head_renderer != null)
		{
			m_head_renderer.enabled = head;
		}
	}

	/// <summary>
	/// Plays the clip if the model has it.
	/// </summary>
	public void PlayClip(string clipName, bool crossFade)
	{
		Animation animation = Animation;
		if (animation == null || animation.GetClip(clipName) == null)
		{
			return;
		}
		if (crossFade)
		{
			animation.CrossFade(clipName);
		}
		else
		{
			animation.Play(clipName);
		}
	}

	/// <summary>
	/// Poses the model at the clip's first frame.
	/// </summary>
	public void SampleClipStart(string clipName)
	{
		Animation animation = Animation;
		if (animation == null || animation[clipName] == null)
		{
			return;
		}
		AnimationState state = animation[clipName];
		state.enabled = true;
		state.time = 0f;
		animation.Sample();
		state.enabled = false;
	}
}
