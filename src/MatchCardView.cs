/*
 * Draws one chance card in the debug timeline. Init sets the label text and a half-transparent
 * background colour from the card type. IsActive then raises the alpha to full and shows the
 * border for the current card.
 */
using UnityEngine;

public class MatchCardView : MonoBehaviour
{
	#region Inspector variables.

	[SerializeField] UILabel	m_typeLabel;
	[SerializeField] UISprite	m_background;
	[SerializeField] UISprite	m_backgroundBorder;

	#endregion

	#region Member variables.

	bool m_isActive;

	#endregion

	#region Properties.

	public bool IsActive
	{
		get { return m_isActive; }
		set
		{
			m_isActive = value;

			// Keeps the colour channels that Init set and changes only the alpha: 1 when active
			// and 0.5 when inactive.
			m_background.color = new Color(m_background.color.r , m_background.color.g , m_background.color.b , value ? 1 : 0.5f);
			m_backgroundBorder.cachedGameObject.SetActive(value);
		}
	}

	#endregion
	
	public void Init(MatchStateManager.MatchChanceCard matchCard)
	{
		// The card's KeyCode is shown unless the card type below replaces it. Types with no case
		// keep the KeyCode and a black background.
		string typeString = matchCard.KeyCode;
		Color backgroundColor = Color.black;

		switch (matchCard.CardType)
		{
			case MatchStateManager.MatchChanceCard.Type.NoEvent:
				typeString = "-";
				break;
			case MatchStateManager.MatchChanceCard.Type.ActiveChance:
				backgroundColor = Color.green;
				break;
			case MatchStateManager.MatchChanceCard.Type.Injury:
				typeString = "I";
				backgroundColor = new Color(1 , 0.5f , 0);
				break;
			case MatchStateManager.MatchChanceCard.Type.PassiveChance:
				backgroundColor = Color.blue;
				break;
			case MatchStateManager.MatchChanceCard.Type.YellowCard:
				typeString = "Y";
				backgroundColor = Color.yellow;
				break;
		}

		// Every card starts at the inactive alpha, so it looks inactive until IsActive is set to
		// true.
		backgroundColor.a = 0.5f;

		m_typeLabel.text = typeString;
		m_background.color = backgroundColor;
	}
}
