using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// A player in a match chance: runs his recorded path in game time, carries the head camera that
/// the human player sees through, and reacts to the chance's result.
/// </summary>
public class MatchPlayer : MonoBehaviour
{
	const string DEFAULT_RUN_CLIP = "run";
	const string IDLE_CLIP = "idle";
	const string GOAL_SCORED_CLIP = "celebrate";
	const string GOAL_CONCEDED_CLIP = "dejected";
	const string GOAL_MISSED_CLIP = "missed";
	static readonly Vector3 HEAD_CAMERA_POSITION = new Vector3(0f, 1.7f, 0.1f);
	static readonly Vector3 BODY_COLLIDER_SIZE = new Vector3(0.6f, 1.8f, 0.4f);

	[SerializeField] private MatchPlayerModel m_model;
	[SerializeField] private Camera m_head_camera;
	[SerializeField] private BoxCollider m_collider;

	private readonly List<BallPathFrameData> m_path = new List<BallPathFrameData>();
	private Vector3 m_start_position;
	private Quaternion m_start_rotation = Quaternion.identity;
	private string m_run_clip = DEFAULT_RUN_CLIP;
	private float m_path_time;

	public GameObject GameObject => gameObject;
	public Camera HeadCamera => m_head_camera;
	public MatchPlayerModel Model => m_model;
	public bool IsHumanPlayer { get; private set; }
	public bool IsPlayingPath { get; private set; }
	public PLAYER_VISIBILITY Visibility { get; private set; }

	/// <summary>
	/// Dresses the model in the kit and gives the player his body collider and head camera.
	/// </summary>
	public void Setup(MatchPlayerModel model, Texture2D kitTexture, Color numberColour)
	{
		m_model = model;
		m_model.transform.SetParent(transform, false);
		m_model.SetKit(kitTexture, numberColour);

		m_collider = gameObject.AddComponent<BoxCollider>();
		m_collider.center = new Vector3(0f, BODY_COLLIDER_SIZE.y / 2f, 0f);
		m_collider.size = BODY_COLLIDER_SIZE;

		GameObject head = new GameObject("HeadCamera");
		head.transform.SetParent(transform, false);
		m_head_camera = head.AddComponent<Camera>();
		m_head_camera.enabled = false;
		ResetHeadCamera();
	}

	/// <summary>
	/// The player's recorded run: start_position, start_rotation (euler), optional run_clip and
	/// path, a list of {time, position} in game seconds from the chance's start.
	/// </summary>
	public void ImportPath(JSONObject json)
	{
		m_start_position = Helper.ToVector3(json["start_position"]);
		m_start_rotation = Quaternion.Euler(Helper.ToVector3(json["start_rotation"]));
		m_run_clip = json.Has("run_clip") ? json["run_clip"].Str : DEFAULT_RUN_CLIP;
		m_path.Clear();
		foreach (JSONValue frame in json["path"].Array)
		{
			BallPathFrameData data = new BallPathFrameData();
			data.ImportJSON(frame.Obj);
			m_path.Add(data);
		}
	}

	public void SetStartState(bool active)
	{
		IsPlayingPath = false;
		m_path_time = 0f;
		transform.position = m_start_position;
		transform.rotation = m_start_rotation;
		gameObject.SetActive(active);
	}

	public void SetToFirstAnimFrame()
	{
		m_model.SampleClipStart(m_run_clip);
	}

	public void PlayPath()
	{
		m_path_time = 0f;
		IsPlayingPath = m_path.Count > 0;
		m_model.PlayClip(IsPlayingPath ? m_run_clip : IDLE_CLIP, false);
	}

	private void Update()
	{
		if (!IsPlayingPath)
		{
			return;
		}
		m_path_time += Time.deltaTime;
		Vector3 position = GetPathPositionAtTime(m_path_time);
		Vector3 step = position - transform.position;
		step.y = 0f;
		if (step.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.LookRotation(step);
		}
		transform.position = position;
		if (m_path_time >= m_path[m_path.Count - 1].m_time)
		{
			IsPlayingPath = false;
			m_model.PlayClip(IDLE_CLIP, true);
		}
	}

	/// <summary>
	/// Linear between the recorded frames; the first or last position outside them.
	/// </summary>
	private Vector3 GetPathPositionAtTime(float time)
	{
		int next = m_path.FindIndex(frame => frame.m_time > time);
		if (next <= 0)
		{
			return next == 0 ? m_path[0].m_position : m_path[m_path.Count - 1].m_position;
		}
		BallPathFrameData from = m_path[next - 1];
		BallPathFrameData to = m_path[next];
		return Vector3.Lerp(from.m_position, to.m_position, (time - from.m_time) / (to.m_time - from.m_time));
	}

	public void SetColliders(bool enabled)
	{
		m_collider.enabled = enabled;
	}

	public void SetPlayerVisiblity(PLAYER_VISIBILITY visibility)
	{
		Visibility = visibility;
		m_model.SetVisibility(visibility != PLAYER_VISIBILITY.NONE, visibility == PLAYER_VISIBILITY.ALL);
	}

	public void ResetHeadCamera()
	{
		m_head_camera.transform.localPosition = HEAD_CAMERA_POSITION;
		m_head_camera.transform.localRotation = Quaternion.identity;
		m_head_camera.fieldOfView = MatchChanceManager.PLAYER_CAMERA_FOV;
		m_head_camera.nearClipPlane = MatchChanceManager.PLAYER_CAMERA_NEAR_PLANE_DISTANCE;
	}

	/// <summary>
	/// A player who stops being the human player is drawn whole again and his camera goes off.
	/// </summary>
	public void SetAsHumanPlayer(bool isHuman)
	{
		IsHumanPlayer = isHuman;
		if (!isHuman)
		{
			m_head_camera.enabled = false;
			SetPlayerVisiblity(PLAYER_VISIBILITY.ALL);
		}
	}

	public void StartGoalScoredReaction(Vector3 lookTarget)
	{
		StartReaction(GOAL_SCORED_CLIP, lookTarget);
	}

	public void StartGoalConcededReaction()
	{
		StartReaction(GOAL_CONCEDED_CLIP, Vector3.zero);
	}

	public void StartGoalMissedReaction(Vector3 lookTarget)
	{
		StartReaction(GOAL_MISSED_CLIP, lookTarget);
	}

	/// <summary>
	/// The player stops his run and plays the reaction, turned toward the target unless it is zero.
	/// </summary>
	private void StartReaction(string clipName, Vector3 lookTarget)
	{
		IsPlayingPath = false;
		if (lookTarget != Vector3.zero)
		{
			Vector3 direction = lookTarget - transform.position;
			direction.y = 0f;
			if (direction != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(direction);
			}
		}
		m_model.PlayClip(clipName, true);
	}
}
