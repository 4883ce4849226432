using UnityEngine;

/// <summary>
/// A squad row's status icon (the matches label sits on it): injured (with the matches he still
/// misses), banned (with the matches of the ban), or hidden for an available player.
/// </summary>
public class SquadEntryStatusView : MonoBehaviour
{
	[SerializeField] UISprite m_icon;
	[SerializeField] UILabel m_matchesLabel;
	[SerializeField] string m_injuredSpriteName = "Injured";
	[SerializeField] string m_bannedSpriteName = "Banned";

	public void ShowStatus(Player player)
	{
		bool hasStatus = player.IsInjured || player.IsBanned;
		NGUITools.SetActiveSelf(m_icon.gameObject, hasStatus);
		if (player.IsInjured)
		{
			m_icon.spriteName = m_injuredSpriteName;
			m_matchesLabel.text = player.CurrentInjury.MatchesTillRecovery.ToString();
		}
		else if (player.IsBanned)
		{
			m_icon.spriteName = m_bannedSpriteName;
			m_matchesLabel.text = player.MatchesBanned.ToString();
		}
	}
}
