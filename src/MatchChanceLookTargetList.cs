using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's points that players may look at during a chance (goal, ball, team-mates).
/// </summary>
public class MatchChanceLookTargetList : MonoBehaviour
{
	public List<Transform> m_targets = new List<Transform>();
}
