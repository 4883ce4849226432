/*
 * Gives a keyboard-driven debug camera that can override the normal view. Start creates a hidden
 * child camera. Each Update first reads the number keys, which pick a mode through SwitchCamera,
 * and then places the camera for that mode. The three overall modes set a fixed pose every frame.
 * The custom mode moves and turns a pose kept in fields, so it survives switching away and back.
 * Key 0 hides the camera and stops all positioning.
 */
using UnityEngine;

public class DebugModeManager : MonoBehaviour {
	
	enum DEBUG_CAM_TARGET{
		NONE,
		BALL,
		BALL2,
		BALL3,
		OVERALL,
		OVERALL2,
		OVERALL3,
		CUSTOM
	}
	
	/// <summary>
	/// Starts at NONE, the first enum value, so Update places nothing until a number key is
	/// pressed.
	/// </summary>
	DEBUG_CAM_TARGET m_debug_cam_mode;
	
	Camera m_debug_camera;
	/// <summary>
	/// The custom pose is kept here rather than read back from the camera, so it persists across
	/// mode switches; a yaw of 90 faces world +X.
	/// </summary>
	Vector3 m_custom_cam_position = new Vector3(0, 2, 0);
	Vector3 m_custom_cam_rotation = new Vector3(0, 90, 0);
	/// <summary>
	/// Both speeds are applied once per frame and not scaled by deltaTime, so 0.2 units and 1
	/// degree per frame make motion faster at higher frame rates.
	/// </summary>
	float m_custom_cam_move_speed = 0.2f;
	float m_custom_cam_rotation_speed = 1f;
	
	void Start () {
		
		// The camera is parented to this object, so it is destroyed with the manager.
		GameObject debug_cam = new GameObject("DEBUG_CAM");
		debug_cam.transform.parent = transform;
		m_debug_camera = debug_cam.AddComponent<Camera>();

        // Raises the far clip plane to 100000 units so distant geometry stays visible from the
        // far-off debug positions.
        m_debug_camera.farClipPlane = 100000;

		// Hidden until a mode key activates it.
		m_debug_camera.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the mode and then sets the camera's active state; a non-empty label is written
	/// through the error log so it appears in the console.
	/// </summary>
	void SwitchCamera(string camID, DEBUG_CAM_TARGET camTarget, bool isCamActive = true)
	{
		if( camID != string.Empty )
		{
			Debug.LogError(camID);
		}

		m_debug_cam_mode = camTarget;
		
		m_debug_camera.gameObject.SetActive(isCamActive);
	}
	void Update () {
		
		// Keys are checked in sequence, so if several are pressed in the same frame the last one
		// wins; key 0 is checked last and overrides the others.
		if( Input.GetKeyDown(KeyCode.Alpha1) )
		{
	
			SwitchCamera("Debug Ball Cam", DEBUG_CAM_TARGET.BALL);
		}
		
		if( Input.GetKeyDown(KeyCode.Alpha2) )
		{

			SwitchCamera("Debug Ball Cam 2", DEBUG_CAM_TARGET.BALL2);
		}
		
		if( Input.GetKeyDown(KeyCode.Alpha3) )
		{
	
			SwitchCamera("Debug Overall Cam", DEBUG_CAM_TARGET.OVERALL);
		}
		
		if( Input.GetKeyDown(KeyCode.Alpha4) )
		{

			SwitchCamera("Debug Overall Cam 2", DEBUG_CAM_TARGET.OVERALL2);
		}

		if( Input.GetKeyDown(KeyCode.Alpha5) )
		{

			SwitchCamera("Debug Overall Cam 2", DEBUG_CAM_TARGET.OVERALL3);
		}

		if( Input.GetKeyDown(KeyCode.Alpha6) )
		{

			SwitchCamera("Debug Overall CUSTOM", DEBUG_CAM_TARGET.CUSTOM);
		}
		
		if( Input.GetKeyDown(KeyCode.Alpha0) )
		{
			
			// Passing false hides the camera, and the NONE mode makes the block below skip all
			// positioning.
			SwitchCamera("Debug Cam OFF", DEBUG_CAM_TARGET.NONE, false);
		}
		
		if(  m_debug_cam_mode  != DEBUG_CAM_TARGET.NONE ) {
			
			// The three overall views share position (52, 5, 0) and a 10 degree pitch, and differ
			// only in yaw: -90, -130 and -50. The pose is reapplied every frame, so any outside
			// movement is undone.
			if(    m_debug_cam_mode == DEBUG_CAM_TARGET.OVERALL  )
			{
				m_debug_camera.transform.position = new Vector3(52, 5, 0);
				m_debug_camera.transform.rotation = Quaternion.Euler(10, -90, 0);
			}

			else if(    m_debug_cam_mode == DEBUG_CAM_TARGET.OVERALL2  )
			{
				m_debug_camera.transform.position = new Vector3(52, 5, 0);
				m_debug_camera.transform.rotation = Quaternion.Euler(10, -130, 0);
			}

			else if(    m_debug_cam_mode == DEBUG_CAM_TARGET.OVERALL3  )
			{
				m_debug_camera.transform.position = new Vector3(52, 5, 0);
				m_debug_camera.transform.rotation = Quaternion.Euler(10, -50, 0);
			}

			else if(    m_debug_cam_mode == DEBUG_CAM_TARGET.CUSTOM  )
			{
				bool has_cam_position_changed = false;

				if( Input.GetKey(KeyCode.W) )
				{
					// Moves along the current facing; from the start pose (0, 90, 0), forward is
					// +X, so one frame of W takes the position from (0, 2, 0) to (0.2, 2, 0).
					m_custom_cam_position+= Quaternion.Euler(m_custom_cam_rotation) * Vector3.forward * m_custom_cam_move_speed;
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.S) )
				{
					m_custom_cam_position-= Quaternion.Euler(m_custom_cam_rotation) * Vector3.forward * m_custom_cam_move_speed;
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.A) )
				{
					m_custom_cam_position+= Quaternion.Euler(m_custom_cam_rotation) * Vector3.left * m_custom_cam_move_speed;
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.D) )
				{
					m_custom_cam_position+= Quaternion.Euler(m_custom_cam_rotation) * Vector3.right * m_custom_cam_move_speed;
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.UpArrow) )
				{
					// The arrow keys change pitch (up and down) or yaw (left and right) by the
					// rotation speed each frame, with no clamp on either angle.
					m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x + m_custom_cam_rotation_speed, m_custom_cam_rotation.y, m_custom_cam_rotation.z);
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.DownArrow) )
				{
					m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x - m_custom_cam_rotation_speed, m_custom_cam_rotation.y, m_custom_cam_rotation.z);
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.LeftArrow) )
				{
					m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x, m_custom_cam_rotation.y - m_custom_cam_rotation_speed, m_custom_cam_rotation.z);
					has_cam_position_changed = true;
				}

				if( Input.GetKey(KeyCode.RightArrow) )
				{
					m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x, m_custom_cam_rotation.y + m_custom_cam_rotation_speed, m_custom_cam_rotation.z);
					has_cam_position_changed = true;
				}

				// The pose is applied after every key has been read, so moving and turning in the
				// same frame take effect together.
				m_debug_camera.transform.position = m_custom_cam_position;
				m_debug_camera.transform.rotation = Quaternion.Euler(m_custom_cam_rotation);
			}
		}
	}
    

}
