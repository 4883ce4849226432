using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds the deck of match cards that MatchStateController plays in order over the match:
/// NoEvent cards with one Injury and one YellowCard, and chance cards shared between the sides
/// by their midfield skill. In the match-state tester the deck goes to MatchStateSimulator.
/// </summary>
public class MatchStateManager : MonoSingleton<MatchStateManager>
{
	public class MatchChanceCard
	{
		public enum Type
		{
			NoEvent,
			ActiveChance,
			PassiveChance,
			Injury,
			YellowCard
		}

		public MatchChanceCard(Type cardType, int difficultyIndex, string keyCode)
		{
			CardType = cardType;
			DifficultyIndex = difficultyIndex;
			KeyCode = keyCode;
		}

		public Type CardType { get; private set; }
		public int DifficultyIndex { get; private set; }
		public string KeyCode { get; private set; }
	}

	// Difficulty tiers run from 0 (forwards far above the defence) to TIER_COUNT - 1.
	public const int TIER_COUNT = 5;
	// Average skill points between two tiers.
	const float SKILL_PER_TIER = 10.0f;

	#region Inspector variables.

	[SerializeField] int					m_deckSize = 18;
	[SerializeField] int					m_numOfChances = 6;
	// Tester scene only: one row per match-day player of both teams.
	[SerializeField] MatchStatePlayerView	m_playerViewTemplate;
	[SerializeField] GameObject				m_playerViewContainer;

	#endregion

	public event Action<MatchChanceCard> MatchCardDrawn;

	public MatchChanceCard[] MatchChanceCards { get; private set; }
	public int MatchCardIndex { get; private set; }
	public float MidfieldDifference { get; private set; }

	void Awake()
	{
		Instance = this;
		MatchCardIndex = -1;
	}

	void Start()
	{
		if (m_playerViewTemplate != null)
		{
			AddPlayerRows(TeamManager.ActiveTeam);
			AddPlayerRows(TeamManager.PassiveTeam);
		}
	}

	void AddPlayerRows(Team team)
	{
		foreach (Player player in team.MatchDayPlayers)
		{
			GameObject row = NGUITools.AddChild(m_playerViewContainer, m_playerViewTemplate.gameObject);
			row.GetComponent<MatchStatePlayerView>().Init(player);
		}
	}

	public void BuildDeck()
	{
		Team active = TeamManager.ActiveTeam;
		Team passive = TeamManager.PassiveTeam;
		int activeMidfield = active.TotalSkillInFormationArea(Team.FormationArea.Midfield);
		int passiveMidfield = passive.TotalSkillInFormationArea(Team.FormationArea.Midfield);
		MidfieldDifference = activeMidfield - passiveMidfield;

		int chances = MatchStateSimulator.IsInitialized ? MatchStateSimulator.Instance.NumOfInitChances : m_numOfChances;
		float activeShare = (activeMidfield + passiveMidfield) > 0 ? activeMidfield / (float)(activeMidfield + passiveMidfield) : 0.5f;
		int activeChances = Mathf.RoundToInt(chances * activeShare);

		int activeTier = DifficultyTier(active, passive);
		int passiveTier = DifficultyTier(passive, active);

		List<MatchChanceCard> cards = new List<MatchChanceCard>();
		for (int i = 0; i < chances; ++i)
		{
			bool isActive = i < activeChances;
			int tier = isActive ? activeTier : passiveTier;
			cards.Add(new MatchChanceCard(isActive ? MatchChanceCard.Type.ActiveChance : MatchChanceCard.Type.PassiveChance,
				tier, (isActive ? "A" : "P") + tier));
		}
		cards.Add(new MatchChanceCard(MatchChanceCard.Type.Injury, 0, "I"));
		cards.Add(new MatchChanceCard(MatchChanceCard.Type.YellowCard, 0, "Y"));
		while (cards.Count < m_deckSize)
		{
			cards.Add(new MatchChanceCard(MatchChanceCard.Type.NoEvent, 0, "-"));
		}

		for (int i = cards.Count - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			MatchChanceCard card = cards[i];
			cards[i] = cards[j];
			cards[j] = card;
		}

		MatchChanceCards = cards.ToArray();
		MatchCardIndex = -1;

		if (MatchStateSimulator.IsInitialized)
		{
			MatchStateSimulator.Instance.SimulateScore(MatchChanceCards, active, passive);
		}
	}

	/// <summary>
	/// The attackers' average forward skill against the defenders' average defence skill (the
	/// keeper counts in the defence): every SKILL_PER_TIER points in the attackers' favour is one
	/// tier easier.
	/// </summary>
	static int DifficultyTier(Team attackers, Team defenders)
	{
		int[] attackFormation = attackers.GetCurrentFormationAsArray();
		int[] defenceFormation = defenders.GetCurrentFormationAsArray();
		float attack = attackers.TotalSkillInFormationArea(Team.FormationArea.Forward) / (float)attackFormation[2];
		float defence = defenders.TotalSkillInFormationArea(Team.FormationArea.Defence) / (float)(defenceFormation[0] + 1);
		return Mathf.Clamp(TIER_COUNT / 2 - Mathf.RoundToInt((attack - defence) / SKILL_PER_TIER), 0, TIER_COUNT - 1);
	}

	/// <summary>Draws the next card of the deck; MatchStateController plays it.</summary>
	public MatchChanceCard DrawNextCard()
	{
		MatchCardIndex++;
		MatchChanceCard card = MatchChanceCards[MatchCardIndex];
		if (MatchCardDrawn != null)
		{
			MatchCardDrawn(card);
		}
		return card;
	}
}
