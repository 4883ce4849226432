using UnityEngine;

/// <summary>
/// Shows the active team's reputation, refreshed each time the view is shown.
/// </summary>
public class ReputationView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_reputationLabel;

	private void OnEnable()
	{
		if (TeamManager.ActiveTeam != null)
		{
			m_reputationLabel.text = string.Format("{0:n0}", TeamManager.ActiveTeam.Reputation);
		}
	}
}
