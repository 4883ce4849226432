/*
 * Checks how the menu's 3D team lines up, passes a ball and animates, and how the match-day heal
 * and share buttons follow fitness changes. The tests reuse TeamTestData's helpers, advance
 * EngineHost frames or seconds, and read private state by field name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TeamTestData;

/// <summary>Issue 11: the menu's 3D team and match-day actions.</summary>
public class TeamViewsTests : IDisposable
{
	public TeamViewsTests() => EngineHost.Reset();
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); EngineHost.Reset(); }

	static bool InAction(MainMenu3DPlayerView p) => F<bool>(p, "m_isInAction");

	[Fact]
	public void FormationAndPassing()
	{
		// An eleven (9 injured), the team view.
		ActiveTeam(11).Players[9].Injure(Player.InjurySeverity.Light);
		// With exactly eleven players, all of them are spawned, player 9 among them.
		var view = Team3D();
		EngineHost.Step();
		var players = F<List<MainMenu3DPlayerView>>(view, "m_3DPlayerViews").ToArray();

		// Indexes 1-4, 5-8 and 9-10 fill the grids with 4, 4 and 2.
		Assert.Equal(new[] { 4, 4, 2 }, Array.ConvertAll(new[] { "m_defendersGrid", "m_midfieldersGrid", "m_forwardsGrid" }, f => F<GridPositioner>(view, f).GetChildList().Count));
		Assert.Equal((new Vector3(1, 0, -1), true), (players[0].transform.position, players[9].GetComponent<Animation>().IsPlaying("injured_idle")));

		Transform ball = F<GameObject>(view, "m_ball").transform;
		// Within four seconds the ball appears with the keeper in action; 1.5 seconds later it is
		// more than 0.3 units from him.
		Assert.True(EngineHost.RunUntil(() => ball.gameObject.activeSelf, 4f) && InAction(players[0]));
		EngineHost.Run(1.5f);
		Assert.True(Vector3.Distance(ball.position, players[0].transform.position) > 0.3f);
		// Some outfield player then takes an action, but not the injured one.
		Assert.True(EngineHost.RunUntil(() => Array.Exists(players[1..], InAction), 4f) && !InAction(players[9]));
		// There is no twelfth model, so index 11 gives null.
		Assert.Null(view.GetPlayerModel(11));
	}

	[Fact]
	public void ModelActionsPlayTheirClipsThenTheFitnessOne()
	{
		MainMenu3DPlayerView player = Model(Go(null));
		Animation animation = player.GetComponent<Animation>();
		player.RefreshView(Player.FitnessState.Fit);
		EngineHost.Step();

		player.StartAction(MainMenu3DPlayerView.Action.Wave, new Vector3(0, 0, 1), 0, 1);
		Assert.True(animation.IsPlaying("wave"));
		EngineHost.Run(1.1f);
		// The run clip starts within half a second of the trap.
		player.TrapBall(new Vector3(1, 0, 0), 0.2f, 1, 0.5f);
		Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("run_01_08"), 0.5f));
		// After the trap and the turn back he idles, then plays his fitness state's clip.
		Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("squats"), 105f));
	}

	[Fact]
	public void MatchDayHealAndShare()
	{
		Team team = ActiveTeam();
		team.Players[3].CurrentFitnessState = Player.FitnessState.Tired;
		// As at launch, the team screen shows its fitness view in the frame the 3D team is created; nothing is logged.
		var team3D = Team3D();
		Color Plinth(int i) => F<Renderer>(team3D.GetPlayerModel(i).PlayerPlinth, "m_renderer").material.color;
		// The plinth shows its player's fitness colour.
		bool Shows(int i) => Plinth(i) == F<Color[]>(team3D.GetPlayerModel(i).PlayerPlinth, "m_fitnessColors")[(int)team.Players[i].CurrentFitnessState];
		UIButton heal = C<UIButton>(), share = C<UIButton>(), teamHeal = C<UIButton>();
		// Console output is captured over the first frame so the test can check that nothing about
		// the player model is logged.
		System.IO.TextWriter stdout = Console.Out, log = new System.IO.StringWriter();
		Console.SetOut(log);
		Add<MainMenuManager>(null, ("m_loadingTime", C<UILabel>()), ("m_fitnessView", Add<TeamView>(null, ("m_healAllButton", teamHeal), ("m_playerModelTeamView", team3D))));
		EngineHost.Step();
		Console.SetOut(stdout);
		Assert.DoesNotContain("Player Model", log.ToString());
		for (int i = 0; i < 11; i++) Assert.True(Shows(i));
		// Fit and Tired plinth colours differ.
		Assert.NotEqual(Plinth(0), Plinth(3));
		Add<NativeShareManager>(null);
		Add<MatchDayTeamView>(null, ("m_healAllPlayersButton", heal), ("m_shareTeamScreenshotButton", share), ("m_inviteFriendsButton", C<UIButton>()));
		EngineHost.Step();
		Assert.True(heal.gameObject.activeSelf && teamHeal.gameObject.activeSelf);

		team.Players[3].CurrentFitnessState = Player.FitnessState.Fit;
		// Making the only tired player fit hides the heal button at once, before any Step.
		Assert.False(heal.gameObject.activeSelf);
		team.Players[12].CurrentFitnessState = 0;
		team.Players[4].CurrentFitnessState = 0;
		// State 0 turns plinth 4 red, while plinth 3 now matches the keeper's.
		Assert.True(Shows(3) && Shows(4) && Plinth(3) == Plinth(0) && Plinth(4) == Color.red);
		heal.OnClick();
		EngineHost.Step();
		// One frame after heal all, every player is fully fit and both heal buttons are hidden.
		Assert.True(team.AreAllPlayersFullyFit && !heal.gameObject.activeSelf && !teamHeal.gameObject.activeSelf);
		for (int i = 0; i < 11; i++) Assert.True(Shows(i));
		Assert.Equal(Plinth(0), Plinth(4));

		var enabled = new List<bool>();
		share.OnClick();
		// isEnabled is sampled right after the click and after each of two frames: false, false,
		// then true.
		for (int i = 0; i < 3; i++, EngineHost.Step()) enabled.Add(share.isEnabled);
		Assert.Equal(new[] { false, false, true }, enabled);
	}
}
