using UnityEngine;

/// <summary>
/// Switches between the human player's head camera and the stadium camera, which renders
/// whenever the player camera is off.
/// </summary>
public static class CameraManager
{
	private static Camera s_player_camera;

	public static CameraType CurrentCamera { get; private set; } = CameraType.StadiumCam;

	public static void SetPlayerCameraReference(Camera playerCamera)
	{
		if (s_player_camera != null && s_player_camera != playerCamera)
		{
			s_player_camera.enabled = false;
		}
		s_player_camera = playerCamera;
		s_player_camera.enabled = CurrentCamera == CameraType.FirstPersonPlayer;
	}

	public static void SwitchCamera(CameraType cameraType)
	{
		CurrentCamera = cameraType;
		if (s_player_camera != null)
		{
			s_player_camera.enabled = cameraType == CameraType.FirstPersonPlayer;
		}
	}
}
