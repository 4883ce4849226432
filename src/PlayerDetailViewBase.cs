using UnityEngine;

/// <summary>
/// What the player detail views share: the player's labels, flag and skill stars, the 3D preview,
/// the fading background mask, and closing (which keeps a name typed into the name input).
/// </summary>
public class PlayerDetailViewBase : MonoBehaviour
{
	[SerializeField] protected UIWidget m_backgroundMask;
	[SerializeField] protected GameObject m_mainContainer;
	[SerializeField] protected PlayerPreviewView m_playerPreviewView;
	[SerializeField] UILabel m_nameLabel;
	[SerializeField] UIInput m_nameInput;
	[SerializeField] UILabel m_positionLabel;
	[SerializeField] UILabel m_ageLabel;
	[SerializeField] UISprite m_countryFlag;
	[SerializeField] UISprite[] m_starSprites;

	protected Player m_player;
	protected string m_originalName;

	/// <summary>
	/// The close button's click: hides the view. A new, non-empty name typed into the name input
	/// becomes the player's name.
	/// </summary>
	public void Close()
	{
		if (m_nameInput != null && m_nameInput.gameObject.activeSelf)
		{
			string typedName = m_nameInput.value.Trim();
			if (typedName.Length > 0 && typedName != m_originalName)
			{
				m_player.Name = typedName;
			}
		}
		TweenAlpha.Begin(m_backgroundMask.cachedGameObject, 0.25f, 0.0f);
		NGUITools.SetActiveSelf(m_mainContainer, false);
		m_playerPreviewView.Hide();
	}

	/// <summary>Each star covers 20 points of the team-modified skill.</summary>
	protected void SetSkillStars()
	{
		float skill = (TeamManager.ActiveTeam != null) ? TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(m_player) : m_player.Skill;
		for (int i = 0; i < m_starSprites.Length; i++)
		{
			m_starSprites[i].fillAmount = Mathf.Clamp((int)skill - i * 20, 0, 20) / 20.0f;
		}
	}

	/// <summary>A read-only view shows the name as a label; otherwise it can be edited in the input.</summary>
	protected void SetPlayerLabels(bool isReadOnly)
	{
		m_nameLabel.text = m_player.Name;
		if (m_nameInput != null)
		{
			m_nameInput.value = m_player.Name;
			NGUITools.SetActiveSelf(m_nameInput.gameObject, !isReadOnly);
			NGUITools.SetActiveSelf(m_nameLabel.gameObject, isReadOnly);
		}
		m_positionLabel.text = m_player.Position.ToString().ToUpper();
		m_ageLabel.text = m_player.Age.ToString();
	}

	protected void SetCountryFlag()
	{
		m_countryFlag.spriteName = m_player.Country;
	}

	protected void ShowPlayerPreview(string clip, InjuryMarkers injuryMarkers)
	{
		m_playerPreviewView.Show(clip, injuryMarkers);
	}

	/// <summary>Shows the panel with the mask fading in from transparent, and the preview playing the clip.</summary>
	protected void Open(string clip)
	{
		m_backgroundMask.alpha = 0;
		NGUITools.SetActiveSelf(m_mainContainer, true);
		TweenAlpha.Begin(m_backgroundMask.cachedGameObject, 0.25f, 0.5f);
		ShowPlayerPreview(clip, null);
	}
}
