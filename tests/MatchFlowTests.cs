/*
 * Plays a short match through MatchStateController and checks that the in-match views follow it.
 * BuildMatch sets up teams, the debug database, the match chance scene, the blob simulator, a
 * chance organizer and a six-card deck with two chances. It then wires the chance view manager,
 * scoreboard, fireworks, card timeline and controller (3-minute halves at 0.5 s per minute). Every
 * MatchEvent raised on the static MatchEventOccured event is recorded. Run steps the engine while
 * recording each change of banner text. The tests cover a full match, a scoring flick with its
 * replay, pausing the clock for tactics, and which injuries and bookings open the squad view.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using ME = MatchStateController.MatchEvent;
using T7 = MatchStateTesterTests;

/// <summary>Match flow (issue 3): MatchStateController plays a short match from the deck; the in-match views follow it.</summary>
public class MatchFlowTests : IDisposable
{
	readonly List<ME> m_events = new List<ME>();
	readonly List<string> m_banners = new List<string>();
	MatchStateController m_controller;
	MatchChanceScene.Objects m_chance;
	GameObject[] m_panels;
	GameObject m_squad, m_replay, m_firework;
	UILabel m_banner, m_clock;
	UIButton m_close, m_tactics;
	float m_tickMinute;
	TextMesh m_score;
	MatchCardView[] m_cards;

	public MatchFlowTests()
	{
		EngineHost.Reset();
		// The handler goes on a static event, so Dispose must remove it, or later tests would keep
		// writing into this instance's lists.
		MatchStateController.MatchEventOccured += Record;
	}

	public void Dispose() { MatchStateController.MatchEventOccured -= Record; Assert.Empty(EngineHost.Exceptions); }

	void Record(ME matchEvent, float minute, params object[] args)
	{
		m_events.Add(matchEvent);
		// Only the latest Tick minute is kept. Its fractional part is the share of the minute
		// already played.
		if (matchEvent == ME.Tick) m_tickMinute = minute;
	}

	static T Add<T>(string name, params (string, object)[] fields) where T : Component => EngineHost.AddComponent<T>(new GameObject(name), fields);

	static UILabel Label() => Add<UILabel>("Label");

	static GameObject G(string name) => new GameObject(name);

	void BuildMatch(int passiveMidfieldSkill = 60)
	{
		Add<TeamManager>("TeamManager");
		TeamManager.ActiveTeam = T7.MakeTeam("Reds", 60);
		TeamManager.PassiveTeam = T7.MakeTeam("Blues", 60);
		// In the 4-4-2 built by MakeTeam, indices 5 to 8 are the four midfielders. Lowering them
		// tips the midfield toward the active side.
		for (int i = 5; i < 9; i++) TeamManager.PassiveTeam.Players[i].Skill = passiveMidfieldSkill;
		Add<ParseManager>("ParseManager", ("m_isUsingDebugDB", true));
		m_chance = MatchChanceScene.Build();
		// The simulator's zone transforms become the controller's pitch zones.
		BlobSimulatorTests.BuildSimulator(out Transform[] zones);
		// The active chances are the shipped one; passive chances always score.
		Add<MatchChanceOrganizer>("Organizer", ("m_chanceTables", T7.Tables("chance_01", 50, 100)));
		// The deck has six cards, two of which are chances. This matches the six card views and
		// the final card index of 5 checked later.
		Add<MatchStateManager>("MatchStateManager", ("m_deckSize", 6), ("m_numOfChances", 2));

		m_panels = new GameObject[4];
		for (int i = 0; i < 4; i++) m_panels[i] = G("Panel" + i);
		m_banner = Label();
		m_squad = G("Squad");
		(m_replay = G("Replay")).SetActive(false);
		Add<MatchChanceViewManager>("ViewManager", ("m_panelGOs", m_panels), ("m_stateView", G("State")),
			("m_matchTimeView", Add<MatchTimeView>("Clock", ("m_timeLabel", m_clock = Label()))),
			("m_scoreboardVideoView", Add<ScoreboardVideoView>("Video", ("m_contents", m_replay), ("m_videoSprite", Add<UISprite>("Clip")),
				("m_playerNameLabel", Label()), ("m_shotSpeedLabel", Label()), ("m_scoreLabel", Label()), ("m_duration", 1f))),
			("m_tacticsButtonObject", (m_tactics = Add<UIButton>("Tactics")).gameObject), ("m_shootingPlayerView", Add<ShootingPlayerView>("Shooter")),
			("m_squadView", Add<InGameSquadView>("SquadView", ("m_contents", m_squad), ("m_grid", Add<UIGrid>("Rows")),
				("m_rowTemplate", Label()), ("m_timerLabel", Label()), ("m_closeButton", m_close = Add<UIButton>("Close")), ("m_timeLimit", 1f))),
			("m_blobPlayers", G("Blobs")), ("m_cooldownSprite", Add<UISprite>("Cooldown")),
			("m_inMatchBannerView", Add<InMatchBannerView>("BannerView", ("m_bannerLabel", m_banner), ("m_contents", G("BannerBox")), ("m_duration", 0.5f))));

		m_score = Add<TextMesh>("Score");
		Add<StadiumScoreboardView>("Scoreboard", ("m_activeTeamName", Add<TextMesh>("Home")), ("m_passiveTeamName", Add<TextMesh>("Away")), ("m_score", m_score));
		(m_firework = G("Firework")).SetActive(false);
		// FireworksGroup is a non-public nested type. The array is created with that element type
		// by reflection, and its one group holds the firework object.
		Type group = typeof(FireworksController).GetNestedType("FireworksGroup", BindingFlags.NonPublic);
		Array groups = Array.CreateInstance(group, 1);
		groups.SetValue(Activator.CreateInstance(group, true), 0);
		EngineHost.SetField(groups.GetValue(0), "m_fireworksObjects", new[] { m_firework });
		Add<FireworksController>("Fireworks", ("m_fireworksGroups", groups));

		// On panel 1, the timeline is rebuilt when the panels come back.
		m_cards = new MatchCardView[6];
		for (int i = 0; i < 6; i++)
			m_cards[i] = Add<MatchCardView>("Card" + i, ("m_typeLabel", Label()), ("m_background", Add<UISprite>("Back")), ("m_backgroundBorder", Add<UISprite>("Border")));
		var toggle = Add<UIButton>("Toggle");
		EngineHost.AddComponent<MatchCardTimelineView>(m_panels[1], ("m_matchCardViews", m_cards), ("m_contentsContainer", G("Cards")),
			("m_contentsToggleButton", toggle), ("m_matchCardDebugLabel", Label()));

		var eventView = Add<MatchEventView>("EventView", ("m_eventUI", Label()), ("m_camera", Add<Camera>("Camera")),
			("m_animationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 10f))));
		// At 0.5 s per minute the clock runs 120 match seconds per real second, so a
		// 4-match-second frame is a 1/30 s step.
		m_controller = Add<MatchStateController>("Controller", ("m_halfLength", 3), ("m_secondsPerMinute", 0.5f), ("m_resultDelay", 1f),
			("m_pitchZones", zones), ("m_matchEventView", eventView));
		EngineHost.Step();
		// The debug user opens the timeline's contents.
		toggle.OnClick();
	}

	/// <summary>
	/// A banner text is appended only when it differs from the last one recorded, so m_banners
	/// lists the distinct banners in order. Each wait is limited to 120 seconds.
	/// </summary>
	bool Run(Func<bool> done) => EngineHost.RunUntil(() =>
	{
		if (m_banners.Count == 0 || m_banners[^1] != m_banner.text) m_banners.Add(m_banner.text);
		return done();
	}, 120f);

	[Fact]
	public void ShortMatchRunsFromPrematchToResultAndTheViewsFollow()
	{
		BuildMatch();
		Assert.True(Run(() => m_events.Contains(ME.MatchResolved)));

		// The leading "" is the label's text before the first banner.
		Assert.Equal(new[] { "", "PRE-MATCH", "KICK OFF", "HALF TIME", "SECOND HALF", "FULL TIME" }, m_banners);
		foreach (ME played in new[] { ME.WalkOnPitch, ME.MatchStart, ME.BallZoneChanged, ME.ActiveMatchChance, ME.GoalMissed, ME.CounterAttack,
			ME.PassiveMatchChance, ME.GoalScored, ME.PlayerInjured, ME.PlayerBooked, ME.KickOff, ME.MatchEnded })
			Assert.Contains(played, m_events);
		// No flick: the active chance was missed; the passive one scored.
		Assert.Equal((0, 1), (m_controller.ActiveTeamScore, m_controller.PassiveTeamScore));
		Assert.Equal("0 - 1", m_score.text);
		Assert.False(m_firework.activeSelf);

		// The timeline shows the deck with the last drawn card active.
		var deck = MatchStateManager.Instance.MatchChanceCards;
		// The last drawn card is index 5, the sixth and final card of the deck.
		Assert.Equal(5, MatchStateManager.Instance.MatchCardIndex);
		for (int i = 0; i < 6; i++)
		{
			Assert.Equal(i == 5, m_cards[i].IsActive);
			// NoEvent cards show "-"; every other card shows its KeyCode.
			Assert.Equal(deck[i].CardType == MatchStateManager.MatchChanceCard.Type.NoEvent ? "-" : deck[i].KeyCode,
				EngineHost.GetField<UILabel>(m_cards[i], "m_typeLabel").text);
		}
		Assert.True(m_panels[0].activeSelf && !m_panels[1].activeSelf && m_panels[3].activeSelf);
	}

	[Fact]
	public void HotShotGoalPlaysTheReplayAndAWinSetsOffFireworks()
	{
		// Both chances go to the active side.
		BuildMatch(10);
		// The flick's top speed is raised so the flick below can reach the speed of the HotShot
		// replay.
		EngineHost.SetField(m_chance.Flick, "m_max_kick_speed", 60f);
		bool shooting = false;
		m_chance.Flick.m_OnShootEnabled += () => shooting = true;
		Assert.True(Run(() => shooting));
		// Low into the right corner, past the keeper, at over 80 mph.
		var start = new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0f);
		EngineHost.SetPointer(start, true);
		EngineHost.Step();
		EngineHost.SetPointer(start + new Vector3(0.25f, 0.25f, 0f) * Screen.height, false);
		EngineHost.Step();

		Assert.True(Run(() => m_replay.activeSelf));
		var video = UnityEngine.Object.FindObjectOfType<ScoreboardVideoView>();
		var clip = EngineHost.GetField<UISprite>(video, "m_videoSprite");
		Assert.Equal(("HotShot", UIBasicSprite.Flip.Nothing), (clip.spriteName, clip.flip));
		Assert.Equal(m_controller.ActiveTeamShootingPlayer.Name, EngineHost.GetField<UILabel>(video, "m_playerNameLabel").text);
		Assert.Equal("1 - 0", EngineHost.GetField<UILabel>(video, "m_scoreLabel").text);
		// After the replay hides, all four panels must be showing again.
		Assert.True(Run(() => !m_replay.activeSelf) && Array.TrueForAll(m_panels, p => p.activeSelf));

		Assert.True(Run(() => m_events.Contains(ME.MatchResolved)));
		Assert.True(m_controller.ActiveTeamScore > m_controller.PassiveTeamScore);
		Assert.True(m_firework.activeSelf);
	}

	[Fact]
	public void TacticsOpenedMidMinuteHoldTheClockAndTheResumeGoesOnFromIt()
	{
		BuildMatch();
		// Seconds shown, from "MM:SS".
		int Seconds() => int.Parse(m_clock.text.Substring(3));
		// The wait targets 20 to 40 seconds into a minute after the first one, so the pause falls
		// clearly mid-minute.
		Assert.True(Run(() => m_controller.CurrentMinute >= 1 && m_tactics.isEnabled && Seconds() >= 20 && Seconds() <= 40));
		m_tactics.OnClick();
		EngineHost.Step();
		Assert.True(m_squad.activeSelf);
		string paused = m_clock.text;
		// While the squad view is open, running 0.3 s of real time must leave the clock text
		// unchanged.
		EngineHost.Run(0.3f);
		Assert.Equal(paused, m_clock.text);

		m_close.OnClick();
		Assert.Equal(paused, m_clock.text);
		// The resume's Tick carries the minute and the part of it already played (one frame is 4 match seconds).
		Assert.Equal(int.Parse(paused.Substring(0, 2)), (int)m_tickMinute);
		// The Tick's fractional minute times 60 must be within 4 match seconds below, or 1 above,
		// the seconds shown when paused.
		Assert.InRange((m_tickMinute % 1f) * 60f, int.Parse(paused.Substring(3)) - 4f, int.Parse(paused.Substring(3)) + 1f);
		EngineHost.Step();
		// An ordinal comparison orders the zero-padded "MM:SS" texts by time, so a greater text
		// means the clock moved on.
		Assert.True(string.CompareOrdinal(m_clock.text, paused) > 0);
	}

	[Fact]
	public void TacticsOpenedInMinuteZeroAfterKickOffResumeOnClose()
	{
		BuildMatch();
		Assert.True(Run(() => m_events.Contains(ME.MatchStart) && m_tactics.isEnabled));
		// Tactics are opened while still in minute 0, right after kick-off.
		Assert.Equal(0f, m_controller.CurrentMinute);
		m_tactics.OnClick();
		EngineHost.Step();
		Assert.True(m_squad.activeSelf);
		m_close.OnClick();
		Assert.True(Run(() => m_tickMinute >= 1f));
		Assert.True(Run(() => m_events.Contains(ME.MatchResolved)));
	}

	[Fact]
	public void HeavyInjuryAndSecondBookingOfAnActivePlayerOpenTheTactics()
	{
		BuildMatch();
		Assert.True(Run(() => m_events.Contains(ME.MatchStart)));
		Player player = TeamManager.ActiveTeam.Players[3];
		// expect raises the event, checks whether the squad view opened (panel 0 hidden, panel 2
		// shown), and closes it again if it did.
		Action<ME, object[], bool> expect = (matchEvent, args, opens) =>
		{
			m_controller.RaiseMatchEvent(matchEvent, args);
			Assert.Equal(opens, m_squad.activeSelf);
			Assert.Equal(opens, !m_panels[0].activeSelf && m_panels[2].activeSelf);
			if (opens) m_close.OnClick();
		};
		player.Injure(Player.InjurySeverity.Medium);
		// A medium injury does not open the tactics, but the heavy one that follows does.
		expect(ME.PlayerInjured, new object[] { player }, false);
		player.Injure(Player.InjurySeverity.Heavy);
		expect(ME.PlayerInjured, new object[] { player }, true);
		// The booking args are the booking count, the player, their team and the team name. Only a
		// second booking on the active team opens the tactics.
		expect(ME.PlayerBooked, new object[] { 1, player, TeamManager.ActiveTeam, "Reds" }, false);
		expect(ME.PlayerBooked, new object[] { 2, player, TeamManager.PassiveTeam, "Blues" }, false);
		expect(ME.PlayerBooked, new object[] { 2, player, TeamManager.ActiveTeam, "Reds" }, true);
	}
}
