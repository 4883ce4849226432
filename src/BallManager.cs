/*
 * Replays an authored ball path for one match chance and drives the slow-motion shooting window
 * around it. ImportData fills the start pose, kick states, position frames, physics states and
 * window timings from JSON, and Play resets the ball and timers. Update then fires each kick after
 * its delay and pins the ball to interpolated frame positions until the player kicks. It also
 * steps the window phases BEFORE, LEAD_IN, SHOOTING_WINDOW_ACTIVE and AFTER, ramping the global
 * time scale down and back to 1. The chance ends once the total timer passes the maximum duration,
 * and other code reaches the component through the static Instance set in Awake.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

[ExecuteInEditMode]
public class BallManager : MonoBehaviour
{
    /// <summary>
    /// Length of the shooting window in scaled game seconds. CalculateShootWindowTimings divides it
    /// by the real-time duration to get the slow-motion scale, so the default 2 real seconds gives
    /// a scale of 0.01.
    /// </summary>
    public const float SHOOT_WINDOW_DURATION_GAME_TIME = 0.02f;
    public static Vector3? m_shooting_window_position = null;
    public Action<float> ShootingWindowEnteredEvent;
    public Action<float> ShootingWindowIntroEvent;
    public Action BallPathFinished;
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private Rigidbody m_ball_rigidbody;
    [SerializeField]
    private Transform m_ball_transform;
    [SerializeField]
    private SoccerBall m_ball;
    /// <summary>
    /// Physics states are matched to m_path by index: the state at index i is applied when kick i
    /// fires, and kicks past the end of this list leave physics unchanged.
    /// </summary>
    [SerializeField]
    private List<RigidbodyPhysicsState> m_ball_physics_states;
    /// <summary>
    /// Kick states that Update applies in order, each after its own delay measured from the
    /// previous kick.
    /// </summary>
    public List<BallPathState> m_path;
    public float m_start_velocity;
    /// <summary>
    /// Time of the last position frame; Update pins the ball to the frames only while the path time
    /// is below it.
    /// </summary>
    [SerializeField]
    protected float m_last_path_position_time;
    /// <summary>
    /// Game time, as counted by m_total_timer, at which the window opens.
    /// </summary>
    public float m_shoot_window_start_time = 2;
    /// <summary>
    /// Real seconds the 0.02 game-second window should last; it sets the slow-motion time scale.
    /// </summary>
    public float m_shoot_window_duration_real_time = 2;
    public float m_shoot_window_lead_in_duration = 1;
    private SHOOTING_WINDOW_PHASE m_shooting_window_phase;
    private BallPathState m_current_state;
    private int m_state_index;
    /// <summary>
    /// Seconds since the previous kick, or since Play, compared against the current state's delay.
    /// </summary>
    private float m_timer;
    [HideInInspector]
    public float m_total_timer;
    private float m_total_timer_real_time;
    private float m_path_time;
    private float m_old_time;
    public float m_blink_duration = 0.1f;
    public float blink_pause_time = 0.01f;
    private bool m_data_to_persist = false;
    private bool m_active = false;
    private float m_shoot_window_time_scale;
    private float m_shoot_window_lead_in_duration_game_time;
    private float m_blink_duration_game_time;
    private float m_blink_game_time_start;
    /// <summary>
    /// Update ends the chance once m_total_timer passes this value. ImportData overwrites it, using
    /// the last frame time when more than one frame is loaded.
    /// </summary>
    public float m_max_chance_duration = 8;
    public float m_leadin_shoot_cam_offset_time = 0.6f;
    public OnBallProgressEvent m_OnShotLeadInStart;
    public List<BallPathFrameData> m_ballFrames;

    public Transform Transform
    {
        get
        {
            return m_transform;
        }
    }

    static BallManager m_instance = null;

    public static BallManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public static bool HasDataToPersist
    {
        get
        {
            return Instance != null && Instance.m_data_to_persist;
        }
    }

    public bool UsingShootingWindow
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Binary search for the two adjacent frames whose times bracket the given time, then linear
    /// interpolation between them, so frames must be sorted by time. With frame times 0, 0.1, 0.2
    /// and 0.3 and a time of 0.25, the search settles on indices 2 and 3 and t is 0.5. Vector3.Lerp
    /// clamps t, so times outside the frame range return the first or last position. With no
    /// frames, the start transform's position is returned.
    /// </summary>
    public Vector3 GetPathPositionAtTime(float time)
    {
        if(m_ballFrames.Count == 0)
        {
            return m_transform.position;
        }
        else
        {
            int indexStart = 0;
            int indexEnd = m_ballFrames.Count-1;
            while(indexEnd - indexStart > 1)
            {
                int middleIndex = Mathf.FloorToInt((indexEnd + indexStart) / 2);
                if(time < m_ballFrames[middleIndex].m_time)
                {
                    indexEnd = middleIndex;
                }
                else
                {
                    indexStart = middleIndex;
                }
            }
            float t = (time - m_ballFrames[indexStart].m_time) / (m_ballFrames[indexEnd].m_time - m_ballFrames[indexStart].m_time);
            return Vector3.Lerp(m_ballFrames[indexStart].m_position, m_ballFrames[indexEnd].m_position, t);
        }
    }

    void OnEnable()
    {
    }

    void Awake()
    {
        // The most recently awakened component becomes the shared instance.
        m_instance = this;
    }

	// Use this for initialization
	void Start () 
    {
        // Subscriptions happen only in play mode, because the component also runs in the editor;
        // both events restore the normal time scale.
        if (Application.isPlaying)
        {
            FlickControlSystemTom.Instance.m_OnShootEvent += ShootFinished;
            FlickControlSystemTom.Instance.m_OnShootTimerEnded += ShootWindowClosed;
        }
    }

    /// <summary>
    /// Puts the ball back at the start transform with physics cleared, without starting the path or
    /// touching the timers.
    /// </summary>
    public void ResetBall()
    {
        m_ball.Reset();
        Helper.ResetPhysics(m_ball_rigidbody);
        m_ball_rigidbody.position = this.Transform.position;
        
    }

    // Play the ball's path
    public void Play()
    {
        m_ball.Reset();
        Helper.ResetPhysics(m_ball_rigidbody);
        // Setup ball for path
        m_ball_rigidbody.position = this.Transform.position;
        // Initial velocity along the start transform's forward axis; later kicks replace it.
        m_ball_rigidbody.velocity = this.Transform.forward * m_start_velocity;
        m_last_path_position_time = 0;
        if(m_ballFrames.Count>0)
        {
            // Frames are taken as sorted, so the last frame's time bounds the position pinning in
            // Update.
            m_last_path_position_time = m_ballFrames[m_ballFrames.Count-1].m_time;
        }
        m_timer = 0;
        m_path_time = 0;
        m_total_timer = 0;
        m_total_timer_real_time = 0;
        // Baseline for measuring unscaled time in Update.
        m_old_time = Time.realtimeSinceStartup;
        m_active = true;
        m_shooting_window_phase = SHOOTING_WINDOW_PHASE.BEFORE;

        // Timings are recomputed on every Play so that window durations loaded by ImportData take
        // effect before Update reads them.
        CalculateShootWindowTimings();
        Helper.SetTimeScale(1);
        
        // The kick sequence restarts from the first path state.
        m_state_index = 0;
        if(m_path.Count > 0)
        {
            m_current_state = m_path[0];
        }
    }

    private void CalculateShootWindowTimings()
    {
        m_shoot_window_time_scale = SHOOT_WINDOW_DURATION_GAME_TIME / m_shoot_window_duration_real_time;
        // This equals 0.5 × (1 + scale) × lead-in duration, the game time that passes if the scale
        // falls linearly from 1 to the window scale over the lead-in's real seconds. With a scale
        // of 0.01 and a 1-second lead-in this is 0.505, so the lead-in starts 0.505 game seconds
        // before the window opens.
        m_shoot_window_lead_in_duration_game_time = m_shoot_window_time_scale * m_shoot_window_lead_in_duration + 0.5f * m_shoot_window_lead_in_duration * (1 - m_shoot_window_time_scale);
    }

	// Update is called once per frame
    void Update()
    {
        // While the chance is paused nothing advances, including the phase machine.
        if (GameData.isChancePaused)
            return;
        if (m_active)
        {
            // m_total_timer and m_path_time advance in scaled time, so they slow down along with
            // the shooting window.
            m_total_timer += Time.deltaTime;
            m_path_time += Time.deltaTime;
            m_total_timer_real_time += (Time.realtimeSinceStartup - m_old_time);
            m_old_time = Time.realtimeSinceStartup;
            if (m_current_state != null)
            {
                m_timer += Time.deltaTime;
                // A kick fires once the delay since the previous kick has elapsed. A zero
                // direction keeps the current velocity but still plays the sound and applies the
                // physics state.
                if (m_timer >= m_current_state.m_time_delay)
                {
                    if (m_current_state.m_kick_direction != Vector3.zero)
                    {
                        m_ball_rigidbody.velocity = Quaternion.LookRotation(m_current_state.m_kick_direction) * Vector3.forward * m_current_state.m_kick_velocity;
                    }
                    // Maps kick speed 4..12 to 0..1 for sound volume and pitch; a speed of 8 gives
                    // 0.5, which yields a volume of 0.6 and a pitch of 0.925.
                    float pitchnormalized = Mathf.Clamp((m_current_state.m_kick_velocity - 4) / 8, 0, 1);
                    MasterAudio.PlaySound3DAtVector3AndForget("BallKick", m_ball_transform.position,
                        Mathf.Lerp(.2f, 1f, pitchnormalized), pitch: Mathf.Lerp(0.8f, 1.05f, pitchnormalized));

                    if(m_ball_physics_states.Count > m_state_index)
                    {
                        Helper.SetPhysicsState(m_ball_rigidbody, m_ball_physics_states[m_state_index]);
                    }

                    m_state_index++;
                    m_timer = 0;
                    // After the last state, m_current_state becomes null and no more kicks fire.
                    if (m_state_index < m_path.Count)
                    {
                        m_current_state = m_path[m_state_index];
                    }
                    else
                    {
                        m_current_state = null;
                    }
                }
            }

            // Until the player kicks, the authored frames override the rigidbody's position, so
            // physics takes over only after the last frame time or after a kick.
            if (m_path_time < m_last_path_position_time && !FlickControlSystemTom.Instance.HasKicked)
            {
                m_ball_rigidbody.transform.position = GetPathPositionAtTime(m_path_time);
            }
            if (UsingShootingWindow)
            {
                // The else-if chain allows at most one phase transition per frame. With a start
                // time of 2 and a lead-in of 0.505, the lead-in begins at 1.495, the window opens
                // at 2, and it closes after 2.02 game seconds.
                if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.BEFORE && 
                    m_total_timer >= m_shoot_window_start_time - m_shoot_window_lead_in_duration_game_time)
                {
                    m_shooting_window_phase = SHOOTING_WINDOW_PHASE.LEAD_IN;
                    EnteredShootWindowLeadInPhase();
                }
                else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.LEAD_IN && m_total_timer >= m_shoot_window_start_time)
                {
                    m_shooting_window_phase = SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE;
                    EnteredShootWindowPhase();
                }
                else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE &&
                    m_total_timer > m_shoot_window_start_time + SHOOT_WINDOW_DURATION_GAME_TIME)
                {
                    m_shooting_window_phase = SHOOTING_WINDOW_PHASE.AFTER;
                    ExitedShootWindowPhase();
                }

                if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.LEAD_IN)
                {
                    LeadInPhaseProgression();
                }
                else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE)
                {
                    ShootingWindowProgression();
                }

                // Setting m_active to false stops Update's work, so BallPathFinished is raised
                // only once per Play.
                if(m_total_timer > m_max_chance_duration) //We extend the duration of the chance, we make sure it doesn't go forever.
                {
                    m_active = false;
                    if (BallPathFinished != null)
                    {
                        BallPathFinished();
                    }
                }
            }

            
        }
    }

    private void EnteredShootWindowLeadInPhase()
    {
        if (ShootingWindowIntroEvent != null)
        {
            ShootingWindowIntroEvent(m_leadin_shoot_cam_offset_time);
        }
    }

    /// <summary>
    /// Sets the time scale exactly to the window scale; listeners receive the window length in real
    /// seconds.
    /// </summary>
    private void EnteredShootWindowPhase()
    {
        Helper.SetTimeScale(m_shoot_window_time_scale);

        if(ShootingWindowEnteredEvent != null)
        {
            ShootingWindowEnteredEvent(m_shoot_window_duration_real_time);
        }
    }

    private void ExitedShootWindowPhase()
    {
        // If the window closes without a kick, the failure is reported, the ball is marked as
        // kicked, and normal speed resumes.
        if (!FlickControlSystemTom.Instance.HasKicked)
        {
            FlickControlSystemTom.Instance.FailToKickBall();
            m_ball.PlayerKickedBall = true;
            Helper.SetTimeScale(1);
        }
    }

    private void LeadInPhaseProgression()
    {
        // Progress runs in game time from 0 at lead-in start to 1 at window start. Mathf.Lerp
        // clamps it, so the scale moves from 1 toward the window scale; halfway through, with a
        // scale of 0.01, the scale is 0.505.
        float progress = (m_total_timer - (m_shoot_window_start_time - m_shoot_window_lead_in_duration_game_time)) / m_shoot_window_lead_in_duration_game_time;
        Helper.SetTimeScale(Mathf.Lerp(1f, m_shoot_window_time_scale, progress));
    }

    private void ShootingWindowProgression()
    {

    }

    /// <summary>
    /// Any shot, on target or not, ends the slow motion.
    /// </summary>
    private void ShootFinished(bool onTarget)
    {
        ShootWindowClosed();
    }

    private void ShootWindowClosed()
    {
        Helper.SetTimeScale(1);
    }

    /// <summary>
    /// Reads one chance from JSON. The keys start_velocity, start_position, start_rotation (Euler
    /// degrees), shoot_window_start_time, shoot_window_duration, ball_path_states and
    /// physics_states are read unconditionally, and the rest only when present. Position frames are
    /// replaced only when ball_position_frames exists; otherwise the previous list stays.
    /// </summary>
    public void ImportData(JSONValue json_val)
    {
       
        JSONObject json = json_val.Obj;
        m_start_velocity = (float)json["start_velocity"].Number;
        m_transform.position = Helper.ToVector3(json["start_position"]);
        m_transform.rotation = Quaternion.Euler(Helper.ToVector3(json["start_rotation"]));
        m_shoot_window_start_time = (float)json["shoot_window_start_time"].Number;
        m_shoot_window_duration_real_time = (float)json["shoot_window_duration"].Number;
        if(json.Has("max_chance_duration"))
        {
            m_max_chance_duration = (float)json["max_chance_duration"].Number;
        }
        else
        {
            // Without the key, the maximum falls back to 8 seconds.
            m_max_chance_duration = 8;
        }

        JSONArray path_states = json["ball_path_states"].Array;
        m_path = new List<BallPathState>();
        if (path_states != null)
        {
            foreach (JSONValue val in path_states)
            {
                BallPathState state = new BallPathState();
                state.ImportFromJSON(val.Obj);
                m_path.Add(state);
            }
        }

        if (json.Has("ball_position_frames"))
        {
            JSONArray positionFrames = json["ball_position_frames"].Array;
            m_ballFrames = new List<BallPathFrameData>();

            foreach (JSONValue val in positionFrames)
            {
                BallPathFrameData ballState = new BallPathFrameData();
                ballState.ImportJSON(val.Obj);
                m_ballFrames.Add(ballState);
            }

            // More than one frame makes the last frame's time the chance length, overriding
            // max_chance_duration.
            if (m_ballFrames.Count > 1)
            {
                m_max_chance_duration = m_ballFrames[m_ballFrames.Count - 1].m_time;
            }
        }

        // Play resets m_total_timer to zero, so this value holds only until the next Play.
        if (json.Has("total_time"))
        {
            m_total_timer = (float)json["total_time"].Number;
        }

        path_states = json["physics_states"].Array;
        m_ball_physics_states = new List<RigidbodyPhysicsState>();
        int index = 0;
        foreach(JSONValue val in path_states)
        {
            RigidbodyPhysicsState state = new RigidbodyPhysicsState(val.Obj);
            m_ball_physics_states.Add(state);
            index++;
        }
        
    }

    public SoccerBall GetBall()
    {
        return m_ball;
    }

    public delegate void OnBallProgressEvent();
}
