using UnityEngine;

/// <summary>
/// Shows the ladder step the active team's reputation has reached, refreshed each time the view is
/// shown: "RANK n" from 1, or "UNRANKED" below the first step.
/// </summary>
public class LadderRankView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_rankLabel;

	private void OnEnable()
	{
		if (TeamManager.ActiveTeam != null && LadderManager.IsInitialized)
		{
			int ladderIndex = LadderManager.Instance.GetLadderIndexByRepThreshold(TeamManager.ActiveTeam.Reputation);
			m_rankLabel.text = ladderIndex < 0 ? "UNRANKED" : "RANK " + (ladderIndex + 1);
		}
	}
}
