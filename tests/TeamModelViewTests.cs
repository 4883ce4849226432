using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Teams for any area's tests: keeper, the formation's lines, then midfield subs; all Fit.</summary>
public static class TeamTestData
{
	public static Team MakeTeam(string name, int skill, string formation = "4-4-2", int squadSize = 16)
	{
		int[] lines = Array.ConvertAll(formation.Split('-'), int.Parse);
		var players = new List<Player>();
		for (int i = 0; i < squadSize; i++)
		{
			Player.PlayerPosition position = i == 0 ? Player.PlayerPosition.Goalkeeper : i <= lines[0] ? Player.PlayerPosition.Defence
				: i <= lines[0] + lines[1] || i > 10 ? Player.PlayerPosition.Midfield : Player.PlayerPosition.Attack;
			players.Add(new Player { Name = name + i, Position = position, Skill = skill, Potential = skill, Age = 20 + i, Country = "FR", PlayerModelID = "player_model" });
		}
		return new Team { Name = name, CurrentFormation = formation, Players = players };
	}
}

/// <summary>Issue 10: squad rows, team identity, player detail, results, popups, fixtures.</summary>
public class TeamModelViewTests : IDisposable
{
	public TeamModelViewTests() { EngineHost.Reset(); }
	public void Dispose() { EngineHost.Reset(); }

	static GameObject Go(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent != null ? parent.transform : null;
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component { return Go(parent, name).AddComponent<T>(); }

	static UILabel L(GameObject parent = null) { return Child<UILabel>(parent, "Label"); }
	static UISprite S(GameObject parent = null) { return Child<UISprite>(parent, "Sprite"); }
	static UISprite[] Stars(int count, GameObject parent = null)
	{
		var stars = new UISprite[count];
		for (int i = 0; i < count; i++) stars[i] = S(parent);
		return stars;
	}

	static T Detail<T>(params (string, object)[] extra) where T : PlayerDetailViewBase
	{
		GameObject preview = new GameObject("Preview");
		Animation animation = preview.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "injured_pose" }) animation.AddClip(new AnimationClip(), clip);
		GameObject model = new GameObject("Model");
		model.transform.parent = preview.transform;
		Go(model, "Knee");
		Go(model, "Crutch").SetActive(false);
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		var fields = new List<(string, object)> { ("m_backgroundMask", S()), ("m_mainContainer", main), ("m_nameLabel", L()),
			("m_positionLabel", L()), ("m_ageLabel", L()), ("m_countryFlag", S()), ("m_starSprites", Stars(5)), ("m_closeButton", Child<UIButton>(null, "Close")),
			("m_playerPreviewView", EngineHost.AddComponent<PlayerPreviewView>(preview, ("m_camera", preview.AddComponent<Camera>()), ("m_animation", animation), ("m_modelRoot", model.transform))) };
		fields.AddRange(extra);
		return EngineHost.AddComponent<T>(new GameObject(typeof(T).Name), fields.ToArray());
	}

	// Main menu with the three detail views and the squad list of the active team, one row per player.
	List<SquadEntryView> BuildSquadScene(Team team)
	{
		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		TeamManager.ActiveTeam = team;
		var markers = new InjuryMarkers();
		var mapping = new InjuryMarkerMapping();
		EngineHost.SetField(mapping, "m_bonePart", "Knee");
		EngineHost.SetField(mapping, "m_propsToActivate", new[] { "Crutch" });
		EngineHost.SetField(markers, "m_injuryMarkers", new[] { mapping });
		EngineHost.SetField(markers, "m_injuryHighlightPrefab", new GameObject("Highlight"));
		EngineHost.AddComponent<MainMenuManager>(new GameObject("Menu"), ("m_loadingTime", L()),
			("m_playerDetailView", Detail<PlayerDetailView>(("m_priceLabel", L()), ("m_fitnessView", EngineHost.AddComponent<FitnessView>(new GameObject("F"), ("m_segments", Stars(5)))))),
			("m_playerBannedDetailView", Detail<PlayerBannedDetailView>(("m_banLabel", L()))),
			("m_playerInjuredDetailView", Detail<PlayerInjuredDetailView>(("m_injuryLabel", L()), ("m_durationLabel", L()), ("m_idleAnimationClip", "injured_pose"),
				("m_injuryMarkers", markers), ("m_cameraBGColorOverride", Color.red))));

		GameObject row = new GameObject("Row");
		row.SetActive(false);
		row.AddComponent<UIDragDropItemNotify>();
		GameObject status = Go(row, "Status");
		EngineHost.AddComponent<SquadEntryView>(row, ("m_name", L(row)), ("m_position", L(row)), ("m_age", L(row)), ("m_pos", L(row)), ("m_countryFlag", S(row)),
			("m_statusView", EngineHost.AddComponent<SquadEntryStatusView>(status, ("m_container", Go(status, "Icon")), ("m_icon", S(status)), ("m_matchesLabel", L(status)))),
			("m_starSprites", Stars(5, row)), ("m_statusText", L(row)), ("m_backgroundColor", S(row)), ("m_highlightableText", new[] { L(row) }),
			("m_fitnessView", EngineHost.AddComponent<FitnessView>(Go(row, "Fitness"), ("m_segments", Stars(5, row)))),
			("m_bestPositionBackground", Go(row, "BestPos")));
		EngineHost.RegisterResource("SquadRow", row);
		SquadView squad = EngineHost.AddComponent<SquadView>(new GameObject("Squad"), ("m_entryTemplate", row), ("m_grid", Child<UIGrid>(null, "Grid")));
		EngineHost.Step();
		return EngineHost.GetField<List<SquadEntryView>>(squad, "m_entries");
	}

	static string Text(Component c, string field) { return EngineHost.GetField<UILabel>(c, field).text; }
	static GameObject Main(Component view) { return EngineHost.GetField<GameObject>(view, "m_mainContainer"); }

	[Fact]
	public void SquadRowsShowPlayersGreyUnavailableOnesAndOpenTheirDetailView()
	{
		Team team = TeamTestData.MakeTeam("Reds", 50);
		team.Players[2].Injure(Player.InjurySeverity.Heavy);
		team.Players[3].MatchesBanned = 2;
		team.Players[4].CurrentFitnessState = Player.FitnessState.InForm;
		List<SquadEntryView> rows = BuildSquadScene(team);

		Assert.Equal(16, rows.Count);
		Assert.Equal(new[] { "GK", "GK" }, new[] { Text(rows[0], "m_position"), Text(rows[0], "m_pos") });
		Assert.Equal(new[] { "Reds1", "Def", "LB", "21" }, new[] { Text(rows[1], "m_name"), Text(rows[1], "m_position"), Text(rows[1], "m_pos"), Text(rows[1], "m_age") });
		Assert.Equal(new[] { "LCM", "RF", "SUB" }, new[] { Text(rows[6], "m_pos"), Text(rows[10], "m_pos"), Text(rows[11], "m_pos") });
		Assert.Equal("FR", EngineHost.GetField<UISprite>(rows[1], "m_countryFlag").spriteName);
		Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f }, Array.ConvertAll(EngineHost.GetField<UISprite[]>(rows[1], "m_starSprites"), s => s.fillAmount));
		// InForm: 50 * 1.1 = 55 skill.
		Assert.Equal(0.75f, EngineHost.GetField<UISprite[]>(rows[4], "m_starSprites")[2].fillAmount, 3);
		Assert.Equal(Color.gray, EngineHost.GetField<UISprite>(rows[2], "m_backgroundColor").color);
		Assert.Equal(Color.gray, EngineHost.GetField<UISprite>(rows[3], "m_backgroundColor").color);
		Assert.NotEqual(Color.gray, EngineHost.GetField<UISprite>(rows[1], "m_backgroundColor").color);
		SquadEntryStatusView status = EngineHost.GetField<SquadEntryStatusView>(rows[3], "m_statusView");
		Assert.Equal(new[] { "Banned", "2" }, new[] { EngineHost.GetField<UISprite>(status, "m_icon").spriteName, Text(status, "m_matchesLabel") });
		Assert.False(EngineHost.GetField<GameObject>(EngineHost.GetField<SquadEntryStatusView>(rows[1], "m_statusView"), "m_container").activeSelf);

		// Dragging an unavailable row aborts at once; dragging a fit one selects it.
		rows[2].GetComponent<UIDragDropItemNotify>().StartDragging();
		Assert.False(rows[2].Selected || rows[2].GetComponent<UIDragDropItemNotify>().Dragging);
		rows[1].GetComponent<UIDragDropItemNotify>().StartDragging();
		Assert.True(rows[1].Selected);
		Assert.Equal(Color.yellow, EngineHost.GetField<UISprite>(rows[1], "m_backgroundColor").color);
		rows[1].GetComponent<UIDragDropItemNotify>().StopDragging(null);

		MainMenuManager menu = MainMenuManager.Instance;
		EngineHost.SendMessage(rows[3].gameObject, "OnClick");
		EngineHost.SendMessage(rows[1].gameObject, "OnClick");
		EngineHost.SendMessage(rows[2].gameObject, "OnClick");
		Assert.Equal("Banned for 2 matches", Text(EngineHost.GetField<PlayerBannedDetailView>(menu, "m_playerBannedDetailView"), "m_banLabel"));
		Assert.True(Main(EngineHost.GetField<PlayerDetailView>(menu, "m_playerDetailView")).activeSelf);
		Assert.True(Main(EngineHost.GetField<PlayerInjuredDetailView>(menu, "m_playerInjuredDetailView")).activeSelf);

		team.Players[1].Name = "Renamed";
		Assert.Equal("Renamed", Text(rows[1], "m_name"));
	}

	[Fact]
	public void InjuredDetailShowsTheInjuryThePreviewAndFadesTheMaskIn()
	{
		Team team = TeamTestData.MakeTeam("Reds", 80);
		Player player = team.Players[5];
		player.CurrentInjury = new Player.Injury("Twisted Knee", Player.InjurySeverity.Medium, 3, new DateTime(2026, 3, 9));
		BuildSquadScene(team);
		PlayerInjuredDetailView view = EngineHost.GetField<PlayerInjuredDetailView>(MainMenuManager.Instance, "m_playerInjuredDetailView");
		MainMenuManager.Instance.ShowPlayerInjuredDetailView(player);
		EngineHost.Run(0.5f);

		Assert.Equal("Twisted Knee", Text(view, "m_injuryLabel"));
		Assert.Equal("for 3 matches or until " + new DateTime(2026, 3, 9).ToString("M"), Text(view, "m_durationLabel"));
		Assert.Equal(new[] { "Reds5", "MIDFIELD", "25" }, new[] { Text(view, "m_nameLabel"), Text(view, "m_positionLabel"), Text(view, "m_ageLabel") });
		Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0f }, Array.ConvertAll(EngineHost.GetField<UISprite[]>(view, "m_starSprites"), s => s.fillAmount));
		Assert.Equal(0.5f, EngineHost.GetField<UIWidget>(view, "m_backgroundMask").alpha, 3);
		PlayerPreviewView preview = EngineHost.GetField<PlayerPreviewView>(view, "m_playerPreviewView");
		Assert.Equal(Color.red, preview.GetComponent<Camera>().backgroundColor);
		Assert.True(preview.GetComponent<Animation>().IsPlaying("injured_pose"));
		Transform model = EngineHost.GetField<Transform>(preview, "m_modelRoot");
		Assert.True(model.Find("Crutch").gameObject.activeSelf);
		Assert.Equal(1, model.Find("Knee").childCount);

		view.Close();
		EngineHost.Step();
		Assert.False(Main(view).activeSelf || model.Find("Crutch").gameObject.activeSelf);
		Assert.Equal(0, model.Find("Knee").childCount);
	}

	static TeamIDView TeamID(bool initOnStart, int stars = 0)
	{
		GameObject go = new GameObject("TeamID");
		UISprite badge = S(go);
		badge.SetDimensions(80, 80);
		return EngineHost.AddComponent<TeamIDView>(go, ("m_teamName", L(go)), ("m_badge", badge), ("m_starContainerTrans", go.transform),
			("m_stars", Stars(stars, go)), ("m_teamID", TeamManager.TeamID.Player), ("starSpreadDistance", 10f), ("m_initOnStart", initOnStart));
	}

	[Fact]
	public void TeamIDViewFollowsNameBadgeAndTheReplacedActiveTeam()
	{
		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		EngineHost.AddComponent<LadderManager>(new GameObject("Ladder"));
		Team team = TeamTestData.MakeTeam("Reds", 50);
		team.Reputation = 1000;
		team.TeamBadge = new Team.Badge { m_id = "flag_fr", m_type = Team.BadgeType.Flag };
		TeamManager.ActiveTeam = team;
		TeamIDView view = TeamID(true, 12);
		EngineHost.Run(0.3f);

		Assert.Equal("Reds", Text(view, "m_teamName"));
		UISprite[] stars = EngineHost.GetField<UISprite[]>(view, "m_stars");
		Assert.Equal(new[] { true, true, true, true, false }, Array.ConvertAll(stars[..5], s => s.color == Color.white));
		Assert.Equal("BronzeStar", stars[0].spriteName);
		UISprite badge = EngineHost.GetField<UISprite>(view, "m_badge");
		Assert.Equal(("flag_fr", 70, 48), (badge.spriteName, badge.width, badge.height));

		team.Name = "Lions";
		Assert.Equal("Lions", Text(view, "m_teamName"));
		Team other = TeamTestData.MakeTeam("Blues", 50);
		TeamManager.ActiveTeam = other;
		other.Name = "Tigers";
		other.TeamBadge = new Team.Badge { m_id = "crest" };
		Assert.Equal(("Tigers", "crest", 80), (Text(view, "m_teamName"), badge.spriteName, badge.width));
	}

	[Fact]
	public void ResultEntriesShowScoresAndTheOutcomeFromTheActiveTeamsSide()
	{
		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		Team active = TeamTestData.MakeTeam("Reds", 50), rival = TeamTestData.MakeTeam("Blues", 50);
		active.SaveAsync();
		rival.SaveAsync();
		TeamManager.ActiveTeam = active;
		var cup = new ParseObject("Competition");
		cup["name"] = "Winter Cup";
		(string, string, string, Color)[] expected = { ("WIN", "Ladder", "Reds", Color.green), ("LOSE", "Winter Cup", "Blues", Color.red), ("DRAW", "Ladder", "Reds", Color.black) };
		(Team home, Team away, int h, int a)[] results = { (active, rival, 3, 1), (rival, active, 2, 0), (active, rival, 1, 1) };
		for (int i = 0; i < 3; i++)
		{
			var result = new ParseObject("MatchResult");
			result["homeTeam"] = results[i].home;
			result["awayTeam"] = results[i].away;
			result["homeTeamScore"] = results[i].h;
			result["awayTeamScore"] = results[i].a;
			if (i == 1) result["competition"] = cup;
			result.SaveAsync();
			MatchResultEntryView entry = EngineHost.AddComponent<MatchResultEntryView>(new GameObject("Entry"), ("m_homeTeamIDView", TeamID(false)), ("m_awayTeamIDView", TeamID(false)),
				("m_homeScore", L()), ("m_awayScore", L()), ("m_dateMatchPlayed", L()), ("m_timeMatchPlayed", L()), ("m_competitionName", L()), ("m_resultStatus", L()),
				("m_tintedBackgrounds", Stars(1)), ("m_competitionNameBackgrounds", Stars(1)), ("m_winColor", Color.green), ("m_loseColor", Color.red));
			entry.Init(result);
			Assert.Equal(expected[i], (Text(entry, "m_resultStatus"), Text(entry, "m_competitionName"),
				Text(EngineHost.GetField<TeamIDView>(entry, "m_homeTeamIDView"), "m_teamName"), EngineHost.GetField<UISprite[]>(entry, "m_tintedBackgrounds")[0].color));
			Assert.Equal((results[i].h.ToString(), result.CreatedAt.Value.ToString("HH:mm")), (Text(entry, "m_homeScore"), Text(entry, "m_timeMatchPlayed")));
		}
	}

	[Fact]
	public void PopUpReportsWhichButtonWasPressed()
	{
		GameObject go = new GameObject("PopUp");
		UIButton cancel = Child<UIButton>(go, "Cancel"), accept = Child<UIButton>(go, "Accept");
		cancel.transform.localPosition = new Vector3(-120, -50, 0);
		GenericPopUpView popUp = EngineHost.AddComponent<GenericPopUpView>(go, ("m_message", L(go)), ("m_acceptButtonLabel", L(go)), ("m_cancelButtonLabel", L(go)),
			("m_cancelButton", cancel), ("m_acceptButton", accept), ("m_contentContainer", Go(go, "Content")), ("m_inputBlocker", Go(go, "Blocker")));
		var answers = new List<bool>();
		popUp.Init("Buy it?", false, answers.Add);
		Assert.Equal(("Buy it?", "YES", "CANCEL", 120f), (Text(popUp, "m_message"), Text(popUp, "m_acceptButtonLabel"), Text(popUp, "m_cancelButtonLabel"), accept.transform.localPosition.x));
		cancel.OnClick();
		Assert.False(popUp.IsVisible);
		popUp.Init("Done", true, answers.Add, "CANCEL", "GOT IT");
		Assert.Equal((true, false, "GOT IT", 0f), (popUp.IsVisible, cancel.gameObject.activeSelf, Text(popUp, "m_acceptButtonLabel"), accept.transform.localPosition.x));
		accept.OnClick();
		Assert.Equal(new[] { false, true }, answers);
	}

	static Fixture MakeFixture(int storedRound, Fixture firstLeg = null)
	{
		var competition = new ParseObject("Competition");
		competition["rounds"] = new List<object> { 1, 2, 3, 4, 5 };
		competition["currentRound"] = storedRound;
		var fixture = new Fixture();
		fixture["competition"] = competition;
		fixture["start"] = new DateTime(2026, 5, 1, 12, 0, 0);
		fixture["finish"] = new DateTime(2026, 5, 2, 12, 0, 0);
		if (firstLeg != null) fixture["firstLeg"] = firstLeg;
		return fixture;
	}

	[Fact]
	public void FixtureRoundsLegsAggregatesAndPlayableWindow()
	{
		Assert.Equal(new[] { "Round 1", "Quarter Final", "Semi-Final", "Final" },
			Array.ConvertAll(new[] { 0, 2, 3, 4 }, r => MakeFixture(r).CurrentRoundFormatted));

		Fixture first = MakeFixture(4);
		Fixture second = MakeFixture(4, first);
		Assert.True(first.IsFirstLeg);
		Assert.False(first.FirstLegHasResult || second.IsFirstLeg || second.FirstLegHasResult);
		var result = new ParseObject("MatchResult");
		result["homeTeamScore"] = 2L;
		result["awayTeamScore"] = 1L;
		first["result"] = result;
		Assert.Equal((true, 2, 1), (second.FirstLegHasResult, second.HomeAggregateScore, second.AwayAggregateScore));

		DateTime start = first.Start, finish = first.Finish;
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(new[] { start, start.AddHours(1), finish }, first.IsPlayable));
		Assert.Equal(TimeSpan.FromHours(2), first.TimeToPlay(start.AddHours(-2)));
		Assert.Equal(TimeSpan.FromHours(23), first.TimeToPlay(start.AddHours(1)));
		Assert.Equal(TimeSpan.FromHours(-26), first.TimeToPlay(finish.AddHours(2)));
	}
}
