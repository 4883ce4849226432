/*
 * Holds the serializable data for goalkeeper save animations. GoalieAnimation describes one save:
 * its left and right clips, flex timing points, flexibility ranges, backline and approach-angle
 * restrictions, a speed range and a list of GoalieAnimSettingsBase options. Each option combines
 * authored offsets with runtime values. PrecalculateVariables derives movement vectors and flex
 * offsets from the animation and the goalie's flex skill. HorizontalFlex is computed lazily from
 * those values and the movement magnitude in use, and ResetValues clears that cache.
 * CachedSaveVariables and RestoreCachedVariables snapshot seven runtime fields and later roll them
 * back.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

[Serializable]
public class GoalieAnimSettingsBase
{
    //Initializing values
    public bool m_ball_catch;						//Does the Goalie use his hands to stop the ball?
    public float m_shuffle_speed_factor = 1.0f;
    public float m_movement_offset_x = 1f;
    public float m_movement_offset_z;
    public float m_target_band_top_y = 1;
    public float m_target_band_height = 1;
    public float m_time_to_execute = 0.5f;

    // Backline collision dive restrictions
    public bool m_must_be_in_range;

    public DEFLECTION_TYPE m_deflection_type;
    public Vector3 m_relative_ball_deflection_force;
    public bool m_low_priority_dive;

    [HideInInspector]
    public bool m_in_range = true;

    public virtual GOAIE_ANIM_SETTING_TYPE Type
    {
        get
        {
            return GOAIE_ANIM_SETTING_TYPE.DIVE;
        }
    }

    /// <summary>
    /// Planar length of the authored offset; x of 3 and z of 4 give 5.
    /// </summary>
    public float MovementOffsetMagnitude
    {
        get
        {
            return Mathf.Sqrt(m_movement_offset_x * m_movement_offset_x + m_movement_offset_z * m_movement_offset_z);
        }
    }

    public float InRangeValue { get; set; }

    public bool DivingRight { get; set; }

    public int Index { get; set; }

    public float VerticalFlex { get; set; }

    // Backing fields with cached copies for save/restore.
    private Vector3 m_diveStartPosition, m_cachedDiveStartPosition;
    private float m_diveRotationAngle, m_cachedDiveRotationAngle;
    private float m_shuffleSpeedFactor, m_cachedShuffleSpeedFactor;
    private float m_totalTimeToExecute, m_cachedTotalTimeToExecute;
    private float m_movementMagnitudeUsed, m_cachedMovementMagnitudeUsed;
    private float m_horizontalFlexUsed, m_cachedHorizontalFlexUsed;
    private bool m_calculatedHorizontalFlex, m_cachedCalculatedHorizontalFlex;

    public Vector3 DiveStartPosition { get { return m_diveStartPosition; } set { m_diveStartPosition = value; } }
    public float DiveRotationAngle { get { return m_diveRotationAngle; } set { m_diveRotationAngle = value; } }
    public float ShuffleSpeedFactor { get { return m_shuffleSpeedFactor; } set { m_shuffleSpeedFactor = value; } }
    public float TotalTimeToExecute { get { return m_totalTimeToExecute; } set { m_totalTimeToExecute = value; } }
    public float MovementMagnitudeUsed { get { return m_movementMagnitudeUsed; } set { m_movementMagnitudeUsed = value; } }
    /// <summary>
    /// Computed on first read and then cached until ResetValues. MovementMagnitudeUsed and the
    /// values from PrecalculateVariables must be set before that first read.
    /// </summary>
    public float HorizontalFlex
    {
        get
        {
            if (!m_calculatedHorizontalFlex)
            {
                CalculateHorizontalFlex();
            }
            return m_horizontalFlexUsed;
        }
    }

    /// <summary>
    /// The snapshot includes the cached flex and its flag, so a restore also brings back whether
    /// HorizontalFlex needs recomputing.
    /// </summary>
    public void CachedSaveVariables()
    {
        m_cachedDiveStartPosition = m_diveStartPosition;
        m_cachedDiveRotationAngle = m_diveRotationAngle;
        m_cachedShuffleSpeedFactor = m_shuffleSpeedFactor;
        m_cachedTotalTimeToExecute = m_totalTimeToExecute;
        m_cachedMovementMagnitudeUsed = m_movementMagnitudeUsed;
        m_cachedCalculatedHorizontalFlex = m_calculatedHorizontalFlex;
        m_cachedHorizontalFlexUsed = m_horizontalFlexUsed;
    }

    public void RestoreCachedVariables()
    {
        m_diveStartPosition = m_cachedDiveStartPosition;
        m_diveRotationAngle = m_cachedDiveRotationAngle;
        m_shuffleSpeedFactor = m_cachedShuffleSpeedFactor;
        m_totalTimeToExecute = m_cachedTotalTimeToExecute;
        m_movementMagnitudeUsed = m_cachedMovementMagnitudeUsed;
        m_calculatedHorizontalFlex = m_cachedCalculatedHorizontalFlex;
        m_horizontalFlexUsed = m_cachedHorizontalFlexUsed;
    }

    private void CalculateHorizontalFlex()
    {
        // Equal magnitudes would divide by zero, so the flex is zero in that case.
        if (MinFlexMovementMagnitude != MaxFlexMovementMagnitude)
        {
            // Normalizes the used magnitude between the min and max flex magnitudes, maps it onto
            // the horizontal offset range, and scales it. Min 1, max 3 and used 2 give 0.5;
            // offsets of (-0.2, 0.4) turn that into 0.1; a factor of 2 gives 0.2. Mathf.Lerp
            // clamps, so magnitudes outside the range use the nearer offset.
            m_horizontalFlexUsed = (MovementMagnitudeUsed - MinFlexMovementMagnitude) / (MaxFlexMovementMagnitude - MinFlexMovementMagnitude);
            m_horizontalFlexUsed = Mathf.Lerp(MinMaxHorizontalFlexOffsets.x, MinMaxHorizontalFlexOffsets.y, m_horizontalFlexUsed);
            m_horizontalFlexUsed *= FlexProgressionFactor;
        }
        else
        {
            m_horizontalFlexUsed = 0;
        }
        m_calculatedHorizontalFlex = true;
    }

    /// <summary>
    /// Clears the horizontal flex cache so the next HorizontalFlex read recomputes it, and zeroes
    /// VerticalFlex.
    /// </summary>
    public void ResetValues()
    {
        m_calculatedHorizontalFlex = false;
        VerticalFlex = 0;
    }


    public Vector2 MovementVector { get; set; }

    public float MovementMagnitude { get; set; }

    public Vector2 MinMaxHorizontalFlexOffsets { get; set; }

    public Vector2 MinMaxVerticalFlexOffsets { get; set; }

    public Vector2 MinFlexMovementVector { get; set; }

    public Vector2 MaxFlexMovementVector { get; set; }

    public float MinFlexMovementMagnitude { get; set; }

    public float MaxFlexMovementMagnitude { get; set; }

    public float FlexProgressionFactor { get; set; }

    public void PrecalculateVariables(GoalieAnimation goalie_anim, float currentGoalieFlexSkill)
    {
        // Offsets map to (-z, x), so the movement vector is the authored offset rotated in the
        // plane; the flex vectors below shift only its second component.
        MovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x);
        MovementMagnitude = MovementVector.magnitude;
        // Both offset ranges are looked up at the moment the save executes, which is the
        // animation's start offset plus this option's execution time.
        MinMaxHorizontalFlexOffsets = Goalie.GetMinMaxDiveFlexOffset(goalie_anim, goalie_anim.m_start_time_offset+ m_time_to_execute, currentGoalieFlexSkill, Goalie.FLEX_DIRECTION.HORIZONTAL);
        MinMaxVerticalFlexOffsets = Goalie.GetMinMaxDiveFlexOffset(goalie_anim, goalie_anim.m_start_time_offset+ m_time_to_execute, currentGoalieFlexSkill, Goalie.FLEX_DIRECTION.VERTICAL);
        MinFlexMovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x + MinMaxHorizontalFlexOffsets.x);
        MaxFlexMovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x + MinMaxHorizontalFlexOffsets.y);
        MinFlexMovementMagnitude = MinFlexMovementVector.magnitude;
        MaxFlexMovementMagnitude = MaxFlexMovementVector.magnitude;
        // Scales flex by timing. With T as the execution moment, T before the peak gives peak / T,
        // and otherwise (end - peak) / (end - T). Peak 0.4 and T 0.2 give 2; end 1, peak 0.4 and T
        // 0.7 also give 2.
        FlexProgressionFactor = (goalie_anim.m_start_time_offset + m_time_to_execute) < goalie_anim.m_flex_offset_peak_time ? 
                                (goalie_anim.m_flex_offset_peak_time / (goalie_anim.m_start_time_offset + m_time_to_execute)) : 
                                ((goalie_anim.m_flex_offset_end_time - goalie_anim.m_flex_offset_peak_time) / 
                                (goalie_anim.m_flex_offset_end_time - (goalie_anim.m_start_time_offset + m_time_to_execute)));
    }
}

/**
 * Animation for the goalkeeper
 */
[Serializable]
public class GoalieAnimation
{
    public AnimationClip m_animation_left;
    public AnimationClip m_animation_right;
    public bool m_dynamic_get_up_anims;
    public GOALIE_CATCH_HAND m_catch_hand;
    public float m_anim_crossfade_time = 0.5f;

    public float m_flex_offset_start_time;
    public float m_flex_offset_peak_time;
    public float m_flex_offset_end_time;

    public float m_horizontal_flexibility_range_min;
    public float m_horizontal_flexibility_range_max;
    public float m_vertical_flexibility_range_max;
    public float m_vertical_flexibility_range_min;
    public bool m_custom_base_horizontal_flex_limits;
    public bool m_custom_base_vertical_flex_limits;
    public float m_base_horizontal_flexibility_range_min;
    public float m_base_horizontal_flexibility_range_max;
    public float m_base_vertical_flexibility_range_max;
    public float m_base_vertical_flexibility_range_min;

    // Backline collision dive restrictions
    public bool m_check_for_backline_collisions;
    public Vector2 m_backline_end_point;

    public float m_start_time_offset;

    public GK_ANIM_ANGLE_RESTRICTION_TYPE m_ball_approach_angle_offset_restrictions;
    public float m_max_angle;
    public float m_min_angle;
    public float m_min_anim_speed = 1.0f;
    public float m_max_anim_speed = 1.0f;

    /// <summary>
    /// Save options for this animation, each with its own offsets and execution time.
    /// </summary>
    public List<GoalieAnimSettingsBase> m_save_options;

    public bool is_disabled;

    /// <summary>
    /// Skill progress picks a speed between the min and max, clamped to that range; 0.5 with speeds
    /// of 1 and 1.5 gives 1.25.
    /// </summary>
    public float GetAnimSpeed(float skill_progress)
    {
        return Mathf.Lerp(m_min_anim_speed, m_max_anim_speed, skill_progress);
    }
}
