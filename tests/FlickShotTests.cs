using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Flick shot (issue 6): the player's flick kicks the ball, the goal trigger scores, the goalkeeper
/// dives. The shipped chance puts the ball about 12.5 m out, straight in front of the goal.
/// </summary>
public class FlickShotTests : IDisposable
{
	MatchChanceScene.Objects s;
	(bool goal, bool onTarget)? result;
	Vector3? kickVelocity;
	Vector3 keeperStart;

	public FlickShotTests()
	{
		EngineHost.Reset();
		TeamManager.ActiveTeam = null;
		TeamManager.PassiveTeam = null;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Builds the match chance scene, imports the shipped chance and plays it until the shooting
	/// window opens.
	/// </summary>
	void PlayUntilShootingWindow()
	{
		s = MatchChanceScene.Build();
		s.Manager.ImportMatchChance(GameData.Instance.match_chance_json_list.GetData("chance_01"));
		s.Manager.MatchChanceFinished += (goal, onTarget) => result = (goal, onTarget);
		s.Ball.BallKicked += () => kickVelocity = s.Ball.CachedRigidBody.velocity;
		bool enabled = false;
		s.Flick.m_OnShootEnabled += () => enabled = true;
		s.Manager.PlayChance();
		Assert.True(EngineHost.RunUntil(() => enabled, 5f));
		keeperStart = s.Goalie.transform.position;
	}

	/// <summary>
	/// Press, drag and release the pointer; the flick is given in screen heights (x right, y up).
	/// </summary>
	static void Flick(float x, float y)
	{
		Vector3 start = new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0f);
		Vector3 end = start + new Vector3(x, y, 0f) * Screen.height;
		EngineHost.SetPointer(start, true);
		EngineHost.Step();
		EngineHost.SetPointer((start + end) * 0.5f, true);
		EngineHost.Step();
		EngineHost.SetPointer(end, false);
		EngineHost.Step();
	}

	void RunToResult()
	{
		Assert.True(EngineHost.RunUntil(() => result != null, 10f));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FlickIntoTheCornerPastTheKeeperScores()
	{
		PlayUntilShootingWindow();
		// 3 m right of the middle, 0.5 m up: beyond the keeper's longest dive.
		Flick(0.25f, 0.25f);
		Assert.True(s.Flick.HasKicked);
		Assert.NotNull(kickVelocity);
		Assert.Equal(kickVelocity.Value.magnitude * 2.23694f, s.Flick.ShotSpeedInMPH, 3);
		// The kick ends the slow motion.
		Assert.Equal(1f, Time.timeScale);

		RunToResult();
		Assert.Equal((true, true), result.Value);
		Assert.Equal(GoalTrigger.GoalArea.Bottom, s.Manager.GoalAreaScoredIn);
		// The keeper dived toward the ball (to +x) but did not get there.
		Assert.True(s.Goalie.transform.position.x > keeperStart.x + 1f);
	}

	[Fact]
	public void FlickWideMissesAndTheKeeperStays()
	{
		PlayUntilShootingWindow();
		// 6 m right of the middle: outside the 7.32 m mouth.
		Flick(0.5f, 0.25f);
		Assert.True(s.Flick.HasKicked);
		RunToResult();
		Assert.Equal((false, false), result.Value);
		Assert.Equal(keeperStart, s.Goalie.transform.position);
	}

	[Fact]
	public void KeeperDiveThatReachesTheBallSavesIt()
	{
		// The keeper's model, found although MatchChanceManager.Start hides the keeper before it loads it.
		var model = new GameObject("KeeperModel");
		model.SetActive(false);
		model.AddComponent<MatchPlayerModel>();
		Animation clips = model.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "gk_dive_low_left", "gk_dive_low_right", "gk_block" })
		{
			clips.AddClip(new AnimationClip { name = clip, length = 2f }, clip);
		}
		EngineHost.RegisterResource("MatchPlayers/Default", model);
		PlayUntilShootingWindow();
		Animation animation = s.Goalie.GetComponentInChildren<Animation>();
		Assert.True(animation.IsPlaying("idle"));
		// 1.8 m right of the middle, 0.4 m up, a medium flick: inside the low dive's reach in time.
		Flick(0.15f, 0.2333f);
		// The ball goes to the keeper's left (he faces -z).
		Assert.True(animation.IsPlaying("gk_dive_low_left"));
		Assert.True(EngineHost.RunUntil(() => s.Ball.CachedRigidBody.velocity.z < 0f, 2f));
		Assert.InRange(s.Ball.m_transform_reference.position.z, 50f, 52.5f);
		Assert.InRange(s.Goalie.transform.position.x, 1.4f, 2.2f);
		RunToResult();
		Assert.Equal((false, true), result.Value);
	}

	[Fact]
	public void FlickOutsideTheWindowDoesNothing()
	{
		s = MatchChanceScene.Build();
		s.Ball.BallKicked += () => kickVelocity = s.Ball.CachedRigidBody.velocity;
		// Before any window.
		Flick(0f, 0.3f);
		Assert.False(s.Flick.HasKicked);

		s.Manager.ImportMatchChance(GameData.Instance.match_chance_json_list.GetData("chance_01"));
		s.Manager.MatchChanceFinished += (goal, onTarget) => result = (goal, onTarget);
		int timerEnded = 0;
		s.Flick.m_OnShootTimerEnded += () => timerEnded++;
		s.Manager.PlayChance();
		Assert.True(EngineHost.RunUntil(() => s.Ball.PlayerKickedBall, 8f));
		Assert.Equal(1, timerEnded);
		// After the window closed.
		Flick(0f, 0.3f);
		Assert.False(s.Flick.HasKicked);
		Assert.Null(kickVelocity);
		RunToResult();
		Assert.Equal((false, false), result.Value);
		Assert.Equal(1, timerEnded);
	}

	[Fact]
	public void DiveFlexRangeGrowsToThePeakAndBackToZero()
	{
		var dive = new GoalieAnimation
		{
			m_flex_offset_start_time = 0.1f,
			m_flex_offset_peak_time = 0.5f,
			m_flex_offset_end_time = 1f,
			m_horizontal_flexibility_range_min = -1f,
			m_horizontal_flexibility_range_max = 2f,
			m_custom_base_horizontal_flex_limits = true,
			m_base_horizontal_flexibility_range_min = -0.2f,
			m_base_horizontal_flexibility_range_max = 0.4f,
			m_vertical_flexibility_range_min = -0.2f,
			m_vertical_flexibility_range_max = 0.4f,
		};
		Vector2 H(float time, float skill) => Goalie.GetMinMaxDiveFlexOffset(dive, time, skill, Goalie.FLEX_DIRECTION.HORIZONTAL);

		Assert.Equal(Vector2.zero, H(0.05f, 0.5f));
		Assert.Equal(Vector2.zero, H(0.1f, 0.5f));
		// At the peak: the base range widened halfway to the flexibility range by skill 0.5.
		AssertNear(new Vector2(-0.6f, 1.2f), H(0.5f, 0.5f));
		AssertNear(new Vector2(-0.2f, 0.4f), H(0.5f, 0f));
		AssertNear(new Vector2(-1f, 2f), H(0.5f, 1f));
		// Halfway up and halfway down.
		AssertNear(new Vector2(-0.3f, 0.6f), H(0.3f, 0.5f));
		AssertNear(new Vector2(-0.3f, 0.6f), H(0.75f, 0.5f));
		Assert.Equal(Vector2.zero, H(1f, 0.5f));
		Assert.Equal(Vector2.zero, H(1.2f, 0.5f));
		// No custom base: from nothing to the flexibility range.
		AssertNear(new Vector2(-0.1f, 0.2f), Goalie.GetMinMaxDiveFlexOffset(dive, 0.5f, 0.5f, Goalie.FLEX_DIRECTION.VERTICAL));
	}

	static void AssertNear(Vector2 expected, Vector2 actual)
	{
		Assert.Equal(expected.x, actual.x, 4);
		Assert.Equal(expected.y, actual.y, 4);
	}
}
