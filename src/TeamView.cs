using UnityEngine;

/// <summary>
/// The team screen's player info area, with its own heal-all button shown while a player is not
/// fully fit.
/// </summary>
public class TeamView : MonoBehaviour
{
	[SerializeField] UIButton m_healAllButton;

	void OnEnable()
	{
		if (TeamManager.ActiveTeam != null)
		{
			NGUITools.SetActiveSelf(m_healAllButton.gameObject, !TeamManager.ActiveTeam.AreAllPlayersFullyFit);
		}
	}

	/// <summary>Called once the players have been healed elsewhere: the button is no longer needed.</summary>
	public void HealAll()
	{
		NGUITools.SetActiveSelf(m_healAllButton.gameObject, false);
	}
}
