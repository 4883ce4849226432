using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ME = MatchStateController.MatchEvent;
using Zone = MatchStateController.PitchZone;

/// <summary>
/// Blob simulator (issue 4): MatchSimulator on a scene of 22 blobs, nine pitch zones and one phase
/// per PHASE_IDX, driven by the match controller's events.
/// </summary>
public class BlobSimulatorTests : IDisposable
{
	// Formations of the recorded frames: T the tunnel, A the walk-on end, B every play phase,
	// C the counter-attack, E the match end.
	static readonly Vector3[] T = Formation(0f, -30f, 0.5f), A = Formation(2f, 0f, 4f), B = Formation(-3f, 2f, 3.5f),
		C = Formation(8f, -5f, 3f), E = Formation(0f, 8f, 2f);

	MatchSimulator m_sim;
	MatchStateController m_controller;
	BlobPlayer[] m_blobs;
	Transform[] m_zones;
	int m_matchStarts;

	public BlobSimulatorTests()
	{
		EngineHost.Reset();
	}

	/// <summary>Home side left of the halfway line, away side right, each spread along z.</summary>
	static Vector3[] Formation(float x, float z, float spacing)
	{
		var p = new Vector3[22];
		for (int i = 0; i < 22; i++)
		{
			int k = i % 11;
			p[i] = new Vector3(x + (i < 11 ? -1 : 1) * (4f + k * spacing), 0f, z + (k - 5) * spacing);
		}
		return p;
	}

	static MatchSimulatorFrame Frame(Vector3[] positions)
	{
		var frame = new MatchSimulatorFrame();
		frame.ResetFrame();
		for (int i = 0; i < 22; i++)
		{
			frame.SetPlayerPos((PLAYER_POSITIONS)i, true, positions[i]);
		}
		return frame;
	}

	static MatchSimulationPhase Phase(Vector3[] from, Vector3[] to)
	{
		return new MatchSimulationPhase { m_frames = new[] { Frame(from), Frame(to) }, m_phase_frame_time_factor = 1f };
	}

	static Vector3 Mirror(Vector3 v)
	{
		return new Vector3(-v.x, v.y, -v.z);
	}

	void Raise(ME matchEvent, params object[] args)
	{
		m_controller.RaiseMatchEvent(matchEvent, args);
	}

	MatchSimulationPhase CurrentPhase => EngineHost.GetField<MatchSimulationPhase>(m_sim, "m_current_phase");

	MatchSimulationPhase PhaseOf(PHASE_IDX idx) => m_sim.m_phases[(int)idx];

	/// <summary>
	/// A match scene's blob simulator (Start runs on the next step): 22 blobs in a container, one
	/// two-frame phase per PHASE_IDX (walk-on T to A, counter-attack C, match end E, the others B)
	/// and nine 34.65 x 22.56 pitch zones in PitchZone order (Left area at -x, zone 0 at +z).
	/// The walk-on takes 0.15 s. Also used by the match-flow tests.
	/// </summary>
	public static MatchSimulator BuildSimulator(out Transform[] zones)
	{
		zones = new Transform[9];
		for (int z = 0; z < 9; z++)
		{
			zones[z] = new GameObject("Zone" + z).transform;
			zones[z].position = new Vector3((z / 3 - 1) * 34.65f, 0f, (1 - z % 3) * 22.56f);
			zones[z].localScale = new Vector3(34.65f, 22.56f, 1f);
		}
		var phases = new List<MatchSimulationPhase>();
		foreach (PHASE_IDX idx in Enum.GetValues(typeof(PHASE_IDX)))
		{
			phases.Add(idx == PHASE_IDX.PHASE_IDX_WALKONPITCH ? Phase(T, A)
				: idx == PHASE_IDX.PHASE_IDX_COUNTERATTACK ? Phase(C, C)
				: idx == PHASE_IDX.PHASE_IDX_MATCHEND ? Phase(E, E) : Phase(B, B));
		}
		var blobs = new BlobPlayer[22];
		var players = new Transform[22];
		for (int i = 0; i < 22; i++)
		{
			var blob = new GameObject("Blob" + i);
			blob.AddComponent<MeshRenderer>();
			blobs[i] = blob.AddComponent<BlobPlayer>();
			players[i] = blob.transform;
		}
		return EngineHost.AddComponent<MatchSimulator>(new GameObject("MatchSimulator"),
			("m_phases", phases), ("m_blob_kit_material", new Material(Shader.Find("Standard"))),
			("m_players", players), ("blobPlayers", blobs), ("m_blobPlayersContainer", new GameObject("BlobPlayers")));
	}

	/// <summary>
	/// The controller is disabled (this scene has no deck): its walk-on is real, the other events are
	/// raised through it by hand with the args it gives them.
	/// </summary>
	void BuildScene()
	{
		m_sim = BuildSimulator(out m_zones);
		m_blobs = EngineHost.GetField<BlobPlayer[]>(m_sim, "blobPlayers");
		m_controller = EngineHost.AddComponent<MatchStateController>(new GameObject("MatchStateController"), ("m_pitchZones", m_zones));
		m_controller.enabled = false;
		MatchStateController.MatchEventOccured += CountMatchStarts;
		EngineHost.Step();
	}

	void CountMatchStarts(ME matchEvent, float minute, params object[] args)
	{
		m_matchStarts += matchEvent == ME.MatchStart ? 1 : 0;
	}

	public void Dispose()
	{
		MatchStateController.MatchEventOccured -= CountMatchStarts;
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>The controller's walk-on: its Action starts the match with the zones.</summary>
	void WalkOnAndStart()
	{
		m_controller.ShowWalkOnPitch();
		EngineHost.Run(1.5f);
	}

	void AssertBlobsAt(Vector3[] expected, bool mirrored)
	{
		for (int i = 0; i < 22; i++)
		{
			Vector3 e = mirrored ? Mirror(expected[i]) : expected[i];
			Assert.True((m_blobs[i].transform.position - e).magnitude < 0.01f, $"blob {i} at {m_blobs[i].transform.position}, expected {e}");
		}
	}

	[Fact]
	public void BlobsWalkOnThenPlayTheRecordedFramesMirroredInTheFirstHalf()
	{
		EngineHost.AddComponent<TeamManager>(new GameObject("TeamManager"));
		TeamManager.ActiveTeam = new Team { KitShirtColor = Color.green };
		TeamManager.PassiveTeam = new Team { KitShirtColor = Color.magenta };
		BuildScene();
		Transform container = EngineHost.GetField<GameObject>(m_sim, "m_blobPlayersContainer").transform;
		Assert.All(m_blobs, b => Assert.Same(container, b.transform.parent));
		Color Kit(int i) => m_blobs[i].GetComponent<MeshRenderer>().material.GetColor("_Color");
		Assert.Equal(Color.yellow, Kit(0));
		Assert.Equal(Color.yellow, Kit(11));
		Assert.Equal(Color.green, Kit(5));
		Assert.Equal(Color.magenta, Kit(15));
		Array.ForEach(m_blobs, b => b.SetIsActive(false));

		m_controller.ShowWalkOnPitch();
		EngineHost.Step();
		Assert.All(m_blobs, b => Assert.True(b.gameObject.activeSelf));
		// On the way from the mirrored tunnel line to the mirrored walk-on formation.
		for (int i = 0; i < 22; i++)
		{
			Vector3 p = m_blobs[i].transform.position, t = Mirror(T[i]), a = Mirror(A[i]);
			Assert.True(p != t && p != a && Vector3.Distance(t, p) + Vector3.Distance(p, a) - Vector3.Distance(t, a) < 1e-3f);
		}
		EngineHost.Run(1.5f);
		Assert.Equal(1, m_matchStarts);
		AssertBlobsAt(B, mirrored: true);

		// Half time comes while the blobs still wander after a move inside one area.
		Raise(ME.BallZoneChanged, Zone.CenterTop);
		EngineHost.Run(0.5f);
		Raise(ME.HalfTime, 0, 0);
		Raise(ME.KickOff, 0, 0, (Action)(() => { }));
		EngineHost.Run(1f);
		AssertBlobsAt(B, mirrored: false);
		Assert.Equal(1, m_matchStarts);
	}

	[Fact]
	public void BallZoneChangedTwoAreasAwayStartsTheCounterAttackWithPossessionFlipped()
	{
		BuildScene();
		WalkOnAndStart();
		Raise(ME.BallZoneChanged, Zone.RightMiddle);
		Assert.NotSame(PhaseOf(PHASE_IDX.PHASE_IDX_COUNTERATTACK), CurrentPhase);

		Raise(ME.BallZoneChanged, Zone.LeftMiddle);
		Assert.Same(PhaseOf(PHASE_IDX.PHASE_IDX_COUNTERATTACK), CurrentPhase);
		Assert.True(CurrentPhase.m_frames[0].m_flipped);
		// 0.5 s of blending in, then the flipped frames hold: in the first half they show as recorded.
		EngineHost.Run(0.58f);
		AssertBlobsAt(C, mirrored: false);
	}

	[Fact]
	public void BallZoneChangedInTheSameAreaMakesWanderingFramesInsideTheZoneOrTheWanderingRegion()
	{
		BuildScene();
		WalkOnAndStart();
		var start = Array.ConvertAll(m_blobs, b => b.transform.position);
		Raise(ME.BallZoneChanged, Zone.CenterTop);

		var frames = EngineHost.GetField<MatchSimulatorFrame[]>(m_sim, "m_custom_frames");
		Assert.Equal(m_sim.m_max_custom_frame_count, frames.Length);
		Transform zone = m_zones[(int)Zone.CenterTop];
		bool InZone(Vector3 p) => Mathf.Abs(p.x - zone.position.x) <= zone.localScale.x * 0.5f + 1e-3f
			&& Mathf.Abs(p.z - zone.position.z) <= zone.localScale.y * 0.5f + 1e-3f;
		bool InRegion(int i, Vector3 p) => Mathf.Abs(p.x - start[i].x) <= 5.001f && Mathf.Abs(p.z - start[i].z) <= 5.001f;
		int endInZone = 0;
		for (int i = 0; i < 22; i++)
		{
			Vector3 end = frames[frames.Length - 1].m_player_positions[i];
			Assert.True(InZone(end) || InRegion(i, end), $"player {i} ends at {end}");
			endInZone += InZone(end) ? 1 : 0;
		}
		Assert.InRange(endInZone, 2, 22);
		// The keepers only wander about their own spots while the frames play (not mirrored).
		for (float t = 0f; t < 0.15f * frames.Length + 0.5f; t += 1f / 30f)
		{
			EngineHost.Step();
			Assert.True(InRegion(0, m_blobs[0].transform.position) && InRegion(11, m_blobs[11].transform.position));
		}
		Assert.Equal(-1, EngineHost.GetField<int>(m_sim, "m_custom_frame_idx"));
	}

	[Fact]
	public void MatchEndedPlaysTheMatchEndPhaseAndStopsThePlayers()
	{
		BuildScene();
		WalkOnAndStart();
		Raise(ME.MatchEnded, 0, 0);
		Assert.Same(PhaseOf(PHASE_IDX.PHASE_IDX_MATCHEND), CurrentPhase);
		Assert.True(EngineHost.RunUntil(() => !m_sim.Playing, 2f));
		Assert.All(m_blobs, b => Assert.False(b.gameObject.activeSelf));
		AssertBlobsAt(E, mirrored: true);
		EngineHost.Run(1f);
		AssertBlobsAt(E, mirrored: true);
	}

	[Fact]
	public void AfterReKickOffPhaseRequestsAreIgnoredUntilResumeMatch()
	{
		BuildScene();
		WalkOnAndStart();
		int kickOffStarted = 0;
		Raise(ME.ReKickOff, (Action)(() => kickOffStarted++), 1f);
		Raise(ME.BallZoneChanged, Zone.RightMiddle);
		Raise(ME.CounterAttack, Zone.RightMiddle, Zone.LeftTop);
		Assert.Same(PhaseOf(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK), CurrentPhase);
		EngineHost.Run(1f);
		Assert.Equal(1, kickOffStarted);
		Assert.Same(PhaseOf(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK), CurrentPhase);

		Raise(ME.ResumeMatch);
		Raise(ME.BallZoneChanged, Zone.RightBottom);
		Assert.Same(PhaseOf(PHASE_IDX.PHASE_IDX_COUNTERATTACK), CurrentPhase);
	}
}
