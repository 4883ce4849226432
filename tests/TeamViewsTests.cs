using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Issue 11: the main menu's 3D team and the match-day actions.</summary>
public class TeamViewsTests : IDisposable
{
	static readonly string[] s_clips = { "idle_06", "injured_idle", "jog_08", "overHand_throw_01", "catch_stomach_01", "pass_short_01-RF_WZ",
		"lobpass_01", "run_01_08", "wave", "tiredZZZ_idle", "stretches", "squats", "warmup_jump" };

	public TeamViewsTests() { EngineHost.Reset(); }
	public void Dispose() { EngineHost.Reset(); }

	static GameObject Go(GameObject parent, string name, Vector3 position = default)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent != null ? parent.transform : null;
		go.transform.position = position;
		return go;
	}

	// The front-end player placeholder, a 4-4-2 eleven (number 9 injured) and the team view with its lines.
	PlayerModelTeamView BuildTeamScene()
	{
		GameObject model = Go(null, "PlayerModel");
		model.SetActive(false);
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in s_clips) animation.AddClip(new AnimationClip(), clip);
		GameObject plinth = Go(model, "Plinth");
		plinth.AddComponent<MeshRenderer>();
		EngineHost.AddComponent<MainMenu3DPlayerView>(model, ("m_plinth", EngineHost.AddComponent<Plinth>(plinth, ("m_renderer", plinth.GetComponent<MeshRenderer>()))),
			("m_bodyRendererLOD1", Go(model, "Body").AddComponent<SkinnedMeshRenderer>()), ("m_fitnessStateAnimation", animation),
			("m_goalie_gloves", Go(model, "Gloves")), ("m_bipTransform", Go(model, "Bip").transform), ("m_handTransform", Go(model, "Hand").transform));
		EngineHost.RegisterResource("FrontEndPlayers/player_model", model);

		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		TeamManager.ActiveTeam = TeamTestData.MakeTeam("Reds", 60, "4-4-2", 11);
		TeamManager.ActiveTeam.Players[9].Injure(Player.InjurySeverity.Light);
		GameObject root = Go(null, "Team");
		return EngineHost.AddComponent<PlayerModelTeamView>(root, ("m_goalKeeperTrans", Go(root, "Keeper", new Vector3(1, 0, -1)).transform),
			("m_defendersGrid", EngineHost.AddComponent<GridPositioner>(Go(root, "D", new Vector3(0, 0, 0)), ("cellWidth", 0.5f))),
			("m_midfieldersGrid", EngineHost.AddComponent<GridPositioner>(Go(root, "M", new Vector3(0, 0, 1)), ("cellWidth", 0.5f))),
			("m_forwardsGrid", EngineHost.AddComponent<GridPositioner>(Go(root, "F", new Vector3(0.5f, 0, 2)), ("cellWidth", 0.5f))),
			("m_kitAssigner", root.AddComponent<KitAssigner>()), ("m_ball", Go(root, "Ball")));
	}

	static bool InAction(MainMenu3DPlayerView player) { return EngineHost.GetField<bool>(player, "m_isInAction"); }

	[Fact]
	public void TeamStandsInFormationAndPassesTheBallFromTheKeeper()
	{
		PlayerModelTeamView view = BuildTeamScene();
		EngineHost.Step();
		var players = new List<MainMenu3DPlayerView>();
		for (int i = 0; i < 11; i++) players.Add(view.GetPlayerModel(i));

		Assert.Equal(new Vector3(1, 0, -1), players[0].transform.position);
		Assert.Equal(new[] { 4, 4, 2 }, Array.ConvertAll(new[] { "m_defendersGrid", "m_midfieldersGrid", "m_forwardsGrid" },
			f => EngineHost.GetField<GridPositioner>(view, f).GetChildList().Count));
		Assert.Equal(new Vector3(0.5f, 0, 1), players[6].transform.position);
		Assert.Equal(players[6].transform.position, players[6].PlayerPlinth.transform.position);
		Assert.True(players[9].GetComponent<Animation>().IsPlaying("injured_idle"));
		Assert.Equal("Kit Reds #7", players[6].BodyRendererLOD1.material.mainTexture.name);

		Transform ball = EngineHost.GetField<GameObject>(view, "m_ball").transform;
		Assert.True(EngineHost.RunUntil(() => ball.gameObject.activeSelf, 4f));
		Assert.True(InAction(players[0]));
		EngineHost.Run(1.5f);
		Assert.True(Vector3.Distance(ball.position, players[0].transform.position) > 0.3f);
		Assert.True(EngineHost.RunUntil(() => players.FindIndex(p => p != players[0] && InAction(p)) >= 0, 4f));
		Assert.False(InAction(players[9]));
	}

	[Fact]
	public void SwappedPlayersRunToEachOthersPlinthAndTakeTheirSlotsKit()
	{
		PlayerModelTeamView view = BuildTeamScene();
		EngineHost.Step();
		MainMenu3DPlayerView a = view.GetPlayerModel(1), b = view.GetPlayerModel(10);
		Assert.Null(view.GetPlayerModel(11));
		Assert.Null(view.GetPlayerModel(-1));

		bool finished = false;
		view.GetComponent<KitAssigner>().StartCoroutine(view.SwapPlayers(1, 10, () => finished = true));
		Assert.True(EngineHost.RunUntil(() => finished, 20f));
		Assert.True(Vector3.Distance(a.transform.position, b.PlayerPlinth.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(b.transform.position, a.PlayerPlinth.transform.position) < 0.01f);
		Assert.Equal(("Kit Reds #11", "Kit Reds #2"), (a.BodyRendererLOD1.material.mainTexture.name, b.BodyRendererLOD1.material.mainTexture.name));
		Assert.Same(b, view.GetPlayerModel(1));
	}

	[Fact]
	public void MatchDayViewHealsAfterTheAdAndWaitsForTheShare()
	{
		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		Team team = TeamManager.ActiveTeam = TeamTestData.MakeTeam("Reds", 60);
		team.Players[3].CurrentFitnessState = Player.FitnessState.Tired;
		UIButton heal = Go(null, "Heal").AddComponent<UIButton>(), share = Go(null, "Share").AddComponent<UIButton>(), teamHeal = Go(null, "TeamHeal").AddComponent<UIButton>();
		EngineHost.AddComponent<MainMenuManager>(new GameObject("Menu"), ("m_loadingTime", Go(null, "L").AddComponent<UILabel>()),
			("m_fitnessView", EngineHost.AddComponent<TeamView>(new GameObject("TeamView"), ("m_healAllButton", teamHeal))));
		EngineHost.AddComponent<NativeShareManager>(new GameObject("Share"));
		EngineHost.AddComponent<MatchDayTeamView>(new GameObject("MatchDay"), ("m_healAllPlayersButton", heal), ("m_shareTeamScreenshotButton", share),
			("m_inviteFriendsButton", Go(null, "Invite").AddComponent<UIButton>()));
		EngineHost.Step();
		Assert.True(heal.gameObject.activeSelf && teamHeal.gameObject.activeSelf);

		team.Players[3].CurrentFitnessState = Player.FitnessState.Fit;
		Assert.False(heal.gameObject.activeSelf);
		team.Players[12].CurrentFitnessState = Player.FitnessState.ExtremelyTired;
		Assert.True(heal.gameObject.activeSelf);
		heal.OnClick();
		EngineHost.Step();
		Assert.True(team.AreAllPlayersFullyFit);
		Assert.False(heal.gameObject.activeSelf || teamHeal.gameObject.activeSelf);

		share.OnClick();
		Assert.False(share.isEnabled);
		EngineHost.Step();
		Assert.False(share.isEnabled);
		EngineHost.Step();
		Assert.True(share.isEnabled);
	}
}
