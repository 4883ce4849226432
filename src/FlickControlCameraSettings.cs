using System;
using UnityEngine;

/// <summary>
/// Holds settings per camera for interpolating the camera to an offset position "behind" the 
/// active ball position.  Intended to be used when the ball shot is being screwed with
/// </summary>
[Serializable]
public class FlickControlCameraSettings
{
    /// <summary>
    /// Per-camera serializable data edited in the inspector. No values are validated here.
    /// </summary>
    public AnimationCurve m_follow_lerp_progression = null;
    public AnimationCurve m_rotate_lerp_progression = null;
    public AnimationCurve m_fov_lerp_progression = null;
    public float m_follow_duration = 1.0f;
    public float m_minFollowDistance = 0.3f;
    public CameraDirectionGizmo m_postShotPositionHelper = null;
    public float m_init_fov = 0;
    public Transform m_cameraTarget = null;
    public string name;
    public Vector3 m_cameraOffset;
    public MonoBehaviour m_depthOfField = null;
    public bool m_isVerticalPositionDropped = false;
}
