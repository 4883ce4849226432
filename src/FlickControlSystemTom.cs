using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The player's shot. EnableFlickShot opens a window of real seconds in which one flick is taken:
/// the pointer pressed, dragged and released. The flick, measured in screen heights, picks the
/// point on the goal plane that the ball is sent through: x across the goal, y up it. Its length
/// picks the kick's speed, scaled by the shooter's skill (0..1). A window that runs out without a
/// flick is a failed kick.
/// </summary>
public class FlickControlSystemTom : MonoBehaviour
{
	public const float METRES_PER_SECOND_TO_MPH = 2.23694f;

	[SerializeField] private SoccerBall m_ball;
	[SerializeField] private GoalTrigger m_goal_trigger;
	[SerializeField] private Camera m_camera;
	[SerializeField] private FlickControlCameraSettings m_camera_settings;

	[SerializeField] private float m_min_flick_length = 0.05f;
	[SerializeField] private float m_full_power_flick_length = 0.5f;
	[SerializeField] private float m_min_kick_speed = 15f;
	[SerializeField] private float m_max_kick_speed = 35f;
	[SerializeField] private float m_min_skill_speed_factor = 0.75f;
	/// <summary>
	/// Metres on the goal plane per screen height of flick, across and up.
	/// </summary>
	[SerializeField] private Vector2 m_aim_scale = new Vector2(12f, 6f);
	[SerializeField] private float m_aim_height_offset = 1f;

	public event Action m_OnShootEnabled;
	public event Action<bool> m_OnShootEvent;
	public event Action m_OnShootTimerEnded;

	public static FlickControlSystemTom Instance { get; private set; }
	public static SoccerBall Ball { get; private set; }

	private bool m_shot_enabled;
	private float m_window_end_time;
	private float m_skill;
	private bool m_pressed;
	private Vector3 m_press_position;
	private Coroutine m_camera_move;

	public bool HasKicked { get; private set; }

	/// <summary>
	/// Speed the ball left the foot with.
	/// </summary>
	public float ShotSpeedInMPH { get; private set; }

	private void Awake()
	{
		Instance = this;
		Ball = m_ball;
	}

	/// <summary>
	/// Before a chance: no kick taken, no window open.
	/// </summary>
	public void Reset()
	{
		HasKicked = false;
		ShotSpeedInMPH = 0;
		m_shot_enabled = false;
		m_pressed = false;
	}

	public void EnableFlickShot(float window_real_time, float skill)
	{
		m_shot_enabled = true;
		m_pressed = false;
		m_skill = Mathf.Clamp01(skill);
		m_window_end_time = Time.realtimeSinceStartup + window_real_time;

		if (m_OnShootEnabled != null)
		{
			m_OnShootEnabled();
		}
	}

	/// <summary>
	/// Closes an open window without a kick and reports that the shoot timer ended.
	/// </summary>
	public void FailToKickBall()
	{
		if (!m_shot_enabled)
		{
			return;
		}
		m_shot_enabled = false;
		m_pressed = false;

		if (m_OnShootTimerEnded != null)
		{
			m_OnShootTimerEnded();
		}
	}

	/// <summary>
	/// Runs the kick calculation once, without kicking, so the first real flick does not pay for it.
	/// </summary>
	public void MethodCacheFlickBall()
	{
		Vector3 aim_point;
		CalculateKickVelocity(new Vector2(0, m_full_power_flick_length), out aim_point);
	}

	private void Update()
	{
		if (!m_shot_enabled)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_pressed = true;
			m_press_position = Input.mousePosition;
		}
		else if (m_pressed && Input.GetMouseButtonUp(0))
		{
			m_pressed = false;
			Vector3 drag = Input.mousePosition - m_press_position;
			FlickBall(new Vector2(drag.x, drag.y) / Screen.height);
		}

		if (m_shot_enabled && Time.realtimeSinceStartup >= m_window_end_time)
		{
			FailToKickBall();
		}
	}

	/// <summary>
	/// A flick shorter than m_min_flick_length is no kick and the window stays open.
	/// </summary>
	private void FlickBall(Vector2 flick)
	{
		if (flick.magnitude < m_min_flick_length)
		{
			return;
		}

		Vector3 aim_point;
		Vector3 velocity = CalculateKickVelocity(flick, out aim_point);
		bool on_target = m_goal_trigger.IsInsideMouth(aim_point);

		m_shot_enabled = false;
		HasKicked = true;
		ShotSpeedInMPH = velocity.magnitude * METRES_PER_SECOND_TO_MPH;
		m_ball.Kick(velocity);

		if (m_OnShootEvent != null)
		{
			m_OnShootEvent(on_target);
		}

		if (m_camera != null && m_camera_settings != null && m_camera_settings.m_postShotPositionHelper != null)
		{
			CameraDirectionGizmo helper = m_camera_settings.m_postShotPositionHelper;
			MoveCamera(helper.Position, helper.Rotation, m_camera.fieldOfView);
		}
	}

	/// <summary>
	/// The velocity that carries the ball from where it is through the aimed point on the goal
	/// plane, at the flick's speed, under gravity.
	/// </summary>
	private Vector3 CalculateKickVelocity(Vector2 flick, out Vector3 aim_point)
	{
		Vector3 ball_position = m_ball.m_transform_reference.position;
		Transform goal = m_goal_trigger.transform;
		Vector3 to_goal = goal.position - ball_position;
		to_goal.y = 0;
		// Across the goal, pointing to the shooter's right.
		Vector3 across = goal.right;
		if (Vector3.Dot(across, Vector3.Cross(Vector3.up, to_goal)) < 0)
		{
			across = -across;
		}
		aim_point = goal.position + across * (flick.x * m_aim_scale.x) + Vector3.up * (flick.y * m_aim_scale.y - m_aim_height_offset);

		float power = Mathf.Clamp01((flick.magnitude - m_min_flick_length) / (m_full_power_flick_length - m_min_flick_length));
		float speed = Mathf.Lerp(m_min_kick_speed, m_max_kick_speed, power) * Mathf.Lerp(m_min_skill_speed_factor, 1f, m_skill);

		Vector3 to_aim = aim_point - ball_position;
		float flight_time = to_aim.magnitude / speed;
		return to_aim / flight_time - Physics.gravity * (0.5f * flight_time);
	}

	/// <summary>
	/// Takes the camera to the shooting view: the ball position plus m_cameraOffset, looking at
	/// m_cameraTarget (or the goal), with m_init_fov.
	/// </summary>
	public void StartShootCameraTransition()
	{
		if (m_camera == null || m_camera_settings == null)
		{
			return;
		}
		Vector3 position = m_ball.m_transform_reference.position + m_camera_settings.m_cameraOffset;
		Vector3 target = m_camera_settings.m_cameraTarget != null ? m_camera_settings.m_cameraTarget.position : m_goal_trigger.transform.position;
		float fov = m_camera_settings.m_init_fov > 0 ? m_camera_settings.m_init_fov : m_camera.fieldOfView;
		MoveCamera(position, Quaternion.LookRotation(target - position), fov);
	}

	private void MoveCamera(Vector3 position, Quaternion rotation, float fov)
	{
		if (m_camera_move != null)
		{
			StopCoroutine(m_camera_move);
		}
		m_camera_move = StartCoroutine(MoveCameraOverTime(position, rotation, fov));
	}

	/// <summary>
	/// Counts real time, as the shot runs in slow motion. The curves shape the progress; without
	/// them it is linear.
	/// </summary>
	private IEnumerator MoveCameraOverTime(Vector3 position, Quaternion rotation, float fov)
	{
		Transform cam = m_camera.transform;
		Vector3 start_position = cam.position;
		Quaternion start_rotation = cam.rotation;
		float start_fov = m_camera.fieldOfView;
		float start_time = Time.realtimeSinceStartup;
		float progress = 0;
		while (progress < 1)
		{
			progress = m_camera_settings.m_follow_duration > 0 ? Mathf.Clamp01((Time.realtimeSinceStartup - start_time) / m_camera_settings.m_follow_duration) : 1;
			cam.position = Vector3.Lerp(start_position, position, Progress(m_camera_settings.m_follow_lerp_progression, progress));
			cam.rotation = Quaternion.Slerp(start_rotation, rotation, Progress(m_camera_settings.m_rotate_lerp_progression, progress));
			m_camera.fieldOfView = Mathf.Lerp(start_fov, fov, Progress(m_camera_settings.m_fov_lerp_progression, progress));
			yield return null;
		}
		m_camera_move = null;
	}

	private static float Progress(AnimationCurve curve, float t)
	{
		return curve != null ? curve.Evaluate(t) : t;
	}
}
