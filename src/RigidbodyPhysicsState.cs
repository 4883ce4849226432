using System;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The ball's recorded physics just after one path state's kick.
/// </summary>
[Serializable]
public class RigidbodyPhysicsState
{
	public Vector3 m_velocity;
	public Vector3 m_angular_velocity;
	public float m_drag;
	public float m_angular_drag;
	public bool m_use_gravity;

	public RigidbodyPhysicsState(JSONObject json)
	{
		m_velocity = Helper.ToVector3(json["velocity"]);
		m_angular_velocity = Helper.ToVector3(json["angular_velocity"]);
		m_drag = (float)json["drag"].Number;
		m_angular_drag = (float)json["angular_drag"].Number;
		m_use_gravity = json["use_gravity"].Boolean;
	}
}
