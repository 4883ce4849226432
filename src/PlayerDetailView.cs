using UnityEngine;

/// <summary>
/// Detail view of an available player: of the squad (the name can be edited) or on sale (with his
/// price).
/// </summary>
public class PlayerDetailView : PlayerDetailViewBase
{
	[SerializeField] UILabel m_priceLabel;
	[SerializeField] string m_idleAnimationClip = "idle";

	/// <summary>The squad's rows follow the player's own events, so squadView needs no call.</summary>
	public void Init(Player p, bool isBuying, SquadView squadView)
	{
		m_player = p;
		m_originalName = p.Name;
		SetSkillStars();
		SetPlayerLabels(isBuying);
		SetCountryFlag();
		NGUITools.SetActiveSelf(m_priceLabel.gameObject, isBuying);
		m_priceLabel.text = string.Format("{0:n0}", p.Price);
		Open(m_idleAnimationClip);
	}
}
