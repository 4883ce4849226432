/*
 * Builds Unity scenes in code and checks the team screen's data types and views against them.
 * TeamTestData makes teams of sixteen players by default, bare GameObjects, and components whose
 * private fields are set by name through EngineHost. It also builds ready-made 3D player and 3D
 * team rigs. The tests combine these, advance the host's frames or simulated seconds, and read the
 * results back through private fields. Each test starts from EngineHost.Reset, and Dispose fails
 * it if the host recorded any exception.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;
using static TeamTestData;

/// <summary>4-4-2 teams (subs midfield, all Fit) and scene helpers for tests.</summary>
public static class TeamTestData
{
	/// <summary>
	/// Player i gets the name name+i, age 20+i and the given skill, so Reds1 is 21, as a squad row
	/// asserts below.
	/// </summary>
	public static Team MakeTeam(string name, int skill, string formation = "4-4-2", int squadSize = 16)
	{
		var players = new List<Player>();
		// Position codes by index: 0 gets 3, 1-4 get 2, 5-8 and 11 upward get 1, 9-10 get 0. With
		// eleven players this gives the 4-4-2 grid counts, and the rows show code 3 as GK and code
		// 2 as Def.
		for (int i = 0; i < squadSize; i++)
			players.Add(new Player { Name = name + i, Skill = skill, Age = 20 + i, PlayerModelID = "player_model",
				Position = (Player.PlayerPosition)(i == 0 ? 3 : i < 5 ? 2 : i < 9 || i > 10 ? 1 : 0) });
		return new Team { Name = name, CurrentFormation = formation, Players = players };
	}

	/// <summary>
	/// A null parent leaves the object at the scene root; the position is set in world space after
	/// parenting.
	/// </summary>
	internal static GameObject Go(GameObject parent, string name = "o", Vector3 position = default)
	{
		var go = new GameObject(name);
		go.transform.parent = parent?.transform;
		go.transform.position = position;
		return go;
	}

	internal static T C<T>(GameObject parent = null) where T : Component => Go(parent).AddComponent<T>();
	internal static T F<T>(object target, string field) => EngineHost.GetField<T>(target, field);
	internal static string Text(object target, string field) => F<UILabel>(target, field).text;
	/// <summary>
	/// With a null object, a fresh root object is made to hold the component.
	/// </summary>
	internal static T Add<T>(GameObject go, params (string, object)[] fields) where T : Component => EngineHost.AddComponent<T>(go ?? Go(null), fields);
	/// <summary>
	/// The TeamManager is added before the static ActiveTeam is assigned, and that same team is
	/// returned so tests can change what the views observe.
	/// </summary>
	internal static Team ActiveTeam(int players = 16)
	{
		Add<TeamManager>(null);
		return TeamManager.ActiveTeam = MakeTeam("Reds", 50, "4-4-2", players);
	}

	/// <summary>A 3D player with every clip the views play, under the given parent.</summary>
	internal static MainMenu3DPlayerView Model(GameObject parent = null)
	{
		// The plinth is a child of the model, so its transform keeps the slot position while the
		// model moves; the clip names are those the views play.
		GameObject model = Go(parent), plinth = Go(model);
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in "idle_06 injured_idle jog_08 overHand_throw_01 catch_stomach_01 pass_short_01-RF_WZ lobpass_01 run_01_08 wave tiredZZZ_idle stretches squats warmup_jump".Split(' '))
			animation.AddClip(new AnimationClip { name = clip }, clip);
		return Add<MainMenu3DPlayerView>(model, ("m_plinth", Add<Plinth>(plinth, ("m_renderer", plinth.AddComponent<MeshRenderer>()))),
			("m_bodyRendererLOD1", C<SkinnedMeshRenderer>(model)), ("m_fitnessStateAnimation", animation),
			("m_goalie_gloves", Go(model)), ("m_bipTransform", Go(model).transform), ("m_handTransform", Go(model).transform));
	}

	/// <summary>The team screen's 3D team of the active team, on a registered player placeholder; its Start spawns the eleven.</summary>
	internal static PlayerModelTeamView Team3D()
	{
		// The key ends with the player_model ID that MakeTeam gives every player, so each spawned
		// team member is made from this rig.
		EngineHost.RegisterResource("FrontEndPlayers/player_model", Model().gameObject);

		GameObject root = Go(null);
		// Each line grid sits at its own depth (z 0 defenders, 1 midfielders, 2 forwards) with
		// cells half a unit wide.
		GridPositioner Line(float x, float z) => Add<GridPositioner>(Go(root, "", new Vector3(x, 0, z)), ("cellWidth", 0.5f));
		return Add<PlayerModelTeamView>(root, ("m_goalKeeperTrans", Go(root, "", new Vector3(1, 0, -1)).transform),
			("m_defendersGrid", Line(0, 0)), ("m_midfieldersGrid", Line(0, 1)), ("m_forwardsGrid", Line(0.5f, 2)), ("m_kitAssigner", root.AddComponent<KitAssigner>()), ("m_ball", Go(root)));
	}

	/// <summary>
	/// "a b" becomes ("m_a", label) and ("m_b", label), each label on its own new object under
	/// parent, ready to splice into an Add field list.
	/// </summary>
	internal static (string, object)[] Labels(GameObject parent, string names) => Array.ConvertAll(names.Split(' '), n => ("m_" + n, (object)C<UILabel>(parent)));
}

/// <summary>Issue 10: team data and views.</summary>
public class TeamModelViewTests : IDisposable
{
	public TeamModelViewTests() => EngineHost.Reset();
	public void Dispose()
	{
		// ResultEntries sets TZ, so it is cleared and the cached zone dropped before the next test
		// reads local time.
		Environment.SetEnvironmentVariable("TZ", null);
		TimeZoneInfo.ClearCachedData();
		Assert.Empty(EngineHost.Exceptions);
		EngineHost.Reset();
	}

	static UISprite S(GameObject parent = null) => C<UISprite>(parent);
	/// <summary>
	/// The int array only sets the count; each element becomes a new sprite.
	/// </summary>
	static UISprite[] Ss(int count, GameObject parent = null) => Array.ConvertAll(new int[count], i => S(parent));

	static T Detail<T>(params (string, object)[] extra) where T : PlayerDetailViewBase
	{
		// The model carries a Knee bone and a hidden Crutch prop for the injury markers to act on,
		// and the main container starts hidden so Shown reports only views that were opened.
		GameObject preview = Go(null), model = Go(preview), main = Go(null);
		Go(model, "Knee");
		Go(model, "Crutch").SetActive(false);
		main.SetActive(false);
		var animation = preview.AddComponent<Animation>();
		animation.AddClip(new AnimationClip(), "hurt");
		return Add<T>(null, [.. extra, .. Labels(null, "nameLabel positionLabel ageLabel"), ("m_backgroundMask", S()), ("m_mainContainer", main), ("m_countryFlag", S()),
			("m_starSprites", Ss(5)), ("m_playerPreviewView", Add<PlayerPreviewView>(preview, ("m_camera", preview.AddComponent<Camera>()),
			("m_animation", animation), ("m_modelRoot", model.transform)))]);
	}

	static bool Grey(SquadEntryView row) => F<UISprite>(row, "m_backgroundColor").color == Color.gray;
	static bool Shown(string view) => F<GameObject>(F<Component>(MainMenuManager.Instance, view), "m_mainContainer").activeSelf;

	[Fact]
	public void SquadRowsAndDetailViews()
	{
		Team team = ActiveTeam();
		// Player 2 gets a heavy injury and player 3 a two-match ban, giving one row of each kind.
		team.Players[2].Injure(Player.InjurySeverity.Heavy);
		team.Players[3].MatchesBanned = 2;
		var markers = new InjuryMarkers();
		var map = new InjuryMarkerMapping();
		// The mapping ties the Knee bone to the Crutch prop; fields are set by their m_-prefixed
		// names.
		foreach (var (o, f, v) in new (object, string, object)[] { (map, "bonePart", "Knee"), (map, "propsToActivate", new[] { "Crutch" }),
			(markers, "injuryMarkers", new[] { map }), (markers, "injuryHighlightPrefab", Go(null)) }) EngineHost.SetField(o, "m_" + f, v);
		Add<MainMenuManager>(null, [.. Labels(null, "loadingTime"), ("m_playerDetailView", Detail<PlayerDetailView>(Labels(null, "priceLabel"))),
			("m_playerBannedDetailView", Detail<PlayerBannedDetailView>(Labels(null, "banLabel"))), ("m_playerInjuredDetailView", Detail<PlayerInjuredDetailView>([.. Labels(null, "injuryLabel durationLabel"),
			("m_idleAnimationClip", "hurt"), ("m_injuryMarkers", markers)]))]);
		GameObject row = Go(null), status = Go(row);
		row.AddComponent<UIDragDropItemNotify>();
		Add<SquadEntryView>(row, [.. Labels(row, "name position age pos statusText"), ("m_countryFlag", S(row)), ("m_starSprites", Ss(5, row)), ("m_backgroundColor", S(row)),
			("m_statusView", Add<SquadEntryStatusView>(status, [.. Labels(status, "matchesLabel"), ("m_icon", S(status))])), ("m_highlightableText", new[] { C<UILabel>(row) }),
			("m_fitnessView", Add<FitnessView>(Go(row), ("m_segments", Ss(5, row)))), ("m_bestPositionBackground", Go(row))]);
		EngineHost.RegisterResource("SquadRow", row);
		var team3D = Team3D();
		var rows = F<List<SquadEntryView>>(Add<SquadView>(null, ("m_entryTemplate", row), ("m_grid", C<UIGrid>()), ("m_playerModelTeamView", team3D)), "m_entries");
		EngineHost.Step();

		// Row 1 is Reds1: age 20+1 shows as 21, code 2 as Def, and its pos text as LB.
		Assert.Equal(new[] { "GK", "Reds1", "Def", "LB", "21" }, new[] { Text(rows[0], "m_position"), Text(rows[1], "m_name"),
			Text(rows[1], "m_position"), Text(rows[1], "m_pos"), Text(rows[1], "m_age") });
		// Skill 50 fills two and a half of five stars: 1, 1, 0.5, 0, 0.
		Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f }, Array.ConvertAll(F<UISprite[]>(rows[1], "m_starSprites"), s => s.fillAmount));
		// The injured row 2 and the banned row 3 are grey while the fit row 1 is not.
		Assert.Equal((false, true, true, "Banned"), (Grey(rows[1]), Grey(rows[2]), Grey(rows[3]), F<UISprite>(F<Component>(rows[3], "m_statusView"), "m_icon").spriteName));
		rows[1].GetComponent<UIDragDropItemNotify>().StartDragging();
		Assert.Equal(Color.yellow, F<UISprite>(rows[1], "m_backgroundColor").color);

		// Dropped on another of the eleven: the two 3D players run to each other's places.
		MainMenu3DPlayerView left = team3D.GetPlayerModel(1), right = team3D.GetPlayerModel(4);
		Vector3 leftPlace = left.PlayerPlinth.transform.position, rightPlace = right.PlayerPlinth.transform.position;
		rows[1].GetComponent<UIDragDropItemNotify>().StopDragging(rows[4].gameObject);
		// Dropping row 1 on row 4 swaps the two players in the team list, and row 1's label
		// follows without a Step.
		Assert.Equal(("Reds4", "Reds4"), (team.Players[1].Name, Text(rows[1], "m_name")));
		Assert.True(EngineHost.RunUntil(() => left.transform.position == rightPlace && right.transform.position == leftPlace, 10f));
		// Then each wears the kit of his new slot.
		Assert.True(EngineHost.RunUntil(() => left.BodyRendererLOD1.material.mainTexture?.name == "Kit Reds #5", 1f));
		// Kit numbers are the slot index plus one: the model now in slot 4 wears #5, the one in
		// slot 1 wears #2, and GetPlayerModel(1) now returns the model that came from slot 4.
		Assert.Equal(("Kit Reds #2", right), (right.BodyRendererLOD1.material.mainTexture.name, team3D.GetPlayerModel(1)));
		// A substitute dropped on one of the eleven: the models are spawned anew.
		rows[12].GetComponent<UIDragDropItemNotify>().StartDragging();
		rows[12].GetComponent<UIDragDropItemNotify>().StopDragging(rows[5].gameObject);
		EngineHost.Step();
		// A destroyed Unity object compares as false, so !right shows the old models were
		// destroyed when the team was spawned again.
		Assert.True(team3D.HaveModelsBeenLoaded && !right);

		void Tap(int i) => EngineHost.SendMessage(rows[i].gameObject, "OnClick");
		Tap(3);
		// Tapping the banned row opens only the banned detail view.
		Assert.Equal((true, false, false), (Shown("m_playerBannedDetailView"), Shown("m_playerDetailView"), Shown("m_playerInjuredDetailView")));
		Tap(5);
		Tap(2);
		EngineHost.Run(0.5f);
		var view = F<PlayerInjuredDetailView>(MainMenuManager.Instance, "m_playerInjuredDetailView");
		var preview = F<PlayerPreviewView>(view, "m_playerPreviewView");
		Transform model = F<Transform>(preview, "m_modelRoot");
		// A heavy injury reads Broken Leg and lasts six matches or six days, the day in month-day
		// form. The mask is at half alpha, the hurt clip plays, the Crutch is switched on and the
		// Knee gains the highlight as its one child.
		Assert.Equal((true, true, "Broken Leg", "for 6 matches or until " + DateTime.UtcNow.Date.AddDays(6).ToString("M"), 0.5f, true, true, 1),
			(Shown("m_playerDetailView"), Shown("m_playerInjuredDetailView"), Text(view, "m_injuryLabel"), Text(view, "m_durationLabel"), F<UIWidget>(view, "m_backgroundMask").alpha,
			preview.GetComponent<Animation>().IsPlaying("hurt"), model.Find("Crutch").gameObject.activeSelf, model.Find("Knee").childCount));
	}

	/// <summary>
	/// The badge starts at 80 by 80, and the view initialises itself on start only when it has at
	/// least one star sprite.
	/// </summary>
	static TeamIDView TeamID(int stars = 0)
	{
		GameObject go = Go(null);
		UISprite badge = S(go);
		badge.SetDimensions(80, 80);
		return Add<TeamIDView>(go, [.. Labels(go, "teamName"), ("m_badge", badge), ("m_starContainerTrans", go.transform), ("m_stars", Ss(stars, go)), ("m_initOnStart", stars > 0)]);
	}

	[Fact]
	public void TeamIDFollowsTheActiveTeam()
	{
		Add<LadderManager>(null);
		Team team = ActiveTeam();
		team.Reputation = 1000;
		team.TeamBadge = new Team.Badge { m_id = "flag", m_type = Team.BadgeType.Flag };
		TeamIDView view = TeamID(12);
		// A passive view set to init on start, with no passive team: it shows nothing and throws nothing.
		TeamManager.PassiveTeam = null;
		// A passive-team view with no passive team must not throw, which Dispose checks through
		// the exception log.
		EngineHost.SetField(TeamID(1), "m_teamID", TeamManager.TeamID.Passive);
		EngineHost.Run(0.3f);

		var stars = F<UISprite[]>(view, "m_stars");
		var badge = F<UISprite>(view, "m_badge");
		// With reputation 1000 and twelve stars, star 3 is white, star 4 black and star 0 uses
		// BronzeStar, while a flag badge is drawn 48 high instead of 80.
		Assert.Equal(("Reds", Color.white, Color.black, "BronzeStar", "flag", 48), (Text(view, "m_teamName"), stars[3].color, stars[4].color, stars[0].spriteName,
			badge.spriteName, badge.height));
		// The view follows the new active team, including a rename made after the assignment, and
		// a badge not typed as a flag returns to width 80.
		Team other = TeamManager.ActiveTeam = MakeTeam("Blues", 50);
		other.Name = "Tigers";
		other.TeamBadge = new Team.Badge { m_id = "crest" };
		Assert.Equal(("Tigers", "crest", 80), (Text(view, "m_teamName"), badge.spriteName, badge.width));
	}

	[Fact]
	public void ResultEntries()
	{
		// A player five and a half hours ahead of universal time reads his own time.
		Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
		// Clearing the cache makes .NET read the new TZ value instead of a zone it already loaded.
		TimeZoneInfo.ClearCachedData();
		Team us = ActiveTeam(), them = MakeTeam("Blues", 50);
		var cup = new ParseObject("C") { ["name"] = "Cup" };
		// Each case gives home, away, their scores, the expected status, competition, home name
		// and home score, and tint: Reds win 3-1 at home, lose 2-0 away and draw 1-1.
		foreach (var c in new[] { (us, them, 3, 1, "WIN Ladder Reds 3", Color.green), (them, us, 2, 0, "LOSE Cup Blues 2", Color.red), (us, them, 1, 1, "DRAW Ladder Reds 1", Color.black) })
		{
			var result = new ParseObject("MatchResult");
			(result["homeTeam"], result["awayTeam"], result["homeTeamScore"], result["awayTeamScore"]) = (c.Item1, c.Item2, c.Item3, c.Item4);
			if (c.Item5.Contains("Cup")) result["competition"] = cup;
			result.SaveAsync();
			var entry = Add<MatchResultEntryView>(null, [.. Labels(null, "homeScore awayScore dateMatchPlayed timeMatchPlayed competitionName resultStatus"), ("m_homeTeamIDView", TeamID()),
				("m_awayTeamIDView", TeamID()), ("m_tintedBackgrounds", Ss(1)), ("m_competitionNameBackgrounds", Ss(0)), ("m_winColor", Color.green), ("m_loseColor", Color.red)]);
			entry.Init(result);
			Assert.Equal((c.Item5, c.Item6), (string.Join(" ", Text(entry, "m_resultStatus"), Text(entry, "m_competitionName"), Text(F<TeamIDView>(entry, "m_homeTeamIDView"), "m_teamName"),
				Text(entry, "m_homeScore")), F<UISprite[]>(entry, "m_tintedBackgrounds")[0].color));
			// Kolkata is 330 minutes ahead of universal time, so a result created at 10:00 UTC
			// shows 15:30.
			Assert.Equal(result.CreatedAt.Value.AddMinutes(330).ToString("HH:mm"), Text(entry, "m_timeMatchPlayed"));
		}
	}

	[Fact]
	public void PopUpAnswers()
	{
		GameObject go = Go(null);
		UIButton cancel = C<UIButton>(go), accept = C<UIButton>(go);
		var popUp = Add<GenericPopUpView>(go, [.. Labels(go, "message acceptButtonLabel cancelButtonLabel"), ("m_cancelButton", cancel), ("m_acceptButton", accept),
			("m_contentContainer", Go(go)), ("m_inputBlocker", Go(go))]);
		var answers = new List<bool>();
		// With no button texts given, accept reads YES; each answer is appended to the list.
		popUp.Init("Buy?", false, answers.Add);
		Assert.Equal("YES", Text(popUp, "m_acceptButtonLabel"));
		cancel.OnClick();
		popUp.Init("Done", true, answers.Add, "", "GOT IT");
		// A single-button pop-up hides cancel and moves accept to x 0.
		Assert.Equal((false, "GOT IT", 0f), (cancel.gameObject.activeSelf, Text(popUp, "m_acceptButtonLabel"), accept.transform.localPosition.x));
		accept.OnClick();
		// Cancel gave false and accept true; the pop-up is then hidden, adding false.
		answers.Add(popUp.IsVisible);
		Assert.Equal(new[] { false, true, false }, answers);
	}

	/// <summary>
	/// The fixture sits in a five-round competition at the given round, finishes one day after it
	/// starts, and may link to a first leg.
	/// </summary>
	static Fixture MakeFixture(int round, Fixture firstLeg = null)
	{
		var f = new Fixture { ["competition"] = new ParseObject("C") { ["rounds"] = new object[5], ["currentRound"] = round },
			["start"] = new DateTime(2026, 5, 1), ["finish"] = new DateTime(2026, 5, 2) };
		if (firstLeg != null) f["firstLeg"] = firstLeg;
		return f;
	}

	[Fact]
	public void FixtureRules()
	{
		// With five rounds, index 4 reads Final, 3 Semi-Final, 2 Quarter Final and 0 Round 1.
		Assert.Equal(new[] { "Round 1", "Quarter Final", "Semi-Final", "Final" }, Array.ConvertAll(new[] { 0, 2, 3, 4 }, r => MakeFixture(r).CurrentRoundFormatted));
		Fixture first = MakeFixture(4), second = MakeFixture(4, first);
		// A fixture with no firstLeg link is itself a first leg; the linked one has no first-leg
		// result until one is set.
		Assert.Equal((true, false, false), (first.IsFirstLeg, second.IsFirstLeg, second.FirstLegHasResult));
		first["result"] = new ParseObject("R") { ["homeTeamScore"] = 2L, ["awayTeamScore"] = 1L };
		// With only the first leg scored, the second leg's aggregates are 2 and 1.
		Assert.Equal((true, 2, 1), (second.FirstLegHasResult, second.HomeAggregateScore, second.AwayAggregateScore));
		DateTime start = first.Start;
		// The fixture is playable only strictly between start and finish: false at start, true an
		// hour in, false at finish.
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(new[] { start, start.AddHours(1), first.Finish }, first.IsPlayable));
		// Two hours before start gives 2, one hour in gives 23 (hours left to finish), and 26
		// hours after start gives -26.
		Assert.Equal(new[] { 2.0, 23, -26 }, Array.ConvertAll(new[] { -2, 1, 26 }, h => first.TimeToPlay(start.AddHours(h)).TotalHours));
	}
}
