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
	public void FormationPassingAndSwap()
	{
		// Player placeholder, an eleven (9 injured), the team view.
		GameObject model = Go(null), plinth = Go(model);
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in "idle_06 injured_idle jog_08 overHand_throw_01 catch_stomach_01 pass_short_01-RF_WZ lobpass_01 run_01_08 wave tiredZZZ_idle stretches squats warmup_jump".Split(' '))
			animation.AddClip(new AnimationClip { name = clip }, clip);
		Add<MainMenu3DPlayerView>(model, ("m_plinth", Add<Plinth>(plinth, ("m_renderer", plinth.AddComponent<MeshRenderer>()))),
			("m_bodyRendererLOD1", C<SkinnedMeshRenderer>(model)), ("m_fitnessStateAnimation", animation),
			("m_goalie_gloves", Go(model)), ("m_bipTransform", Go(model).transform), ("m_handTransform", Go(model).transform));
		EngineHost.RegisterResource("FrontEndPlayers/player_model", model);

		ActiveTeam(11).Players[9].Injure(Player.InjurySeverity.Light);
		GameObject root = Go(null);
		GridPositioner Line(float x, float z) => Add<GridPositioner>(Go(root, "", new Vector3(x, 0, z)), ("cellWidth", 0.5f));
		var view = Add<PlayerModelTeamView>(root, ("m_goalKeeperTrans", Go(root, "", new Vector3(1, 0, -1)).transform),
			("m_defendersGrid", Line(0, 0)), ("m_midfieldersGrid", Line(0, 1)), ("m_forwardsGrid", Line(0.5f, 2)), ("m_kitAssigner", root.AddComponent<KitAssigner>()), ("m_ball", Go(root)));
		EngineHost.Step();
		var players = F<List<MainMenu3DPlayerView>>(view, "m_3DPlayerViews").ToArray();

		Assert.Equal(new[] { 4, 4, 2 }, Array.ConvertAll(new[] { "m_defendersGrid", "m_midfieldersGrid", "m_forwardsGrid" }, f => F<GridPositioner>(view, f).GetChildList().Count));
		Assert.Equal((new Vector3(1, 0, -1), true), (players[0].transform.position, players[9].GetComponent<Animation>().IsPlaying("injured_idle")));

		Transform ball = F<GameObject>(view, "m_ball").transform;
		Assert.True(EngineHost.RunUntil(() => ball.gameObject.activeSelf, 4f) && InAction(players[0]));
		EngineHost.Run(1.5f);
		Assert.True(Vector3.Distance(ball.position, players[0].transform.position) > 0.3f);
		Assert.True(EngineHost.RunUntil(() => Array.Exists(players[1..], InAction), 4f) && !InAction(players[9]));

		var (a, b) = (players[1], players[10]);
		bool finished = false;
		view.GetComponent<KitAssigner>().StartCoroutine(view.SwapPlayers(1, 10, () => finished = true));
		Assert.True(EngineHost.RunUntil(() => finished, 20f));
		Assert.Equal((a.PlayerPlinth.transform.position, b.PlayerPlinth.transform.position, "Kit Reds #11", "Kit Reds #2", null),
			(b.transform.position, a.transform.position, a.BodyRendererLOD1.material.mainTexture.name, b.BodyRendererLOD1.material.mainTexture.name, view.GetPlayerModel(11)));
	}

	[Fact]
	public void MatchDayHealAndShare()
	{
		Team team = ActiveTeam();
		team.Players[3].CurrentFitnessState = Player.FitnessState.Tired;
		UIButton heal = C<UIButton>(), share = C<UIButton>(), teamHeal = C<UIButton>();
		Add<MainMenuManager>(null, ("m_loadingTime", C<UILabel>()), ("m_fitnessView", Add<TeamView>(null, ("m_healAllButton", teamHeal))));
		Add<NativeShareManager>(null);
		Add<MatchDayTeamView>(null, ("m_healAllPlayersButton", heal), ("m_shareTeamScreenshotButton", share), ("m_inviteFriendsButton", C<UIButton>()));
		EngineHost.Step();
		Assert.True(heal.gameObject.activeSelf && teamHeal.gameObject.activeSelf);

		team.Players[3].CurrentFitnessState = Player.FitnessState.Fit;
		Assert.False(heal.gameObject.activeSelf);
		team.Players[12].CurrentFitnessState = 0;
		heal.OnClick();
		EngineHost.Step();
		Assert.True(team.AreAllPlayersFullyFit && !heal.gameObject.activeSelf && !teamHeal.gameObject.activeSelf);

		var enabled = new List<bool>();
		share.OnClick();
		for (int i = 0; i < 3; i++, EngineHost.Step()) enabled.Add(share.isEnabled);
		Assert.Equal(new[] { false, false, true }, enabled);
	}
}
