using UnityEngine;
using System;

/// <summary>
/// One recorded formation: where each of the 22 blob players stands, as the second half shows it
/// (the home side playing towards +x). m_flipped marks a frame played with possession flipped.
/// </summary>
[Serializable]
public class MatchSimulatorFrame
{
	public const int PLAYER_COUNT = 22;

	private static readonly Quaternion HALF_TURN = Quaternion.Euler(0.0f, 180.0f, 0.0f);

	public Vector3[] m_player_positions = new Vector3[PLAYER_COUNT];
	public bool m_flipped = false;

	/// <summary>
	/// All 22 players on the centre spot, not flipped.
	/// </summary>
	public void ResetFrame()
	{
		m_player_positions = new Vector3[PLAYER_COUNT];
		m_flipped = false;
	}

	/// <summary>
	/// With normal_orientation the position is stored as given. Otherwise it is given as the first
	/// half sees it (GetReversePlayerPos of an unflipped frame) and is turned back before storing.
	/// </summary>
	public void SetPlayerPos(PLAYER_POSITIONS player, bool normal_orientation, Vector3 position)
	{
		m_player_positions[(int)player] = normal_orientation ? position : HALF_TURN * position;
	}

	public Vector3 GetPlayerPos(int i)
	{
		return m_player_positions[i];
	}

	/// <summary>
	/// The position for the first half, when the teams play the other way: turned 180 degrees about
	/// the centre spot. A flipped frame is already turned, so it comes back as stored; this mirrors
	/// what MatchSimulator.UpdatePhase shows for the same frame in the second half.
	/// </summary>
	public Vector3 GetReversePlayerPos(int i)
	{
		return m_flipped ? m_player_positions[i] : HALF_TURN * m_player_positions[i];
	}
}
