using UnityEngine;

/// <summary>
/// The challenge screen's header: what the coming match is (a ladder match, a competition fixture,
/// or a challenge by id) and what entering it costs.
/// </summary>
public class ChallengeView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel;

	[SerializeField]
	private UILabel m_detailLabel;

	/// <summary>
	/// A ladder match, or the fixture's competition and round (with its leg for two-legged ties).
	/// </summary>
	public void Init(bool isLadderMatch, Fixture fixture)
	{
		if (isLadderMatch)
		{
			m_titleLabel.text = "LADDER MATCH";
			m_detailLabel.text = string.Empty;
			return;
		}

		m_titleLabel.text = fixture.CompetitionName.ToUpper();
		m_detailLabel.text = fixture.CurrentRoundFormatted + (fixture.IsFirstLeg ? string.Empty : " - 2nd Leg");
	}

	public void Init(string id, int cost)
	{
		m_titleLabel.text = id.ToUpper();
		m_detailLabel.text = string.Format("Entry: {0:n0}", cost);
	}
}
