using UnityEngine;
using System;

/// <summary>
/// Trigger across the goal mouth. Its transform is the middle of the goal line on the ground, with
/// right along the line; the mouth is m_goal_width wide and m_goal_height high. A ball entering the
/// trigger reports the half of the mouth it crossed.
/// </summary>
public class GoalTrigger : MonoBehaviour
{
	public enum GoalArea
	{
		Bottom,
		Top
	}

	[SerializeField] private float m_goal_width = 7.32f;
	[SerializeField] private float m_goal_height = 2.44f;

	public event Action<GoalArea> OnGoalTrigger;

	public float GoalWidth
	{
		get { return m_goal_width; }
	}

	public float GoalHeight
	{
		get { return m_goal_height; }
	}

	/// <summary>
	/// Bottom below half the mouth's height, Top from there up.
	/// </summary>
	public GoalArea GetGoalArea(Vector3 position)
	{
		return position.y - transform.position.y < m_goal_height * 0.5f ? GoalArea.Bottom : GoalArea.Top;
	}

	/// <summary>
	/// True when the point lies inside the mouth, measured across the line and up from the ground.
	/// The point is taken on the goal plane.
	/// </summary>
	public bool IsInsideMouth(Vector3 position)
	{
		Vector3 offset = position - transform.position;
		float across = Vector3.Dot(offset, transform.right);
		return Mathf.Abs(across) <= m_goal_width * 0.5f && offset.y >= 0 && offset.y <= m_goal_height;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("ball") && OnGoalTrigger != null)
		{
			OnGoalTrigger(GetGoalArea(other.transform.position));
		}
	}
}
