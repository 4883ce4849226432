using UnityEngine;

/// <summary>
/// Detail view of a banned player: his details and the matches he is banned for.
/// </summary>
public class PlayerBannedDetailView : PlayerDetailViewBase
{
	[SerializeField] UILabel m_banLabel;
	[SerializeField] string m_idleAnimationClip = "idle";

	public void Init(Player p)
	{
		m_player = p;
		m_originalName = p.Name;
		SetSkillStars();
		SetPlayerLabels(true);
		SetCountryFlag();
		m_banLabel.text = string.Format("Banned for {0} {1}", p.MatchesBanned, p.MatchesBanned > 1 ? "matches" : "match");
		Open(m_idleAnimationClip);
	}
}
