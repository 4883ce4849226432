using System;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The ball's recorded position at a time of the chance.
/// </summary>
[Serializable]
public class BallPathFrameData
{
	public Vector3 m_position;
	public float m_time;

	public void ImportJSON(JSONObject json)
	{
		m_time = (float)json["time"].Number;
		m_position = Helper.ToVector3(json["position"]);
	}
}
