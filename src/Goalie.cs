using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Boomlagoon.JSON;

/// <summary>
/// The goalkeeper. It faces the field (forward) from its line. On a shot on target it predicts
/// where the ball crosses its line, weighs every enabled dive's save options for its flex skill
/// and plays the one that gets there in time; a dive that reaches the ball sends it away, and the
/// goal is saved. Dives come from the chance's goalie_data.
/// </summary>
public class Goalie : MonoBehaviour
{
	public enum FLEX_DIRECTION
	{
		HORIZONTAL,
		VERTICAL
	}

	[SerializeField] private List<GoalieAnimation> m_animations = new List<GoalieAnimation>();
	[SerializeField] private float m_flex_skill = 0.5f;
	[SerializeField] private float m_reaction_time = 0.1f;
	/// <summary>
	/// How far from the hands a ball still counts as reached, in metres.
	/// </summary>
	[SerializeField] private float m_reach_tolerance = 0.3f;
	[SerializeField] private string m_idle_clip = "idle";

	public static Goalie Instance { get; private set; }

	private MatchPlayerModel m_model;
	private Animation m_animation;
	private Texture2D m_kit_texture;
	private Color m_kit_colour = Color.black;

	private bool m_has_start;
	private Vector3 m_start_position;
	private Quaternion m_start_rotation = Quaternion.identity;

	private GoalieAnimSettingsBase m_save;
	private Quaternion m_dive_rotation;
	private float m_dive_timer;
	private bool m_dive_reaches_ball;
	private bool m_ball_saved;

	public bool HasModelLoaded
	{
		get { return m_model != null; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (FlickControlSystemTom.Instance != null)
		{
			FlickControlSystemTom.Instance.m_OnShootEvent -= OnGoalShot;
		}
	}

	/// <summary>
	/// Hooks the goalkeeper to the player's shot.
	/// </summary>
	public void MethodCacheOnGoalShot()
	{
		FlickControlSystemTom.Instance.m_OnShootEvent -= OnGoalShot;
		FlickControlSystemTom.Instance.m_OnShootEvent += OnGoalShot;
	}

	/// <summary>
	/// goalie_data: optional flex_skill, reaction_time, start_position, start_rotation, and dives
	/// (keys are GoalieAnimation's public field names without "m_", with save_options keyed by
	/// GoalieAnimSettingsBase's). An empty object keeps the dives the goalkeeper has.
	/// </summary>
	public void ImportData(JSONObject data)
	{
		if (data.Has("flex_skill"))
		{
			m_flex_skill = (float)data["flex_skill"].Number;
		}
		if (data.Has("reaction_time"))
		{
			m_reaction_time = (float)data["reaction_time"].Number;
		}
		if (data.Has("start_position"))
		{
			m_has_start = true;
			m_start_position = Helper.ToVector3(data["start_position"]);
			m_start_rotation = data.Has("start_rotation") ? Quaternion.Euler(Helper.ToVector3(data["start_rotation"])) : Quaternion.identity;
		}
		if (data.Has("dives"))
		{
			m_animations = new List<GoalieAnimation>();
			foreach (JSONValue dive_json in data["dives"].Array)
			{
				GoalieAnimation dive = new GoalieAnimation();
				ReadFields(dive, dive_json.Obj);
				dive.m_save_options = new List<GoalieAnimSettingsBase>();
				if (dive_json.Obj.Has("save_options"))
				{
					foreach (JSONValue option_json in dive_json.Obj["save_options"].Array)
					{
						GoalieAnimSettingsBase option = new GoalieAnimSettingsBase();
						ReadFields(option, option_json.Obj);
						option.Index = dive.m_save_options.Count;
						dive.m_save_options.Add(option);
					}
				}
				m_animations.Add(dive);
			}
		}
	}

	private void ReadFields(object target, JSONObject json)
	{
		foreach (FieldInfo field in target.GetType().GetFields())
		{
			string key = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
			if (!json.Has(key))
			{
				continue;
			}
			JSONValue value = json[key];
			Type type = field.FieldType;
			if (type == typeof(float))
			{
				field.SetValue(target, (float)value.Number);
			}
			else if (type == typeof(bool))
			{
				field.SetValue(target, value.Boolean);
			}
			else if (type == typeof(Vector3))
			{
				field.SetValue(target, Helper.ToVector3(value));
			}
			else if (type.IsEnum)
			{
				field.SetValue(target, Enum.Parse(type, value.Str));
			}
			else if (type == typeof(AnimationClip))
			{
				AnimationClip clip = m_animation != null ? m_animation.GetClip(value.Str) : null;
				field.SetValue(target, clip != null ? clip : new AnimationClip() { name = value.Str });
			}
		}
	}

	public void SetModelReference(MatchPlayerModel model)
	{
		m_model = model;
		m_model.transform.parent = transform;
		m_model.transform.localPosition = Vector3.zero;
		m_model.transform.localRotation = Quaternion.identity;
		m_animation = m_model.GetComponentInChildren<Animation>(true);
		m_model.SetKit(m_kit_texture, m_kit_colour);
	}

	public void SetupKit(Texture2D kit_texture, Color number_colour)
	{
		m_kit_texture = kit_texture;
		SetupKit(number_colour);
	}

	public void SetupKit(Color number_colour)
	{
		m_kit_colour = number_colour;
		if (m_model != null)
		{
			m_model.SetKit(m_kit_texture, m_kit_colour);
		}
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>
	/// Stands on its spot, ready, with no dive.
	/// </summary>
	public void SetIdle()
	{
		StopDive();
		if (m_has_start)
		{
			transform.position = m_start_position;
			transform.rotation = m_start_rotation;
		}
		if (m_animation != null && m_animation.GetClip(m_idle_clip) != null)
		{
			m_animation.Play(m_idle_clip);
		}
	}

	public void Reset()
	{
		SetIdle();
	}

	private void StopDive()
	{
		m_save = null;
		m_dive_timer = 0;
		m_dive_reaches_ball = false;
		m_ball_saved = false;
	}

	private void OnGoalShot(bool on_target)
	{
		StopDive();
		if (!on_target || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (!m_has_start)
		{
			m_has_start = true;
			m_start_position = transform.position;
			m_start_rotation = transform.rotation;
		}

		SoccerBall ball = FlickControlSystemTom.Ball;
		Vector3 ball_position = ball.m_transform_reference.position;
		Vector3 velocity = ball.CachedRigidBody.velocity;
		Vector3 normal = transform.forward;
		float closing_speed = -Vector3.Dot(velocity, normal);
		if (closing_speed <= 0)
		{
			return;
		}
		float ball_time = Vector3.Dot(ball_position - transform.position, normal) / closing_speed;
		Vector3 offset = ball_position + velocity * ball_time + Physics.gravity * (0.5f * ball_time * ball_time) - transform.position;
		float approach_angle = Mathf.Atan2(Mathf.Abs(Vector3.Dot(velocity, transform.right)), closing_speed) * Mathf.Rad2Deg;

		ChooseDive(Vector3.Dot(offset, transform.right), offset.y, ball_time, approach_angle);
	}

	/// <summary>
	/// Best first: a dive that reaches the ball, then a low-priority one that does; failing both,
	/// the closest dive that need not be in range (it dives but misses).
	/// </summary>
	private void ChooseDive(float lateral, float height, float ball_time, float approach_angle)
	{
		GoalieAnimation best_dive = null;
		GoalieAnimSettingsBase best = null;
		int best_rank = int.MaxValue;
		foreach (GoalieAnimation dive in m_animations)
		{
			if (dive.is_disabled || !IsAngleAllowed(dive, approach_angle) || dive.m_save_options == null)
			{
				continue;
			}
			foreach (GoalieAnimSettingsBase option in dive.m_save_options)
			{
				EvaluateOption(dive, option, lateral, height, ball_time);
				int rank = option.m_in_range ? (option.m_low_priority_dive ? 1 : 0) : (option.m_must_be_in_range ? -1 : 2);
				if (rank >= 0 && (rank < best_rank || (rank == best_rank && option.InRangeValue < best.InRangeValue)))
				{
					best_dive = dive;
					best = option;
					best_rank = rank;
					// Kept while the other options are weighed.
					option.CachedSaveVariables();
				}
			}
		}
		if (best == null)
		{
			return;
		}

		best.RestoreCachedVariables();
		m_save = best;
		m_dive_rotation = transform.rotation;
		m_dive_reaches_ball = best.m_in_range;
		if (m_animation != null)
		{
			AnimationClip clip = best.DivingRight ? best_dive.m_animation_right : best_dive.m_animation_left;
			if (clip != null)
			{
				m_animation.CrossFade(clip.name, best_dive.m_anim_crossfade_time);
			}
		}
	}

	private static bool IsAngleAllowed(GoalieAnimation dive, float angle)
	{
		bool inside = angle >= dive.m_min_angle && angle <= dive.m_max_angle;
		switch (dive.m_ball_approach_angle_offset_restrictions)
		{
			case GK_ANIM_ANGLE_RESTRICTION_TYPE.INSIDE_RANGE:
				return inside;
			case GK_ANIM_ANGLE_RESTRICTION_TYPE.OUTSIDE_RANGE:
				return !inside;
			default:
				return true;
		}
	}

	/// <summary>
	/// The option's offset (x across, mirrored for a dive to the left) plus its horizontal flex must
	/// come within m_reach_tolerance of the ball, its band (plus vertical flex) must hold the ball's
	/// height, and the dive must end before the ball arrives.
	/// </summary>
	private void EvaluateOption(GoalieAnimation dive, GoalieAnimSettingsBase option, float lateral, float height, float ball_time)
	{
		option.ResetValues();
		option.PrecalculateVariables(dive, m_flex_skill);
		option.DivingRight = lateral >= 0;
		float needed = Mathf.Abs(lateral);
		option.MovementMagnitudeUsed = new Vector2(-option.m_movement_offset_z, needed).magnitude;
		float lateral_miss = Mathf.Abs(needed - (option.m_movement_offset_x + option.HorizontalFlex));

		float band_top = option.m_target_band_top_y;
		float band_bottom = band_top - option.m_target_band_height;
		Vector2 vertical_flex = option.MinMaxVerticalFlexOffsets;
		option.VerticalFlex = height > band_top ? Mathf.Min(height - band_top, vertical_flex.y)
			: (height < band_bottom ? Mathf.Max(height - band_bottom, vertical_flex.x) : 0);
		float vertical_miss = height > band_top ? height - band_top - option.VerticalFlex
			: (height < band_bottom ? band_bottom - height + option.VerticalFlex : 0);

		option.InRangeValue = new Vector2(lateral_miss, vertical_miss).magnitude;
		option.ShuffleSpeedFactor = option.m_shuffle_speed_factor;
		option.TotalTimeToExecute = option.m_time_to_execute / dive.GetAnimSpeed(m_flex_skill);
		option.DiveStartPosition = transform.position;
		option.DiveRotationAngle = Mathf.Atan2(needed, Mathf.Max(height, 0.5f)) * Mathf.Rad2Deg;
		option.m_in_range = option.InRangeValue <= m_reach_tolerance && m_reaction_time + option.TotalTimeToExecute <= ball_time;
	}

	/// <summary>
	/// The dive moves the goalkeeper by its offset over the dive time, leaning toward the ball.
	/// </summary>
	private void Update()
	{
		if (m_save == null)
		{
			return;
		}
		m_dive_timer += Time.deltaTime;
		float progress = m_save.TotalTimeToExecute > 0 ? Mathf.Clamp01((m_dive_timer - m_reaction_time) / m_save.TotalTimeToExecute) : 1;
		float side = m_save.DivingRight ? 1 : -1;
		Vector3 movement = m_dive_rotation * new Vector3(side * (m_save.m_movement_offset_x + m_save.HorizontalFlex), 0, m_save.m_movement_offset_z);
		transform.position = m_save.DiveStartPosition + movement * progress;
		transform.rotation = m_dive_rotation * Quaternion.Euler(0, 0, -side * m_save.DiveRotationAngle * progress);

		if (m_dive_reaches_ball && !m_ball_saved)
		{
			TrySave();
		}
	}

	/// <summary>
	/// Saves when the ball reaches the dive's line this frame.
	/// </summary>
	private void TrySave()
	{
		SoccerBall ball = FlickControlSystemTom.Ball;
		Vector3 velocity = ball.CachedRigidBody.velocity;
		Vector3 normal = m_dive_rotation * Vector3.forward;
		float distance = Vector3.Dot(ball.m_transform_reference.position - m_save.DiveStartPosition, normal);
		if (distance > -Vector3.Dot(velocity, normal) * Time.deltaTime)
		{
			return;
		}
		m_ball_saved = true;
		if (m_save.m_ball_catch)
		{
			ball.Deflect(Vector3.zero, true);
		}
		else if (m_save.m_deflection_type == DEFLECTION_TYPE.REFLECT)
		{
			ball.Deflect(Vector3.Reflect(velocity, normal).normalized * m_save.m_relative_ball_deflection_force.magnitude, false);
		}
		else
		{
			Vector3 force = m_save.m_relative_ball_deflection_force;
			if (!m_save.DivingRight)
			{
				force.x = -force.x;
			}
			ball.Deflect(m_dive_rotation * force, false);
		}
	}

	/// <summary>
	/// The flex range of a dive at a time into it: zero until m_flex_offset_start_time, growing to
	/// the full range at m_flex_offset_peak_time and back to zero at m_flex_offset_end_time. The full
	/// range goes from the base range (the m_base_* limits when m_custom_base_* is set, else none)
	/// toward the flexibility range as the skill (0..1) rises.
	/// </summary>
	public static Vector2 GetMinMaxDiveFlexOffset(GoalieAnimation anim, float time, float flexSkill, FLEX_DIRECTION direction)
	{
		bool horizontal = direction == FLEX_DIRECTION.HORIZONTAL;
		Vector2 range = horizontal ? new Vector2(anim.m_horizontal_flexibility_range_min, anim.m_horizontal_flexibility_range_max)
			: new Vector2(anim.m_vertical_flexibility_range_min, anim.m_vertical_flexibility_range_max);
		Vector2 base_range = Vector2.zero;
		if (horizontal && anim.m_custom_base_horizontal_flex_limits)
		{
			base_range = new Vector2(anim.m_base_horizontal_flexibility_range_min, anim.m_base_horizontal_flexibility_range_max);
		}
		else if (!horizontal && anim.m_custom_base_vertical_flex_limits)
		{
			base_range = new Vector2(anim.m_base_vertical_flexibility_range_min, anim.m_base_vertical_flexibility_range_max);
		}
		Vector2 full_range = Vector2.Lerp(base_range, range, flexSkill);

		float progress = 0;
		if (time > anim.m_flex_offset_start_time && time < anim.m_flex_offset_end_time)
		{
			progress = time < anim.m_flex_offset_peak_time
				? (time - anim.m_flex_offset_start_time) / (anim.m_flex_offset_peak_time - anim.m_flex_offset_start_time)
				: (anim.m_flex_offset_end_time - time) / (anim.m_flex_offset_end_time - anim.m_flex_offset_peak_time);
		}
		return full_range * progress;
	}
}
