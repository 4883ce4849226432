using System;

/// <summary>
/// A recorded phase of play: at least two frames, stepped through in order. The frame time factor
/// scales how long each step takes (MatchSimulator.UpdatePhase).
/// </summary>
[Serializable]
public class MatchSimulationPhase
{
	public MatchSimulatorFrame[] m_frames;
	public float m_phase_frame_time_factor = 1.0f;
}
