/*
 * Builds a match chance scene, imports the shipped chance "chance_01" and checks how it plays out.
 * MatchChanceScene.Build wires the ball, goal trigger, flick controller, goalkeeper, ball manager
 * and both teams into a MatchChanceManager, then steps frames until its players are preloaded. The
 * tests then call ImportMatchChance, PlayChance and GoalScored in that order and watch the
 * MatchChanceFinished and GoalScoredEvent callbacks. They also check time scale, letterbox and
 * background-mask state. Two tests drive BallManager alone: one checks path interpolation, the
 * other checks how the maximum chance duration is read from JSON.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The match chance scene as the match scene holds it: MatchChanceManager with its two teams, the
/// ball manager and ball, the flick controller, the goalkeeper and the goal trigger.
/// </summary>
public static class MatchChanceScene
{
	public class Objects
	{
		public MatchChanceManager Manager;
		public BallManager BallManager;
		public FlickControlSystemTom Flick;
		public Goalie Goalie;
		public GoalTrigger GoalTrigger;
		public SoccerBall Ball;
		public MatchTeam Attacking, Defending;
	}

	/// <summary>
	/// Makes GameData and, when unset, the two teams; builds the objects and steps one frame so
	/// that their Starts run, until the players are preloaded. No chance is imported.
	/// </summary>
	public static Objects Build()
	{
		// Debug mode is switched off before CheckInstance creates or checks the GameData instance.
		GameData.IsDebugMode = false;
		GameData.CheckInstance();
		// ??= keeps teams a caller has already set. MatchFlowTests sets its own 4-4-2 teams before
		// calling Build, and those are the ones used.
		TeamManager.ActiveTeam ??= TeamTestData.MakeTeam("Reds", 70);
		TeamManager.PassiveTeam ??= TeamTestData.MakeTeam("Blues", 60);
		var s = new Objects();

		// The object is tagged "ball" like the scene's ball.
		var ball = new GameObject("Ball") { tag = "ball" };
		Rigidbody body = ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>().radius = 0.11f;
		// EngineHost.AddComponent fills the named private fields from the given pairs, here the
		// ball's own transform and the Rigidbody just added.
		s.Ball = EngineHost.AddComponent<SoccerBall>(ball, ("m_transform_reference", ball.transform), ("m_rigidbody", body));

		var goal = new GameObject("GoalTrigger");
		goal.transform.position = GameData.GOAL_CENTER_BASE;
		BoxCollider mouth = goal.AddComponent<BoxCollider>();
		mouth.isTrigger = true;
		// 7.32 m by 2.44 m is the regulation goal mouth. A centre height of 1.22 (half of 2.44)
		// puts the box's bottom on the ground, and z 0.5 with a depth of 1 puts the box fully on
		// the +z side of the goal centre.
		mouth.center = new Vector3(0f, 1.22f, 0.5f);
		mouth.size = new Vector3(7.32f, 2.44f, 1f);
		s.GoalTrigger = goal.AddComponent<GoalTrigger>();

		s.Flick = EngineHost.AddComponent<FlickControlSystemTom>(new GameObject("Flick"), ("m_ball", s.Ball), ("m_goal_trigger", s.GoalTrigger));
		var keeper = new GameObject("Goalie");
		// The keeper stands 0.5 m in front of the goal centre, on the -z side away from the
		// trigger box, and is turned 180 degrees about y.
		keeper.transform.position = GameData.GOAL_CENTER_BASE - new Vector3(0f, 0f, 0.5f);
		keeper.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		s.Goalie = keeper.AddComponent<Goalie>();

		var path = new GameObject("BallManager");
		// The ball manager shares the ball's Rigidbody and transform and starts with empty
		// physics-state, path and frame lists.
		s.BallManager = EngineHost.AddComponent<BallManager>(path, ("m_transform", path.transform), ("m_ball_rigidbody", body),
			("m_ball_transform", ball.transform), ("m_ball", s.Ball), ("m_ball_physics_states", new List<RigidbodyPhysicsState>()),
			("m_path", new List<BallPathState>()), ("m_ballFrames", new List<BallPathFrameData>()));

		s.Attacking = new GameObject("AttackingTeam").AddComponent<MatchTeam>();
		s.Defending = new GameObject("DefendingTeam").AddComponent<MatchTeam>();
		var root = new GameObject("MatchChance");
		s.Manager = EngineHost.AddComponent<MatchChanceManager>(root, ("m_transform", root.transform),
			("m_attacking_team", s.Attacking), ("m_defending_team", s.Defending), ("m_human_player", new PlayerData()),
			("m_ball_manager", s.BallManager), ("m_flick_controller", s.Flick), ("m_goalkeeper", s.Goalie),
			("m_goal_trigger", s.GoalTrigger), ("m_overlayCamera", new GameObject("OverlayCamera").AddComponent<Camera>()));
		// Build fails the test if PlayersPreloaded is not true within 2 seconds of stepping.
		Assert.True(EngineHost.RunUntil(() => s.Manager.PlayersPreloaded, 2f));
		return s;
	}
}

/// <summary>
/// Match chance (issue 5): importing the shipped chance and playing it to its result.
/// </summary>
public class MatchChanceTests : IDisposable
{
	const string CHANCE = "chance_01";

	public MatchChanceTests()
	{
		// The constructor resets the engine and clears both teams so that each test's Build makes
		// fresh "Reds" (70) and "Blues" (60) teams.
		EngineHost.Reset();
		TeamManager.ActiveTeam = null;
		TeamManager.PassiveTeam = null;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	static JSONObject ShippedChance()
	{
		// The same key is looked up on every call. The last test requires each call to return a
		// different JSONObject.
		return GameData.Instance.match_chance_json_list.GetData(CHANCE);
	}

	[Fact]
	public void ChanceWithNoShotEndsInAMissAfterTheMaskFadesIn()
	{
		MatchChanceScene.Objects s = MatchChanceScene.Build();
		var letterbox = EngineHost.AddComponent<LetterboxView>(new GameObject("Letterbox"),
			("m_top_bar", new GameObject("Top").AddComponent<TweenPosition>()), ("m_bottom_bar", new GameObject("Bottom").AddComponent<TweenPosition>()));
		GameObject chanceView = new GameObject("MatchChanceView");
		EngineHost.AddComponent<MatchChanceView>(chanceView, ("m_letterBoxView", letterbox));
		// One step runs the Starts of the letterbox and chance view before the view is toggled.
		EngineHost.Step();
		// Hidden and shown again before the chance: the letterbox still follows it.
		chanceView.SetActive(false);
		chanceView.SetActive(true);
		JSONObject data = ShippedChance();
		s.Manager.ImportMatchChance(data);
		Assert.Equal(CHANCE, s.Manager.m_chance_name);
		// The shipped chance places three attacking players and two defending ones.
		Assert.Equal(3, s.Attacking.GetAllPlayers().Count);
		Assert.Equal(2, s.Defending.GetAllPlayers().Count);

		(bool goal, bool onTarget)? result = null;
		float maskAtResult = -1f;
		bool playersShownAtResult = true;
		// The list is built before the chance runs, so the callback can check the same players
		// when the result arrives.
		List<MatchPlayer> players = s.Attacking.GetAllPlayers();
		players.AddRange(s.Defending.GetAllPlayers());
		s.Manager.MatchChanceFinished += (goal, onTarget) =>
		{
			result = (goal, onTarget);
			// Mask opacity and player visibility are sampled inside the callback, at the moment
			// the result fires.
			maskAtResult = BackgroundMask.Opacity;
			playersShownAtResult = players.Exists(p => p.gameObject.activeSelf) || s.Goalie.gameObject.activeSelf;
		};
		s.Manager.PlayChance();
		EngineHost.Step();
		Assert.True(letterbox.IsPushedIn);
		Assert.True(players.TrueForAll(p => p.gameObject.activeSelf && p.IsPlayingPath));

		// The lead-in ramps time down to the window scale (0.02 game s over 2 real s), the window
		// hides the human player and pushes the letterbox out.
		float lowest = 1f;
		// The lowest time scale is tracked on every frame while waiting for the letterbox to be
		// pushed out.
		Assert.True(EngineHost.RunUntil(() => { lowest = Math.Min(lowest, Time.timeScale); return !letterbox.IsPushedIn; }, 5f));
		// The asserted scale of 0.01 is the window's 0.02 game seconds spread over 2 real seconds.
		Assert.Equal(0.01f, Time.timeScale, 4);
		Assert.Equal(PLAYER_VISIBILITY.NONE, s.Manager.m_human_player.MatchPlayer.Visibility);
		// The window closing with no kick counts a failed kick and gives normal time back.
		Assert.True(EngineHost.RunUntil(() => s.Ball.PlayerKickedBall, 5f));
		Assert.Equal(1f, Time.timeScale);
		// A lowest value of 0.01 shows the ramp never went below the window scale.
		Assert.Equal(0.01f, lowest, 4);
		Assert.False(s.Flick.HasKicked);

		Assert.True(EngineHost.RunUntil(() => result != null, 10f));
		Assert.Equal((false, false), result.Value);
		// The mask has fully faded in (opacity 1) by the time the result is reported.
		Assert.Equal(1f, maskAtResult);
		Assert.False(playersShownAtResult);
		// The imported data is a different object from a fresh lookup, so work done on it during
		// the chance does not reach the shipped list.
		Assert.NotSame(data, ShippedChance());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PathPositionInterpolatesBetweenFramesAndClampsOutside()
	{
		var go = new GameObject("BallManager");
		go.transform.position = new Vector3(9f, 9f, 9f);
		var frames = new List<BallPathFrameData>();
		var manager = EngineHost.AddComponent<BallManager>(go, ("m_transform", go.transform), ("m_ballFrames", frames));
		// With no frames, the path position is the manager's own transform position, (9, 9, 9).
		Assert.Equal(go.transform.position, manager.GetPathPositionAtTime(1f));

		frames.Add(new BallPathFrameData { m_time = 0f, m_position = Vector3.zero });
		frames.Add(new BallPathFrameData { m_time = 0.5f, m_position = new Vector3(1f, 0f, 0f) });
		frames.Add(new BallPathFrameData { m_time = 1f, m_position = new Vector3(3f, 0f, 2f) });
		// 0.75 is halfway between the frames at 0.5 (1, 0, 0) and 1 (3, 0, 2), which gives (2, 0,
		// 1).
		Assert.Equal(new Vector3(2f, 0f, 1f), manager.GetPathPositionAtTime(0.75f));
		Assert.Equal(new Vector3(0.5f, 0f, 0f), manager.GetPathPositionAtTime(0.25f));
		// Times before the first frame clamp to that frame's position, and times after the last
		// frame clamp to the last one.
		Assert.Equal(Vector3.zero, manager.GetPathPositionAtTime(-1f));
		Assert.Equal(new Vector3(3f, 0f, 2f), manager.GetPathPositionAtTime(5f));
	}

	/// <summary>
	/// The cases show that with two or more frames the duration is the last frame's time (frame i
	/// has time i, so 2 frames give 1 and 3 frames give 2), and any max_chance_duration is ignored.
	/// With a single frame, the given maximum is used, or 8 when none is given.
	/// </summary>
	[Theory]
	[InlineData(null, 1, 8f)]
	[InlineData(null, 2, 1f)]
	[InlineData(5f, 1, 5f)]
	[InlineData(5f, 3, 2f)]
	public void MaxChanceDurationDefaultsToEightUnlessTwoOrMoreFrames(float? maxDuration, int frameCount, float expected)
	{
		var go = new GameObject("BallManager");
		var manager = EngineHost.AddComponent<BallManager>(go, ("m_transform", go.transform));
		var frames = new List<string>();
		for (int i = 0; i < frameCount; i++)
		{
			// Frame i is written as time i at position (0, i, 0).
			frames.Add("{\"time\":" + i + ",\"position\":[0," + i + ",0]}");
		}
		string json = "{\"start_velocity\":2,\"start_position\":[1,0,2],\"start_rotation\":[0,90,0],\"shoot_window_start_time\":1.5,"
			+ "\"shoot_window_duration\":2," + (maxDuration != null ? "\"max_chance_duration\":" + maxDuration + "," : "")
			+ "\"ball_path_states\":[],\"physics_states\":[],\"ball_position_frames\":[" + string.Join(",", frames) + "]}";
		manager.ImportData(new JSONValue(JSONObject.Parse(json)));
		Assert.Equal(expected, manager.m_max_chance_duration);
		// start_position is applied to the manager's transform.
		Assert.Equal(new Vector3(1f, 0f, 2f), go.transform.position);
	}

	[Fact]
	public void HumanAndSupportingPlayersArePickedByHashFromTheAttackingTeamOnly()
	{
		MatchChanceScene.Objects s = MatchChanceScene.Build();
		s.Manager.ImportMatchChance(ShippedChance());
		PlayerData human = s.Manager.m_human_player;
		// The shipped chance's hashes pick the first attacking outfield player as the human and
		// the second as supporting.
		Assert.Same(s.Attacking.OutfieldPlayers[0], human);
		Assert.Same(s.Attacking.OutfieldPlayers[1], s.Manager.SupportingPlayer);
		Assert.StartsWith("A_", human.MatchPlayer.name);
		Assert.Equal(PLAYER_POSITIONS.HOME_LB, s.Manager.HumanPlayerPosition);

		// Hashes that only a defender carries: the human player stays, the supporting one is cleared.
		JSONObject data = JSONObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/ChanceJSONFiles/chance_01.json")));
		data["human_player_hash"] = new JSONValue(2201);
		data["supporting_player_hash"] = new JSONValue(2201);
		// PlayChance marks the current human player as human before the reimport.
		s.Manager.PlayChance();
		Assert.True(human.MatchPlayer.IsHumanPlayer);
		s.Manager.ImportMatchChance(data);
		// The earlier human player stays assigned but loses the human flag, because the new hash
		// matches no attacker.
		Assert.Same(human, s.Manager.m_human_player);
		Assert.False(human.MatchPlayer.IsHumanPlayer);
		Assert.Null(s.Manager.SupportingPlayer);
	}

	[Fact]
	public void GoalCountsOnceDuringARunningChanceAndNotOutsideOne()
	{
		MatchChanceScene.Objects s = MatchChanceScene.Build();
		s.Manager.ImportMatchChance(ShippedChance());
		int goalEvents = 0;
		(bool goal, bool onTarget)? result = null;
		s.Manager.GoalScoredEvent += () => goalEvents++;
		s.Manager.MatchChanceFinished += (goal, onTarget) => result = (goal, onTarget);

		// A goal reported before PlayChance is ignored: no flag is set and no event fires.
		s.Manager.GoalScored(GoalTrigger.GoalArea.Top);
		Assert.False(s.Manager.m_goal_scored);
		Assert.Equal(0, goalEvents);

		s.Manager.PlayChance();
		EngineHost.Step();
		// Only the first goal in a running chance counts, so its area (Bottom) is kept and the
		// later Top goal is dropped.
		s.Manager.GoalScored(GoalTrigger.GoalArea.Bottom);
		s.Manager.GoalScored(GoalTrigger.GoalArea.Top);
		Assert.Equal(1, goalEvents);
		Assert.Equal(GoalTrigger.GoalArea.Bottom, s.Manager.GoalAreaScoredIn);
		// Scoring stops the attacking players' paths.
		Assert.False(s.Attacking.GetAllPlayers()[0].IsPlayingPath);

		Assert.True(EngineHost.RunUntil(() => result != null, 5f));
		// The result pair is goal true with onTarget false.
		Assert.Equal((true, false), result.Value);
		// Once the chance has finished, further goal reports are ignored again.
		s.Manager.GoalScored(GoalTrigger.GoalArea.Top);
		Assert.Equal(1, goalEvents);
	}
}
