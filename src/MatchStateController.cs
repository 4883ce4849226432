using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a match from the pre-match view to the result: a ticker counts the match minutes and
/// each drawn card of MatchStateManager's deck is played at its minute. Every step is raised
/// through MatchEventOccured with positional args that the handlers read unchecked.
/// </summary>
public class MatchStateController : MonoSingleton<MatchStateController>
{
	/// <summary>Raised in match order; the comments give each event's args.</summary>
	public enum MatchEvent
	{
		PrematchView,
		WalkOnPitch,				// Action to call when the walk-on ends
		MatchStart,					// active Team, passive Team, Transform[9] pitch zones
		KickOff,					// active score, passive score, Action called as the kick-off phase starts
		Tick,						// real seconds of one match minute
		PauseMatch,
		ResumeMatch,
		BallZoneChanged,			// PitchZone
		PossessionGained,			// PitchZone
		PossessionLost,				// PitchZone
		CounterAttack,				// PitchZone from, PitchZone to
		ActiveMatchChanceBuildUp,	// difficulty tier
		ActiveMatchChance,			// chance name, shooting Player
		PassiveMatchChance,			// rolled float 0..1, conversion rate float 0..1
		GoalScored,					// team name, scorer Player or PitchZone, active score, passive score[, true: replay]
		GoalMissed,					// shot on target
		ReKickOff,					// Action called as the kick-off phase starts, phase transition time
		PlayerInjured,				// Player
		PlayerBooked,				// bookings, Player, Team, team name
		HalfTime,					// active score, passive score
		MatchEnded,					// active score, passive score
		MatchResolved				// active score, passive score
	}

	public enum PitchArea
	{
		Left,
		Center,
		Right
	}

	/// <summary>Three zones per area; zone 2 is the bottom-left and zone 6 the top-right corner.</summary>
	public enum PitchZone
	{
		LeftTop,
		LeftMiddle,
		LeftBottom,
		CenterTop,
		Center,
		CenterBottom,
		RightTop,
		RightMiddle,
		RightBottom
	}

	public delegate void MatchEventHandler(MatchEvent matchEvent, float minute, params object[] args);

	public static event MatchEventHandler MatchEventOccured;

	#region Inspector variables.

	[SerializeField] float				m_secondsPerMinute = 1.0f;
	[SerializeField] int				m_halfLength = 45;
	[SerializeField] float				m_reKickOffTime = 2.0f;
	[SerializeField] float				m_resultDelay = 3.0f;
	// In PitchZone order; handed to the blob simulator with MatchStart.
	[SerializeField] Transform[]		m_pitchZones;
	[SerializeField] MatchEventView		m_matchEventView;

	#endregion

	#region Member variables.

	bool			m_ticking;
	float			m_minuteTimer;
	bool			m_walkOnShown;
	bool			m_halfTimeDone;
	bool			m_kickOffPending;
	bool			m_matchEnded;
	PitchZone		m_ballZone = PitchZone.Center;
	bool			m_activeHasBall = true;

	#endregion

	public int ActiveTeamScore { get; private set; }
	public int PassiveTeamScore { get; private set; }
	public float CurrentMinute { get; private set; }
	public Player ActiveTeamShootingPlayer { get; private set; }

	int MatchLength
	{
		get { return m_halfLength * 2; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		InGameSquadView.OnCloseView += HandleSquadViewClosed;
		MatchStateManager.Instance.BuildDeck();
		// One frame later, so the views that subscribe in their own Start see the pre-match.
		StartCoroutine(ShowPrematch());
	}

	void OnDestroy()
	{
		InGameSquadView.OnCloseView -= HandleSquadViewClosed;
	}

	IEnumerator ShowPrematch()
	{
		yield return null;
		RaiseMatchEvent(MatchEvent.PrematchView);
	}

	void Update()
	{
		if (!m_ticking)
		{
			return;
		}

		m_minuteTimer += Time.deltaTime;
		if (m_minuteTimer >= m_secondsPerMinute)
		{
			m_minuteTimer -= m_secondsPerMinute;
			CurrentMinute += 1;
			PlayMinute();
			if (m_ticking)
			{
				RaiseMatchEvent(MatchEvent.Tick, m_secondsPerMinute);
			}
		}
	}

	/// <summary>Raises a match event at the current minute.</summary>
	public void RaiseMatchEvent(MatchEvent matchEvent, params object[] args)
	{
		if (MatchEventOccured != null)
		{
			MatchEventOccured(matchEvent, CurrentMinute, args);
		}
	}

	/// <summary>
	/// The blob simulator calls the Action when the walk-on phase ends; that starts the match.
	/// </summary>
	public void ShowWalkOnPitch()
	{
		m_walkOnShown = true;
		RaiseMatchEvent(MatchEvent.WalkOnPitch, (Action)HandleWalkOnEnded);
	}

	public void StopTicker()
	{
		m_ticking = false;
		RaiseMatchEvent(MatchEvent.PauseMatch);
	}

	/// <summary>
	/// Restarts the ticker (after half time the second half kicks off first), then plays the rest
	/// of the current minute: cards still due, half or full time.
	/// </summary>
	public void ResumeMatch()
	{
		RaiseMatchEvent(MatchEvent.ResumeMatch);
		if (m_kickOffPending)
		{
			m_kickOffPending = false;
			m_minuteTimer = 0.0f;
			m_ballZone = PitchZone.Center;
			RaiseMatchEvent(MatchEvent.KickOff, ActiveTeamScore, PassiveTeamScore, (Action)HandleKickOffStarted);
		}
		StartTicker();
		PlayMinute();
	}

	void StartTicker()
	{
		if (m_matchEnded)
		{
			return;
		}
		m_ticking = true;
		// A resume goes on from the part of the minute already played; its Tick carries it.
		if (MatchEventOccured != null)
		{
			MatchEventOccured(MatchEvent.Tick, CurrentMinute + m_minuteTimer / m_secondsPerMinute, m_secondsPerMinute);
		}
	}

	void HandleWalkOnEnded()
	{
		m_ballZone = PitchZone.Center;
		m_activeHasBall = true;
		RaiseMatchEvent(MatchEvent.MatchStart, TeamManager.ActiveTeam, TeamManager.PassiveTeam, m_pitchZones);
		StartTicker();
	}

	void HandleKickOffStarted()
	{
		m_ballZone = PitchZone.Center;
	}

	void HandleSquadViewClosed(bool subbed)
	{
		// The pre-match tactics close at minute 0 starts the walk-on, a close later in minute 0
		// resumes here; closes after minute 0 resume through MatchChanceViewManager.
		if (CurrentMinute == 0 && !m_walkOnShown)
		{
			ShowWalkOnPitch();
		}
		else if (CurrentMinute == 0)
		{
			ResumeMatch();
		}
	}

	/// <summary>
	/// Plays the cards due by the current minute, then half or full time. Stops early when a card
	/// pauses the match; ResumeMatch carries on from there.
	/// </summary>
	void PlayMinute()
	{
		MatchStateManager manager = MatchStateManager.Instance;
		while (m_ticking && manager.MatchCardIndex + 1 < manager.MatchChanceCards.Length
			&& CardMinute(manager.MatchCardIndex + 1) <= CurrentMinute)
		{
			PlayCard(manager.DrawNextCard());
		}

		if (!m_ticking)
		{
			return;
		}

		if (!m_halfTimeDone && CurrentMinute >= m_halfLength)
		{
			m_halfTimeDone = true;
			m_kickOffPending = true;
			RaiseMatchEvent(MatchEvent.HalfTime, ActiveTeamScore, PassiveTeamScore);
			StopTicker();
		}
		else if (CurrentMinute >= MatchLength)
		{
			m_ticking = false;
			m_matchEnded = true;
			RaiseMatchEvent(MatchEvent.MatchEnded, ActiveTeamScore, PassiveTeamScore);
			Invoke("ResolveMatch", m_resultDelay);
		}
	}

	void ResolveMatch()
	{
		RaiseMatchEvent(MatchEvent.MatchResolved, ActiveTeamScore, PassiveTeamScore);
	}

	/// <summary>The deck is spread evenly over the match: card i of n at (i + 1) / (n + 1) of it.</summary>
	int CardMinute(int index)
	{
		int count = MatchStateManager.Instance.MatchChanceCards.Length;
		return Mathf.Max(1, Mathf.CeilToInt((index + 1) * MatchLength / (float)(count + 1)));
	}

	void PlayCard(MatchStateManager.MatchChanceCard card)
	{
		switch (card.CardType)
		{
			case MatchStateManager.MatchChanceCard.Type.NoEvent:
				MoveBall();
				break;
			case MatchStateManager.MatchChanceCard.Type.ActiveChance:
				PlayActiveChance(card);
				break;
			case MatchStateManager.MatchChanceCard.Type.PassiveChance:
				PlayPassiveChance(card);
				break;
			case MatchStateManager.MatchChanceCard.Type.Injury:
				InjurePlayer();
				break;
			case MatchStateManager.MatchChanceCard.Type.YellowCard:
				BookPlayer();
				break;
		}
	}

	/// <summary>
	/// The active team attacks the Right area and the passive team the Left one; the ball changes
	/// hands when it reaches the other side's attacking area.
	/// </summary>
	void MoveBall()
	{
		PitchZone zone = (PitchZone)UnityEngine.Random.Range(0, 8);
		if (zone >= m_ballZone)
		{
			zone += 1;
		}
		m_ballZone = zone;
		RaiseMatchEvent(MatchEvent.BallZoneChanged, zone);

		PitchArea area = (PitchArea)((int)zone / 3);
		if (area != PitchArea.Center && (area == PitchArea.Right) != m_activeHasBall)
		{
			m_activeHasBall = area == PitchArea.Right;
			HandToMatchEventView(m_activeHasBall ? MatchEvent.PossessionGained : MatchEvent.PossessionLost, zone);
			RaiseMatchEvent(m_activeHasBall ? MatchEvent.PossessionGained : MatchEvent.PossessionLost, zone);
		}
	}

	void PlayActiveChance(MatchStateManager.MatchChanceCard card)
	{
		RaiseMatchEvent(MatchEvent.ActiveMatchChanceBuildUp, card.DifficultyIndex);

		string chanceName = MatchChanceOrganizer.Instance.GetNextChanceByDifficultyTier(card.DifficultyIndex,
			MatchChanceOrganizer.ChanceTableType.ACTIVE_TEAM).Key;
		MatchChanceManager.Instance.ImportMatchChance(GameData.Instance.match_chance_json_list.GetData(chanceName));
		MatchChanceManager.Instance.MatchChanceFinished += HandleActiveChanceFinished;
		// The chance picked its shooter from the active team's players.
		ActiveTeamShootingPlayer = MatchChanceManager.Instance.m_human_player.Player;
		m_activeHasBall = true;
		m_ballZone = PitchZone.RightMiddle;

		StopTicker();
		RaiseMatchEvent(MatchEvent.ActiveMatchChance, chanceName, ActiveTeamShootingPlayer);
	}

	void HandleActiveChanceFinished(bool goalScored, bool shotOnTarget)
	{
		MatchChanceManager.Instance.MatchChanceFinished -= HandleActiveChanceFinished;
		if (goalScored)
		{
			ActiveTeamScore++;
			HandToMatchEventView(MatchEvent.GoalScored, m_ballZone);
			RaiseMatchEvent(MatchEvent.GoalScored, TeamManager.ActiveTeam.Name, ActiveTeamShootingPlayer,
				ActiveTeamScore, PassiveTeamScore, true);
			RaiseMatchEvent(MatchEvent.ReKickOff, (Action)HandleKickOffStarted, m_reKickOffTime);
		}
		else
		{
			RaiseMatchEvent(MatchEvent.GoalMissed, shotOnTarget);
		}
		ResumeMatch();
	}

	/// <summary>
	/// The passive side's chance is rolled: r in 0..1 against the organizer's percentage as a rate.
	/// </summary>
	void PlayPassiveChance(MatchStateManager.MatchChanceCard card)
	{
		float rate = MatchChanceOrganizer.Instance.GetNextChanceByDifficultyTier(card.DifficultyIndex,
			MatchChanceOrganizer.ChanceTableType.PASSIVE_TEAM).Value / 100.0f;
		float roll = UnityEngine.Random.value;

		PitchZone zone = (PitchZone)UnityEngine.Random.Range((int)PitchZone.LeftTop, (int)PitchZone.LeftBottom + 1);
		RaiseMatchEvent(MatchEvent.CounterAttack, m_ballZone, zone);
		m_ballZone = zone;
		m_activeHasBall = false;
		RaiseMatchEvent(MatchEvent.PassiveMatchChance, roll, rate);

		if (roll <= rate)
		{
			PassiveTeamScore++;
			HandToMatchEventView(MatchEvent.GoalScored, zone);
			RaiseMatchEvent(MatchEvent.GoalScored, TeamManager.PassiveTeam.Name, zone, ActiveTeamScore, PassiveTeamScore);
			// Back to the centre spot; the match is already running, so only the events are raised.
			RaiseMatchEvent(MatchEvent.ReKickOff, (Action)HandleKickOffStarted, m_reKickOffTime);
			RaiseMatchEvent(MatchEvent.ResumeMatch);
		}
	}

	void InjurePlayer()
	{
		List<Player> players = TeamManager.ActiveTeam.MatchDayPlayers.FindAll(p => !p.IsInjured);
		if (players.Count == 0)
		{
			return;
		}
		Player player = players[UnityEngine.Random.Range(0, players.Count)];
		Array severities = Enum.GetValues(typeof(Player.InjurySeverity));
		player.Injure((Player.InjurySeverity)severities.GetValue(UnityEngine.Random.Range(0, severities.Length)));
		RaiseMatchEvent(MatchEvent.PlayerInjured, player);
	}

	void BookPlayer()
	{
		Team team = UnityEngine.Random.value < 0.5f ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
		Player player = team.MatchDayPlayers[UnityEngine.Random.Range(0, team.MatchDayPlayers.Count)];
		player.Book();
		RaiseMatchEvent(MatchEvent.PlayerBooked, player.Bookings, player, team, team.Name);
	}

	/// <summary>MatchEventView pops up goals and possession changes at the ball zone (PLAN decision 11).</summary>
	void HandToMatchEventView(MatchEvent matchEvent, PitchZone zone)
	{
		if (m_matchEventView != null)
		{
			m_matchEventView.HandleMatchEventOccured(matchEvent, m_pitchZones[(int)zone].position);
		}
	}
}
