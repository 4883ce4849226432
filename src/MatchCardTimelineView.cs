/*
 * Shows a debug timeline of the match's chance cards, and does so only while the Parse debug
 * database is in use. Each card is drawn by one MatchCardView, and the view at the current card
 * index is highlighted. The timeline is rebuilt from the match state when the object is enabled
 * and when the active team's mentality changes. The highlight moves each time a card is drawn.
 * Match events write debug text into a label, and a button shows or hides the contents container.
 */
using UnityEngine;

public class MatchCardTimelineView : MonoBehaviour
{
	#region Inspector variables.

	/// <summary>
	/// Needs at least as many entries as the match has chance cards, because SetTimeline indexes
	/// this array by card position.
	/// </summary>
	[SerializeField] MatchCardView[] m_matchCardViews;
	[SerializeField] GameObject		 m_contentsContainer;
	[SerializeField] UIButton		 m_contentsToggleButton;
	[SerializeField] UILabel		 m_matchCardDebugLabel;

	#endregion

	#region Member variables.

	/// <summary>
	/// Starts false and is flipped only by the toggle button, so card-drawn updates are ignored
	/// until the contents have been opened once.
	/// </summary>
	bool m_isContentsEnabled;

	#endregion
	
	void OnEnable()
	{
		if ((ParseManager.IsInitialized == true) && (ParseManager.Instance.IsUsingDebugDB == true) &&
			(MatchStateManager.IsInitialized == true) && (MatchStateManager.Instance.MatchChanceCards != null))
		{
			SetTimeline(MatchStateManager.Instance.MatchChanceCards , MatchStateManager.Instance.MatchCardIndex);
		}
	}

	void Start()
	{
		if ((ParseManager.IsInitialized == true) && (ParseManager.Instance.IsUsingDebugDB == true))
		{
			if (MatchStateManager.IsInitialized == true)
			{
				MatchStateManager.Instance.MatchCardDrawn += HandleMatchCardDrawn;
			}
			if (TeamManager.IsInitialized == true)
			{
				TeamManager.ActiveTeam.MentalityChanged += HandleActiveTeamMentalityChanged;
			}

			MatchStateController.MatchEventOccured += HandleMatchEventOccured;
			EventDelegate.Add(m_contentsToggleButton.onClick , HandleContentsToggleButtonClicked);
		}
	}

	void OnDestroy()
	{
		// Uses the same conditions as Start, so that only the handlers Start added are removed.
		if ((ParseManager.IsInitialized == true) && (ParseManager.Instance.IsUsingDebugDB == true))
		{
			if (MatchStateManager.IsInitialized == true)
			{
				MatchStateManager.Instance.MatchCardDrawn -= HandleMatchCardDrawn;
			}
			if (TeamManager.IsInitialized == true)
			{
				TeamManager.ActiveTeam.MentalityChanged -= HandleActiveTeamMentalityChanged;
			}

			MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
			EventDelegate.Remove(m_contentsToggleButton.onClick , HandleContentsToggleButtonClicked);
		}
	}

	void HandleActiveTeamMentalityChanged(Team.Mentality mentality)
	{
		if ((ParseManager.IsInitialized == true) && (ParseManager.Instance.IsUsingDebugDB == true) &&
			(MatchStateManager.IsInitialized == true) && (MatchStateManager.Instance.MatchChanceCards != null))
		{
			SetTimeline(MatchStateManager.Instance.MatchChanceCards , MatchStateManager.Instance.MatchCardIndex);
		}
	}
	
	void SetTimeline(MatchStateManager.MatchChanceCard[] matchCards , int currentMatchCardIndex)
	{		
		// Card i is set up by view i; for example, with index 3 only the fourth view is drawn as
		// active.
		if ((ParseManager.IsInitialized == true) && (ParseManager.Instance.IsUsingDebugDB == true) && (matchCards != null))
		{
			for (int i = 0; i < matchCards.Length; ++i)
			{
				m_matchCardViews[i].Init(matchCards[i]);
				m_matchCardViews[i].IsActive = (i == currentMatchCardIndex);
			}
		}
	}

	void HandleMatchCardDrawn(MatchStateManager.MatchChanceCard matchCard)
	{
		// The label is shown only while the drawn card is a passive chance; other card types hide
		// it until the next passive one.
		if ((m_isContentsEnabled == true) && (MatchStateManager.IsInitialized == true))
		{
			m_matchCardDebugLabel.cachedGameObject.SetActive(matchCard.CardType ==
				MatchStateManager.MatchChanceCard.Type.PassiveChance);

			for (int i = 0; i < m_matchCardViews.Length; ++i)
			{
				m_matchCardViews[i].IsActive = i == MatchStateManager.Instance.MatchCardIndex;
			}
		}
	}

	void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent , float minute , object[] args)
	{
		if (matchEvent == MatchStateController.MatchEvent.PassiveMatchChance)
		{
			// For a passive chance, args[0] holds the random draw and args[1] holds the conversion
			// rate. A draw of 0.30 against a rate of 0.45 gives a goal, because the draw must not
			// exceed the rate.
			float probability = (float)args[0];
			float conversionRate = (float)args[1];
			bool isGoal = probability <= conversionRate;

			// The bracketed tokens are NGUI colour markup, and each [-] closes the colour opened
			// before it.
			m_matchCardDebugLabel.text = "Random Num: " + probability.ToString("n2") + "[000000] | "
				+ "[-] Adjusted Conversion Rate : " + conversionRate.ToString("n2") + "[000000] | "
				+ "[-] [0000FF]" + (isGoal ? "GOAL!" : "NO GOAL!") + "[-]";
		}
		else if (matchEvent == MatchStateController.MatchEvent.PlayerInjured)
		{
			// For an injury, args[0] is the injured Player.
			Player player = (Player)args[0];

			m_matchCardDebugLabel.text = "Name : " + player.Name + " " + player.CurrentInjury;
		}
	}

	#region Event Handling

	void HandleContentsToggleButtonClicked()
	{
		m_isContentsEnabled = !m_isContentsEnabled;
		m_contentsContainer.SetActive(m_isContentsEnabled);
	}

	#endregion
}
