using System;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// One kick of the recorded ball path: it fires m_time_delay game seconds after the previous one.
/// </summary>
[Serializable]
public class BallPathState
{
	public Vector3 m_kick_direction;
	public float m_kick_velocity;
	public float m_time_delay;

	public void ImportFromJSON(JSONObject json)
	{
		m_kick_direction = Helper.ToVector3(json["kick_direction"]);
		m_kick_velocity = (float)json["kick_velocity"].Number;
		m_time_delay = (float)json["time_delay"].Number;
	}
}
