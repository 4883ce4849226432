using UnityEngine;

/// <summary>
/// Marks a place and a view direction for a camera (FlickControlCameraSettings.m_postShotPositionHelper:
/// where the shot camera settles after the kick).
/// </summary>
public class CameraDirectionGizmo : MonoBehaviour
{
	public Vector3 Position
	{
		get { return transform.position; }
	}

	public Quaternion Rotation
	{
		get { return transform.rotation; }
	}
}
