/*
 * Tests the match-state tester scene. MatchStateSimulator reads the match count and chance count
 * inputs, and its view fills labels with line skills, their differences, the chance tiers drawn
 * and the average scores. BuildScene creates the two teams, the labelled view, an organizer whose
 * active chances always score, and a row template that MatchStateManager clones for each match-day
 * player. The file also provides Tables and MakeTeam, which MatchFlowTests uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Match-state tester (issue 7): the tester scene fed by MatchStateManager's deck.</summary>
public class MatchStateTesterTests : System.IDisposable
{
	/// <summary>MatchChanceOrganizer tables: one chance in each of the five tiers per side.</summary>
	public static TextAsset Tables(string activeChance, int activeValue, int passiveValue)
	{
		// side builds five tiers, each a one-element array. For example, side("a", 100) gives
		// [[{"name":"a","value":100}], ...] five times. The int array only sets the count.
		Func<string, int, string> side = (name, value) => "[" + string.Join(",", Array.ConvertAll(new int[5],
			_ => "[{\"name\":\"" + name + "\",\"value\":" + value + "}]")) + "]";
		// The passive side's chance is always named "p".
		return new TextAsset("{\"ACTIVE_TEAM\":" + side(activeChance, activeValue) + ",\"PASSIVE_TEAM\":" + side("p", passiveValue) + "}");
	}

	readonly Dictionary<string, UILabel> m_labels = new Dictionary<string, UILabel>();
	UIInput m_matches, m_chances;
	UIButton m_simulate;
	GameObject m_rows;

	public MatchStateTesterTests() => EngineHost.Reset();

	/// <summary>A 4-4-2 eleven of one skill.</summary>
	public static Team MakeTeam(string name, int skill) => TeamTestData.MakeTeam(name, skill, "4-4-2", 11);

	static UILabel Label(string name) => new GameObject(name).AddComponent<UILabel>();

	static UIInput Input(string name)
	{
		UIInput input = new GameObject(name).AddComponent<UIInput>();
		// The input's label is a separate object, so the row template must re-parent it as well.
		input.label = Label(name + "Label");
		return input;
	}

	static T Add<T>(string name, params (string, object)[] fields) where T : Component => EngineHost.AddComponent<T>(new GameObject(name), fields);

	void BuildScene(Action<Team> tweakActiveTeam = null)
	{
		Add<TeamManager>("TeamManager");
		TeamManager.ActiveTeam = MakeTeam("Reds", 60);
		TeamManager.PassiveTeam = MakeTeam("Blues", 50);
		tweakActiveTeam?.Invoke(TeamManager.ActiveTeam);

		var fields = new List<(string, object)>();
		// Each name is both the view field it fills and the key used to read that label back.
		foreach (string name in new[] { "m_activeDefenceSkill", "m_passiveDefenceSkill", "m_activeMidfieldSkill", "m_passiveMidfieldSkill",
			"m_activeForwardSkill", "m_passiveFowardSkill", "m_midfieldDiff", "m_activeAttackPassiveDefenceDiff",
			"m_passiveAttackActiveDefenceDiff", "m_activeChances", "m_PassiveChances", "m_activeTeamScore", "m_passiveTeamScore" })
		{
			m_labels[name] = Label(name);
			fields.Add((name, m_labels[name]));
		}
		fields.Add(("m_simulateMatchButton", m_simulate = Add<UIButton>("Simulate")));
		fields.Add(("m_numOfGamesToPlay", m_matches = Input("Matches")));
		fields.Add(("m_initChances", m_chances = Input("Chances")));
		// The view receives every label, the button and both inputs in a single list of field
		// pairs.
		Add<MatchStateSimulator>("Simulator", ("m_matchStateSimView", Add<MatchStateSimView>("SimView", fields.ToArray())));
		// Active chances always score, passive ones never.
		Add<MatchChanceOrganizer>("Organizer", ("m_chanceTables", Tables("a", 100, 0)));

		// The row prefab: its labels and inputs are its children, so each row gets its own.
		var parts = new Component[] { Label("Name"), Label("Position"), Label("Skill"), Input("RawSkill"), Input("Potential") };
		var template = new GameObject("RowTemplate");
		foreach (Component part in parts)
		{
			part.transform.parent = template.transform;
			if (part is UIInput input) input.label.transform.parent = template.transform;
		}
		// Fields point at the template's own children, so each cloned row points at its own
		// copies.
		var row = EngineHost.AddComponent<MatchStatePlayerView>(template, ("m_playerName", parts[0]), ("m_position", parts[1]),
			("m_skillWithFitness", parts[2]), ("m_rawSkill", parts[3]), ("m_potential", parts[4]));
		Add<MatchStateManager>("MatchStateManager", ("m_playerViewTemplate", row), ("m_playerViewContainer", m_rows = new GameObject("Rows")));
		EngineHost.Step();
	}

	string Text(string label) => m_labels[label].text;

	[Fact]
	public void SimulateShowsSkillsDifferencesChancesAndAverageScores()
	{
		BuildScene();
		m_matches.value = "10";
		m_chances.value = "4";
		m_simulate.OnClick();

		// Reds 60 a player: keeper and four defenders 300, midfield 240, forwards 120; Blues 50: 250, 200, 100.
		Assert.Equal("Defence Skill: 300", Text("m_activeDefenceSkill"));
		Assert.Equal("Defence Skill: 250", Text("m_passiveDefenceSkill"));
		Assert.Equal("Midfield Skill: 240", Text("m_activeMidfieldSkill"));
		Assert.Equal("Midfield Skill: 200", Text("m_passiveMidfieldSkill"));
		Assert.Equal("Forward Skill: 120", Text("m_activeForwardSkill"));
		Assert.Equal("Forward Skill: 100", Text("m_passiveFowardSkill"));
		// Midfield difference: 240 - 200 = 40.
		Assert.Equal("40", Text("m_midfieldDiff"));
		// Reds' forwards 120 minus Blues' defence 250 gives -130.
		Assert.Equal("-130", Text("m_activeAttackPassiveDefenceDiff"));
		// Reds' defence 300 minus Blues' forwards 100 gives 200.
		Assert.Equal("200", Text("m_passiveAttackActiveDefenceDiff"));

		// Four chances shared 240:200 -> two each. Reds' forwards average 10 above Blues' defence: one tier
		// easier than the middle tier 2; Blues' one harder.
		Assert.Equal("1, 1, ", Text("m_activeChances"));
		Assert.Equal("3, 3, ", Text("m_PassiveChances"));
		// Every active chance scores in each of the 10 matches: 20 goals / 10 matches.
		Assert.Equal("2", Text("m_activeTeamScore"));
		Assert.Equal("0", Text("m_passiveTeamScore"));
	}

	[Fact]
	public void MatchCountThatIsNotANumberThrowsAndZeroMatchesGiveNoGoals()
	{
		BuildScene();
		m_chances.value = "4";
		m_matches.value = "ten";
		// Parsing "ten" throws before any label is written, so the labels stay empty.
		Assert.Throws<FormatException>(() => m_simulate.OnClick());
		Assert.Equal("", Text("m_activeDefenceSkill"));
		Assert.Equal("", Text("m_activeTeamScore"));
		// As in NGUI, the throw left UIButton.current set.
		UIButton.current = null;

		m_matches.value = "0";
		// Zero matches still give "0" for both average scores.
		m_simulate.OnClick();
		Assert.Equal("0", Text("m_activeTeamScore"));
		Assert.Equal("0", Text("m_passiveTeamScore"));
	}

	[Fact]
	public void RowColoursFollowTheFitnessStates()
	{
		// The Reds' fitness states cycle through all five values by index modulo 5.
		BuildScene(team => { for (int i = 0; i < 11; i++) team.Players[i].CurrentFitnessState = (Player.FitnessState)(i % 5); });
		// ExtremelyTired red, Tired orange, OK yellow, Fit lime, InForm green.
		var colours = new[] { Color.red, new Color(1f, 0.2f, 0f), Color.yellow, new Color(0.5019608f, 1f, 0f), Color.green };
		var players = new List<Player>(TeamManager.ActiveTeam.MatchDayPlayers);
		players.AddRange(TeamManager.PassiveTeam.MatchDayPlayers);
		// One row per match-day player: 11 for each team.
		Assert.Equal(22, m_rows.transform.childCount);
		for (int i = 0; i < 22; i++)
		{
			var row = m_rows.transform.GetChild(i).GetComponent<MatchStatePlayerView>();
			// Rows follow the active team's players first, then the passive team's.
			Assert.Equal(players[i].Name, EngineHost.GetField<UILabel>(row, "m_playerName").text);
			Assert.Equal(colours[(int)players[i].CurrentFitnessState], EngineHost.GetField<UILabel>(row, "m_skillWithFitness").color);
		}
	}
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }
}
