// The example host: plays the engine's part for the match scene (what a scene load and the frame loop would do)
// and plays the user (closes the tactics, flicks at the goal), printing each match event and the result.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ME = MatchStateController.MatchEvent;

/// <summary>
/// Main builds every object before the first EngineHost.Step, and each Make passes its fields
/// along, so they are set before that component's Awake.
/// </summary>
static class Program
{
	/// <summary>A new object holding one component, its serialized fields set before Awake.</summary>
	static T Make<T>(string name, params (string, object)[] fields) where T : Component { return EngineHost.AddComponent<T>(new GameObject(name), fields); }

	static UILabel NewLabel(string name) { return Make<UILabel>(name); }

	/// <summary>A 4-4-2 squad of sixteen saved in the Parse store, read back as the game would read it.</summary>
	static Team SeedTeam(string name, int skill)
	{
		var squad = new List<Player>();
		for (int i = 0; i < 16; i++)
		{
			// The position chain gives slot 0 goalkeeper, 1-4 defence, 5-8 midfield and 9-10
			// attack, so the first eleven match "4-4-2"; slots 11-15 are midfield. Ages run 19 to
			// 34.
			squad.Add(new Player { Name = name + " " + (i + 1), Skill = skill, Age = 19 + i, Country = "GB", PlayerModelID = "player",
				Position = i == 0 ? Player.PlayerPosition.Goalkeeper : i < 5 ? Player.PlayerPosition.Defence
					: i < 9 || i > 10 ? Player.PlayerPosition.Midfield : Player.PlayerPosition.Attack });
		}
		var team = new Team { Name = name, CurrentFormation = "4-4-2", Players = squad };
		// Wait blocks until the save finishes, so ObjectId is assigned before the next line needs
		// it.
		team.SaveAsync().Wait();
		// Only the id travels with the returned object; its fields must be fetched by whoever
		// reads the team.
		return Parse.ParseObject.CreateWithoutData<Team>(team.ObjectId);
	}

	/// <summary>22 blobs around x along the pitch, home side on the left.</summary>
	static MatchSimulatorFrame Frame(float x, float spread)
	{
		var shape = new MatchSimulatorFrame();
		for (int i = 0; i < MatchSimulatorFrame.PLAYER_COUNT; i++)
		{
			int slot = i % 11;
			// Home blobs (i < 11) sit left of x and away blobs right, each 3 plus slot * spread
			// away. For x = 0 and spread 3, home slot 10 is at (-33, 0, 15), away slot 0 is at (3,
			// 0, -15), and slot 5 lies on z = 0.
			shape.m_player_positions[i] = new Vector3(x + (i < 11 ? -1 : 1) * (3f + slot * spread), 0f, (slot - 5) * spread);
		}
		return shape;
	}

	static void Main()
	{
		EngineHost.Reset();
		GameData.CheckInstance();
		Make<TeamManager>("TeamManager");
		TeamManager.ActiveTeam = SeedTeam("Reds", 70);
		TeamManager.PassiveTeam = SeedTeam("Blues", 65);

		// The match chance: ball, goal mouth, flick controller, goalkeeper, ball path, both sides.
		var ballObject = new GameObject("Ball") { tag = "ball" };
		Rigidbody body = ballObject.AddComponent<Rigidbody>();
		ballObject.AddComponent<SphereCollider>().radius = 0.11f;
		var ball = EngineHost.AddComponent<SoccerBall>(ballObject, ("m_transform_reference", ballObject.transform), ("m_rigidbody", body));
		var goal = new GameObject("GoalMouth");
		goal.transform.localPosition = GameData.GOAL_CENTER_BASE;
		var mouth = goal.AddComponent<BoxCollider>();
		(mouth.isTrigger, mouth.center, mouth.size) = (true, new Vector3(0f, 1.22f, 0.5f), new Vector3(7.32f, 2.44f, 1f));
		var goalTrigger = goal.AddComponent<GoalTrigger>();
		var flick = Make<FlickControlSystemTom>("Flick", ("m_ball", ball), ("m_goal_trigger", goalTrigger));
		var keeper = new GameObject("Keeper");
		(keeper.transform.position, keeper.transform.rotation) = (GameData.GOAL_CENTER_BASE + Vector3.back * 0.5f, Quaternion.Euler(0f, 180f, 0f));
		GameObject ballPath = new GameObject("BallPath"), chance = new GameObject("MatchChance");
		EngineHost.AddComponent<MatchChanceManager>(chance, ("m_transform", chance.transform), ("m_attacking_team", Make<MatchTeam>("Attack")), ("m_defending_team", Make<MatchTeam>("Defence")),
			("m_human_player", new PlayerData()), ("m_flick_controller", flick), ("m_goalkeeper", keeper.AddComponent<Goalie>()),
			("m_goal_trigger", goalTrigger), ("m_overlayCamera", Make<Camera>("OverlayCamera")),
			("m_ball_manager", EngineHost.AddComponent<BallManager>(ballPath, ("m_transform", ballPath.transform), ("m_ball_rigidbody", body),
				("m_ball_transform", ballObject.transform), ("m_ball", ball), ("m_ball_physics_states", new List<RigidbodyPhysicsState>()),
				("m_path", new List<BallPathState>()), ("m_ballFrames", new List<BallPathFrameData>()))));

		// The blob simulator: nine pitch zones in PitchZone order, one two-frame phase per PHASE_IDX, 22 blobs.
		var zones = new Transform[9];
		for (int z = 0; z < zones.Length; z++)
		{
			Transform zone = zones[z] = new GameObject("PitchZone" + z).transform;
			(zone.position, zone.localScale) = (new Vector3(34.65f * (z / 3 - 1), 0f, 22.56f * (1 - z % 3)), new Vector3(34.65f, 22.56f, 1f));
		}
		List<MatchSimulationPhase> phases = new();
		foreach (PHASE_IDX phase in Enum.GetValues(typeof(PHASE_IDX)))
		{
			bool walkOn = phase == PHASE_IDX.PHASE_IDX_WALKONPITCH;
			// The walk-on phase starts bunched at x 0 with spread 0.5. Other phases start at
			// (int)phase % 5 - 2 (-2 to 2) and end at (int)phase % 3 - 1 (-1 to 1). Phase value 4
			// gives 2, then 0.
			phases.Add(new MatchSimulationPhase { m_frames = new[] { Frame(walkOn ? 0f : (int)phase % 5 - 2f, walkOn ? 0.5f : 3f), Frame((int)phase % 3 - 1f, 3.5f) } });
		}
		BlobPlayer[] blobs = new BlobPlayer[MatchSimulatorFrame.PLAYER_COUNT];
		for (int i = 0; i < blobs.Length; i++)
		{
			blobs[i] = Make<BlobPlayer>("Blob" + i);
			// SetupBlobPlayer sets the material on GetComponentInChildren<Renderer>(), so a blob
			// without a renderer would throw there.
			blobs[i].gameObject.AddComponent<MeshRenderer>();
		}
		var blobContainer = new GameObject("BlobPlayers");
		Make<MatchSimulator>("MatchSimulator", ("m_phases", phases), ("m_blob_kit_material", new Material(Shader.Find("Standard"))),
			("m_players", Array.ConvertAll(blobs, b => b.transform)), ("blobPlayers", blobs), ("m_blobPlayersContainer", blobContainer));

		// The deck, its chance tables (the shipped file) and the in-match views.
		Make<MatchChanceOrganizer>("MatchChanceOrganizer");
		Make<MatchStateManager>("MatchStateManager");
		var squadContents = new GameObject("SquadContents");
		squadContents.SetActive(false);
		var closeTactics = Make<UIButton>("CloseTactics");
		var replay = new GameObject("Replay");
		replay.SetActive(false);
		Make<MatchChanceViewManager>("MatchChanceViewManager", ("m_panelGOs", new[] { new GameObject("Panel0"), new GameObject("Panel1"),
				new GameObject("Panel2"), new GameObject("Panel3") }), ("m_stateView", new GameObject("StateView")),
			("m_matchTimeView", Make<MatchTimeView>("MatchTime", ("m_timeLabel", NewLabel("Time")))),
			("m_scoreboardVideoView", Make<ScoreboardVideoView>("ScoreboardVideo", ("m_contents", replay), ("m_videoSprite", Make<UISprite>("Video")),
				("m_playerNameLabel", NewLabel("Scorer")), ("m_shotSpeedLabel", NewLabel("ShotSpeed")), ("m_scoreLabel", NewLabel("VideoScore")))),
			("m_tacticsButtonObject", Make<UIButton>("Tactics").gameObject), ("m_shootingPlayerView", Make<ShootingPlayerView>("ShootingPlayer")),
			("m_squadView", Make<InGameSquadView>("Squad", ("m_contents", squadContents), ("m_grid", Make<UIGrid>("SquadRows")),
				("m_rowTemplate", NewLabel("SquadRow")), ("m_timerLabel", NewLabel("SquadTimer")), ("m_closeButton", closeTactics))),
			("m_blobPlayers", blobContainer), ("m_cooldownSprite", Make<UISprite>("Cooldown")),
			("m_inMatchBannerView", Make<InMatchBannerView>("Banner", ("m_bannerLabel", NewLabel("BannerText")), ("m_contents", new GameObject("BannerContents")))));
		TextMesh home = Make<TextMesh>("HomeName"), away = Make<TextMesh>("AwayName"), score = Make<TextMesh>("Score");
		var fireworks = new GameObject("Firework");
		fireworks.SetActive(false);
		// The nested group type is non-public, so it is built by reflection with nonPublic true
		// and filled through SetField.
		object group = Activator.CreateInstance(typeof(FireworksController).GetNestedType("FireworksGroup", BindingFlags.NonPublic), true);
		EngineHost.SetField(group, "m_fireworksObjects", new[] { fireworks });
		// The controller must exist before the scoreboard and fireworks below reach their Start.
		var controller = Make<MatchStateController>("MatchStateController", ("m_halfLength", 10), ("m_secondsPerMinute", 0.5f), ("m_pitchZones", zones));
		// These two subscribe in their Start only when the controller exists.
		Make<StadiumScoreboardView>("StadiumScoreboard", ("m_activeTeamName", home), ("m_passiveTeamName", away), ("m_score", score));
		Make<FireworksController>("Fireworks", ("m_fireworksGroups", new[] { group }));

		bool resolved = false, window = false;
		int shots = 0;
		MatchStateController.MatchEventOccured += (matchEvent, minute, args) =>
		{
			// |= keeps resolved true once MatchResolved has arrived, whatever events follow in the
			// same step.
			resolved |= matchEvent == ME.MatchResolved;
			if (matchEvent != ME.Tick)
			{
				Console.WriteLine($"{minute,3}'  {matchEvent}{Describe(args)}");
			}
		};
		// The event fires inside EnableFlickShot during a step, so the loop only notes it and
		// flicks on its next pass.
		flick.m_OnShootEnabled += () => window = true;

		// The frame loop, with the user's hand: close any tactics panel at once; in each shooting window flick
		// low into the corner, every third shot wide.
		while (!resolved && Time.realtimeSinceStartup < 600f)
		{
			if (squadContents.activeSelf)
			{
				closeTactics.OnClick();
			}
			if (window)
			{
				window = false;
				// Shots 3, 6, 9 and so on are wide. With the flick defaults (aim 12 by 6 metres
				// per screen height, height offset 1), (0.25, 0.25) aims 3 m across and 0.5 m up,
				// inside the 3.66 m half-width. 0.5 across aims 6 m out, past the post.
				Flick(++shots % 3 == 0 ? new Vector2(0.5f, 0.25f) : new Vector2(0.25f, 0.25f));
			}
			// This step also delivers the pointer release left by Flick, which is when the flick
			// controller sees GetMouseButtonUp and kicks.
			EngineHost.Step();
		}

		Console.WriteLine($"Scoreboard: {home.text} {score.text} {away.text}");
		int a = controller.ActiveTeamScore, p = controller.PassiveTeamScore;
		Console.WriteLine("Result: " + (a == p ? "draw" : (a > p ? home.text : away.text) + " win") + $" {a} - {p}"
			+ (fireworks.activeSelf ? ", fireworks" : ""));
		// Exceptions EngineHost collected during the steps are printed after the result.
		foreach (Exception e in EngineHost.Exceptions)
		{
			Console.Error.WriteLine(e);
		}
	}

	/// <summary>Press, drag and release the pointer; the flick is in screen heights (x right, y up).</summary>
	static void Flick(Vector2 flick)
	{
		// The drag starts at mid-width and a quarter height. On a 1080-pixel-high screen, (0.25,
		// 0.25) ends 270 pixels right and up. FlickControlSystemTom divides by Screen.height to
		// get 0.25, 0.25 back.
		Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 4f, 0f), to = from + (Vector3)(flick * Screen.height);
		// The press step registers GetMouseButtonDown and the drag start. The release is left
		// pending for the main loop's next step.
		EngineHost.SetPointer(from, true);
		EngineHost.Step();
		EngineHost.SetPointer(Vector3.Lerp(from, to, 0.5f), true);
		EngineHost.Step();
		EngineHost.SetPointer(to, false);
	}

	static string Describe(object[] args)
	{
		var parts = new List<string>();
		foreach (object arg in args)
		{
			// Delegates and arrays map to null and are dropped, as are null arguments through
			// arg?.ToString().
			string text = arg switch { Player p => p.Name, Team t => t.Name, float f => f.ToString("0.##"), Delegate or Array => null, _ => arg?.ToString() };
			if (text != null) parts.Add(text);
		}
		// With nothing printable the suffix is empty, so the event line ends at its name.
		return parts.Count > 0 ? " (" + string.Join(", ", parts) + ")" : "";
	}
}
