using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using ME = MatchStateController.MatchEvent;

/// <summary>
/// Match flow (issue 3): MatchStateController plays a short match from MatchStateManager's deck, and the
/// in-match views (MatchChanceViewManager and its views, scoreboard, fireworks, card timeline) follow it.
/// </summary>
public class MatchFlowTests : IDisposable
{
	readonly List<ME> m_events = new List<ME>();
	readonly List<string> m_banners = new List<string>();
	MatchStateController m_controller;
	MatchChanceScene.Objects m_chance;
	GameObject[] m_panels;
	GameObject m_squad, m_replay, m_firework;
	UILabel m_banner;
	TextMesh m_score;
	MatchCardView[] m_cards;

	public MatchFlowTests()
	{
		EngineHost.Reset();
		MatchStateController.MatchEventOccured += Record;
	}

	public void Dispose()
	{
		MatchStateController.MatchEventOccured -= Record;
		EngineHost.Reset();
	}

	void Record(ME matchEvent, float minute, params object[] args) { m_events.Add(matchEvent); if (Environment.GetEnvironmentVariable("DBG") != null) Console.Error.WriteLine(matchEvent + " " + minute + " t=" + Time.realtimeSinceStartup); }

	static T Add<T>(string name, params (string, object)[] fields) where T : Component
		=> EngineHost.AddComponent<T>(new GameObject(name), fields);

	static UILabel Label(string name) => Add<UILabel>(name);

	/// <summary>The match scene: teams, chance scene, blob simulator, deck, controller and the in-match views.</summary>
	void BuildMatch(int activeMidfieldSkill = 60)
	{
		Add<TeamManager>("TeamManager");
		TeamManager.ActiveTeam = MatchStateTesterTests.MakeTeam("Reds", 60);
		TeamManager.PassiveTeam = MatchStateTesterTests.MakeTeam("Blues", 60);
		for (int i = 5; i < 9; i++) TeamManager.ActiveTeam.Players[i].Skill = activeMidfieldSkill;
		Add<ParseManager>("ParseManager", ("m_isUsingDebugDB", true));
		m_chance = MatchChanceScene.Build();
		BlobSimulatorTests.BuildSimulator(out Transform[] zones);
		// The active chances are the shipped one; passive chances always score.
		Add<MatchChanceOrganizer>("Organizer", ("m_chanceTables", MatchStateTesterTests.Tables("chance_01", 50, 100)));
		Add<MatchStateManager>("MatchStateManager", ("m_deckSize", 6), ("m_numOfChances", 2));

		m_panels = new GameObject[4];
		for (int i = 0; i < 4; i++) m_panels[i] = new GameObject("Panel" + i);
		m_banner = Label("Banner");
		m_squad = new GameObject("Squad");
		m_replay = new GameObject("Replay");
		Add<MatchChanceViewManager>("ViewManager", ("m_panelGOs", m_panels), ("m_stateView", new GameObject("State")),
			("m_matchTimeView", Add<MatchTimeView>("Clock", ("m_timeLabel", Label("Time")))),
			("m_scoreboardVideoView", Add<ScoreboardVideoView>("Video", ("m_contents", m_replay), ("m_videoSprite", Add<UISprite>("Clip")),
				("m_playerNameLabel", Label("Scorer")), ("m_shotSpeedLabel", Label("Speed")), ("m_scoreLabel", Label("VideoScore")), ("m_duration", 1f))),
			("m_tacticsButtonObject", Add<UIButton>("Tactics").gameObject), ("m_shootingPlayerView", Add<ShootingPlayerView>("Shooter")),
			("m_squadView", Add<InGameSquadView>("SquadView", ("m_contents", m_squad), ("m_grid", Add<UIGrid>("Rows")),
				("m_rowTemplate", Label("Row")), ("m_timerLabel", Label("Timer")), ("m_closeButton", Add<UIButton>("Close")), ("m_timeLimit", 1f))),
			("m_blobPlayers", new GameObject("Blobs")), ("m_cooldownSprite", Add<UISprite>("Cooldown")),
			("m_inMatchBannerView", Add<InMatchBannerView>("BannerView", ("m_bannerLabel", m_banner), ("m_contents", new GameObject("BannerBox")), ("m_duration", 0.5f))));

		m_score = Add<TextMesh>("Score");
		Add<StadiumScoreboardView>("Scoreboard", ("m_activeTeamName", Add<TextMesh>("Home")), ("m_passiveTeamName", Add<TextMesh>("Away")), ("m_score", m_score));
		m_firework = new GameObject("Firework");
		m_firework.SetActive(false);
		Type groupType = typeof(FireworksController).GetNestedType("FireworksGroup", BindingFlags.NonPublic);
		object group = Activator.CreateInstance(groupType, true);
		EngineHost.SetField(group, "m_fireworksObjects", new[] { m_firework });
		Array groups = Array.CreateInstance(groupType, 1);
		groups.SetValue(group, 0);
		Add<FireworksController>("Fireworks", ("m_fireworksGroups", groups));

		// The debug timeline sits on panel 1, so it is rebuilt whenever the panels come back.
		m_cards = new MatchCardView[6];
		for (int i = 0; i < 6; i++)
			m_cards[i] = Add<MatchCardView>("Card" + i, ("m_typeLabel", Label("Type")), ("m_background", Add<UISprite>("Back")), ("m_backgroundBorder", Add<UISprite>("Border")));
		EngineHost.AddComponent<MatchCardTimelineView>(m_panels[1], ("m_matchCardViews", m_cards), ("m_contentsContainer", new GameObject("Cards")),
			("m_contentsToggleButton", Add<UIButton>("Toggle")), ("m_matchCardDebugLabel", Label("Debug")));

		var eventView = Add<MatchEventView>("EventView", ("m_eventUI", Label("Event")), ("m_camera", Add<Camera>("Camera")),
			("m_animationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 10f))));
		m_controller = Add<MatchStateController>("Controller", ("m_halfLength", 3), ("m_secondsPerMinute", 0.5f), ("m_resultDelay", 1f),
			("m_pitchZones", zones), ("m_matchEventView", eventView));
		EngineHost.Step();
	}

	bool Run(Func<bool> done, float seconds = 120f)
	{
		return EngineHost.RunUntil(() =>
		{
			if (m_banners.Count == 0 || m_banners[m_banners.Count - 1] != m_banner.text) m_banners.Add(m_banner.text);
			return done();
		}, seconds);
	}

	[Fact]
	public void ShortMatchRunsFromPrematchToResultAndTheViewsFollow()
	{
		BuildMatch();
		Assert.True(Run(() => m_events.Contains(ME.MatchResolved)));
		if (Environment.GetEnvironmentVariable("DBG") != null) throw new Exception(string.Join(",", m_events) + "\n" + string.Join("\n", EngineHost.Exceptions));

		Assert.Equal(new[] { "", "PRE-MATCH", "KICK OFF", "HALF TIME", "SECOND HALF", "FULL TIME" }, m_banners);
		foreach (ME played in new[] { ME.WalkOnPitch, ME.MatchStart, ME.BallZoneChanged, ME.ActiveMatchChance, ME.GoalMissed, ME.CounterAttack,
			ME.PassiveMatchChance, ME.GoalScored, ME.PlayerInjured, ME.PlayerBooked, ME.KickOff, ME.MatchEnded })
			Assert.Contains(played, m_events);
		// No flick: the active chance was missed; the passive one scored.
		Assert.Equal(0, m_controller.ActiveTeamScore);
		Assert.Equal(1, m_controller.PassiveTeamScore);
		Assert.Equal("0 - 1", m_score.text);
		Assert.False(m_firework.activeSelf);

		// The timeline shows the deck with the last drawn card active.
		var deck = MatchStateManager.Instance.MatchChanceCards;
		Assert.Equal(5, MatchStateManager.Instance.MatchCardIndex);
		for (int i = 0; i < 6; i++)
		{
			Assert.Equal(i == 5, m_cards[i].IsActive);
			string type = EngineHost.GetField<UILabel>(m_cards[i], "m_typeLabel").text;
			Assert.Equal(deck[i].CardType == MatchStateManager.MatchChanceCard.Type.NoEvent ? "-" : deck[i].KeyCode, type);
		}
		Assert.True(m_panels[0].activeSelf && !m_panels[1].activeSelf && m_panels[3].activeSelf);
	}

	[Fact]
	public void HotShotGoalPlaysTheReplayAndAWinSetsOffFireworks()
	{
		// A stronger active midfield takes both chances.
		BuildMatch(90);
		EngineHost.SetField(m_chance.Flick, "m_max_kick_speed", 45f);
		bool shooting = false;
		m_chance.Flick.m_OnShootEnabled += () => shooting = true;
		Assert.True(Run(() => shooting));
		EngineHost.SetPointer(new Vector3(640f, 100f, 0f), true);
		EngineHost.Step();
		EngineHost.SetPointer(new Vector3(640f, 600f, 0f), false);
		EngineHost.Step();
		// The ball crosses the goal line low.
		m_chance.Manager.GoalScored(GoalTrigger.GoalArea.Bottom);

		Assert.True(Run(() => m_replay.activeSelf));
		Assert.True(m_chance.Flick.ShotSpeedInMPH >= 80f);
		var video = UnityEngine.Object.FindObjectOfType<ScoreboardVideoView>();
		Assert.Equal("HotShot", EngineHost.GetField<UISprite>(video, "m_videoSprite").spriteName);
		Assert.Equal(UIBasicSprite.Flip.Nothing, EngineHost.GetField<UISprite>(video, "m_videoSprite").flip);
		Assert.Equal(m_controller.ActiveTeamShootingPlayer.Name, EngineHost.GetField<UILabel>(video, "m_playerNameLabel").text);
		Assert.Equal("1 - 0", EngineHost.GetField<UILabel>(video, "m_scoreLabel").text);
		Assert.True(Run(() => !m_replay.activeSelf) && Array.TrueForAll(m_panels, p => p.activeSelf));

		Assert.True(Run(() => m_events.Contains(ME.MatchResolved)));
		Assert.True(m_controller.ActiveTeamScore > m_controller.PassiveTeamScore);
		Assert.True(m_firework.activeSelf);
	}

	[Fact]
	public void HeavyInjuryAndSecondBookingOfAnActivePlayerOpenTheTactics()
	{
		BuildMatch();
		Assert.True(Run(() => m_events.Contains(ME.MatchStart)));
		Player player = TeamManager.ActiveTeam.Players[3];
		Action<ME, object[], bool> expect = (matchEvent, args, opens) =>
		{
			m_controller.RaiseMatchEvent(matchEvent, args);
			Assert.Equal(opens, m_squad.activeSelf);
			Assert.Equal(opens, !m_panels[0].activeSelf && m_panels[2].activeSelf);
			if (opens) EngineHost.GetField<UIButton>(UnityEngine.Object.FindObjectOfType<InGameSquadView>(), "m_closeButton").OnClick();
		};
		player.Injure(Player.InjurySeverity.Medium);
		expect(ME.PlayerInjured, new object[] { player }, false);
		player.Injure(Player.InjurySeverity.Heavy);
		expect(ME.PlayerInjured, new object[] { player }, true);
		expect(ME.PlayerBooked, new object[] { 1, player, TeamManager.ActiveTeam, "Reds" }, false);
		expect(ME.PlayerBooked, new object[] { 2, player, TeamManager.PassiveTeam, "Blues" }, false);
		expect(ME.PlayerBooked, new object[] { 2, player, TeamManager.ActiveTeam, "Reds" }, true);
	}
}
