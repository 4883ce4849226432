using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Small shared routines for the match chance: JSON vectors, rigidbody states and the time scale.
/// </summary>
public static class Helper
{
	/// <summary>
	/// Reads a vector written as [x, y, z].
	/// </summary>
	public static Vector3 ToVector3(JSONValue json)
	{
		JSONArray values = json.Array;
		return new Vector3((float)values[0].Number, (float)values[1].Number, (float)values[2].Number);
	}

	public static void ResetPhysics(Rigidbody rigidbody)
	{
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	public static void SetPhysicsState(Rigidbody rigidbody, RigidbodyPhysicsState state)
	{
		rigidbody.velocity = state.m_velocity;
		rigidbody.angularVelocity = state.m_angular_velocity;
		rigidbody.drag = state.m_drag;
		rigidbody.angularDrag = state.m_angular_drag;
		rigidbody.useGravity = state.m_use_gravity;
	}

	public static void SetTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
	}
}
