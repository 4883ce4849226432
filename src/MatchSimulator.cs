/*
 * Drives the pitch's 22 blob players by interpolating their positions between keyframes of match
 * phases, in response to match events raised by MatchStateController. HandleMatchEventOccured
 * turns each event into a phase choice through SetupPhase, PlayPhase, PlaySim or PlayInPitchZone,
 * which queue a current, next or transition frame. Update then calls UpdatePhase every tick to
 * lerp each player, and in match mode UpdateMatch picks the next phase when one ends. Custom
 * wandering frames built by PlayInPitchZone take precedence over phase frames until they run out,
 * and m_changable locks phase changes between a re-kick-off and a resume. player_positions holds
 * the latest interpolated positions and seeds every transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MatchSimulator : MonoBehaviour {

    private const int MIDFIELD_PHASE_COUNT = 6;

    /// <summary>
    /// While false, SetupPhase and PlayInPitchZone return without changing anything; ReKickOff
    /// clears it after queueing its kick-off, and ResumeMatch sets it again.
    /// </summary>
    private bool m_changable = true;
    /// <summary>
    /// Default slowdown multiplier for a frame. UpdatePhase restores m_time_frame_factor to this at
    /// every frame boundary, so a larger transition factor lasts for one frame only.
    /// </summary>
    private const float TIME_FRAME_FACTOR = 1.5f;
    /// <summary>
    /// Base seconds per keyframe; Start overwrites the inspector value with the stored preference,
    /// which defaults to 0.1.
    /// </summary>
    public float m_time_frame = 1.0f;
    /// <summary>
    /// Factor for the blend into a new phase, used when SetupPhase is given a negative transition
    /// factor.
    /// </summary>
    public float m_phase_transition_time_factor = 2.0f;

    private readonly Quaternion ORIENTATION_NORMAL = Quaternion.identity;
    /// <summary>
    /// Half-turn about Y, applied to second-half frames whose m_flipped flag is set.
    /// </summary>
    private readonly Quaternion ORIENTATION_REVERSE = Quaternion.Euler(0.0f, 180.0f, 0.0f);

    /// <summary>
    /// Pairs a player index with its distance to a pitch zone, so PlayInPitchZone can sort players
    /// by nearness.
    /// </summary>
    public class PlayerDistanceRecord {
        public int index;
        public float distance = 999999.0f;
    }

    /// <summary>
    /// Distance a wandering player advances per custom frame.
    /// </summary>
    float m_speedForWandering = 5.0f;
    /// <summary>
    /// Half-width of the square around a player's current spot in which players not drawn into the
    /// zone wander.
    /// </summary>
    [SerializeField]
    float m_wanderingRegion = 5.0f;

    public class Comparer : IComparer<PlayerDistanceRecord>
    {
        /// <summary>
        /// Orders records by ascending distance; equal distances compare as 0, so their relative
        /// order after List.Sort is not fixed.
        /// </summary>
        public int Compare(PlayerDistanceRecord x, PlayerDistanceRecord y)
        {
            if (x.distance < y.distance)
            {
                return -1;
            }
            else if (x.distance > y.distance)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    // Editor Vars
    public bool m_debug_simulation_speed = false;
    public BlobPlayer m_blob_player_prefab;
    /// <summary>
    /// Indexed directly by PHASE_IDX cast to int, so the list order must match that enum. Each
    /// phase needs at least two frames, because a fresh start and a looped restart both read frame
    /// 1.
    /// </summary>
    public List<MatchSimulationPhase> m_phases;

    public int m_debug_phase = 0;
    public int m_debug_frame = 0;

    public Material m_blob_kit_material;
    public int m_max_custom_frame_count = 20;

    public Color m_home_kit_colour = Color.white;
    public Color m_away_kit_colour = Color.white;

    [HideInInspector]
    public GUIStyle m_primary_team_label_styles = null;

    [HideInInspector]
    public GUIStyle m_secondary_team_label_styles = null;

    //private variables
    [SerializeField]
    private Transform[] m_players;

    /// <summary>
    /// Set by the MatchStart event; PlayInPitchZone indexes it by PitchZone, and
    /// CalculatePitchCornerPositions needs exactly nine entries.
    /// </summary>
    private Transform[] m_pitchZones = null;
    /// <summary>
    /// Index into m_current_phase.m_frames of the phase frame being moved towards or just reached.
    /// </summary>
    private int m_frame_idx = 0;
    private float m_time_frame_factor = TIME_FRAME_FACTOR;

    /// <summary>
    /// Seconds into the current frame; the lerp amount is this divided by the frame duration.
    /// </summary>
    private float m_timer = 0.0f;
    private bool m_playing = false;
    private MATCH_SIMULATION_PLAY_MODE m_play_mode = MATCH_SIMULATION_PLAY_MODE.SINGLE_PHASE;
    /// <summary>
    /// Latest interpolated position of each of the 22 players, with indices 0–10 on one side and
    /// 11–21 on the other; transitions and wandering paths start from it.
    /// </summary>
    private Vector3[] player_positions = null;

    private MatchStateController.PitchArea m_currentBallArea = MatchStateController.PitchArea.Center;
    /// <summary>
    /// Fallback pitch bounds used to clamp wandering targets until CalculatePitchCornerPositions
    /// replaces them from the zone transforms.
    /// </summary>
    private Vector3 m_pitchBottomLeft = new Vector3(-51.97906f, 0.0f, -33.83905f);
    private Vector3 m_pitchTopRight = new Vector3(51.97906f, 0.0f, 33.83905f);

    [SerializeField]
    private bool m_is_second_half = false;

    [SerializeField]
    private GameObject m_blobPlayersContainer;

    /// <summary>
    /// 0 or 1; a value of 1 marks queued phase frames as flipped.
    /// </summary>
    private int m_current_possession = 0;
    private int m_play_location = 0;

    private MatchSimulationPhase m_current_phase = null;
    private MatchSimulatorFrame m_current_frame = null;
    /// <summary>
    /// When set, holds a snapshot of player_positions that is used as the start of the current
    /// blend instead of m_current_frame; it is cleared at the next frame boundary.
    /// </summary>
    private MatchSimulatorFrame m_transitionFrame = null;
    private MatchSimulatorFrame m_next_frame = null;
    /// <summary>
    /// Wandering frames from PlayInPitchZone, played in order while m_custom_frame_idx is
    /// non-negative.
    /// </summary>
    private MatchSimulatorFrame[] m_custom_frames = null;
    private bool m_loopPlay = true;
    /// <summary>
    /// -1 means phase frames are playing. Otherwise it is the index of the custom frame last
    /// queued, and SetupPhase refuses to run.
    /// </summary>
    private int m_custom_frame_idx = -1;

    /// <summary>
    /// Each of these one-shot callbacks is invoked once by UpdatePhase and then cleared.
    /// </summary>
    private Action m_frame_ended_callback = null;
    private Action m_phase_ended_callback = null;
    private Action m_phase_starting_callback = null;

    public int CurrentPossession
    {
        get { return m_current_possession; }
        set { m_current_possession = value; }
    }

    public int PlayLocation
    {
        get { return m_play_location; }
        set { m_play_location = value; }
    }

    public bool Playing {
        // Setting this to false halts Update without deactivating players, unlike StopSim.
        get { return m_playing; }
        set { m_playing = value; }
    }

    /// <summary>
    /// Start assigns each of these a kit material by its index.
    /// </summary>
    [SerializeField]
    private BlobPlayer[] blobPlayers;
    /// <summary>
    /// Copies the kit material three times so that tinting home, away and referee kits changes
    /// neither the shared asset nor each other.
    /// </summary>
    private void Start() {
        //set the colours of the blob players kits
        Material material_home = new Material (m_blob_kit_material);
        Material material_away = new Material(m_blob_kit_material);
        Material material_ref = new Material (m_blob_kit_material);    
        if (TeamManager.Instance != null) { //This is null for the pitch view editor	       	    
            material_home.SetColor("_Color", TeamManager.ActiveTeam.KitShirtColor);
            material_away.SetColor("_Color", TeamManager.PassiveTeam.KitShirtColor);		     
        } else {		 
            material_home.SetColor("_Color", Color.red);		    
            material_away.SetColor("_Color", Color.blue);        
        }		 
        material_ref.SetColor("_Color", Color.yellow);
        Transform playerContainer = m_blobPlayersContainer.transform;    

        // i % 11 == 0 picks indices 0 and 11 for the yellow material; indices 1–10 get the home
        // kit and the other indices get the away kit.
        for(int i = 0; i < blobPlayers.Length; i++) {
            if (i % 11 != 0) {
                blobPlayers[i].SetupBlobPlayer(i < 11 ? material_home : material_away, playerContainer);
            } else {
                blobPlayers[i].SetupBlobPlayer(material_ref, playerContainer);
            }
        }

        m_time_frame = PlayerPrefs.GetFloat("m_time_frame", 0.1f);
  
        // OnDestroy removes this handler, so the static event does not keep calling a destroyed
        // object.
        MatchStateController.MatchEventOccured += HandleMatchEventOccured;
    }

    /// <summary>
    /// Derives pitch bounds from zone 2's bottom-left corner and zone 6's top-right corner. Each
    /// zone's position is treated as its centre, localScale.x as its width along x and localScale.y
    /// as its depth along z; for example, centre x -35 with scale x 35 gives a left edge of -52.5.
    /// The fallback bounds stay in place when the array isn't exactly nine entries or either zone
    /// is missing.
    /// </summary>
    private void CalculatePitchCornerPositions() {
        if (m_pitchZones == null || m_pitchZones.Length != 9 || m_pitchZones[2] == null || m_pitchZones[6] == null) {
            return;
        }

        Transform pitchZone = m_pitchZones[2];
        m_pitchBottomLeft = new Vector3(pitchZone.position.x - pitchZone.localScale.x * 0.5f, 0.0f, pitchZone.position.z - pitchZone.localScale.y * 0.5f);

        pitchZone = m_pitchZones[6];
        m_pitchTopRight = new Vector3(pitchZone.position.x + pitchZone.localScale.x * 0.5f, 0.0f, pitchZone.position.z + pitchZone.localScale.y * 0.5f);
    }

    /// <summary>
    /// Gets current ball zone?
    /// </summary>
    /// <value>The current ball zone.</value>
    private MatchStateController.PitchZone CurrentBallZone {
        // Set by CounterAttack and BallZoneChanged and reset to Center by PlaySim. BallZoneChanged
        // compares its area (zone / 3) with the new zone's area before overwriting it.
        get;
        set;
    }

    /// <summary>
    /// The args layout depends on the event. WalkOnPitch and ReKickOff pass an Action in args[0],
    /// ReKickOff also passes a float transition factor in args[1], MatchStart passes the zone array
    /// in args[2], KickOff passes an optional Action in args[2], CounterAttack passes a zone in
    /// args[1], and BallZoneChanged passes the new zone in args[0]; the casts throw if these types
    /// differ.
    /// </summary>
    private void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, params object[] args) {
        switch (matchEvent) {

            case MatchStateController.MatchEvent.HalfTime:
                m_is_second_half = true;
                break;

            case MatchStateController.MatchEvent.WalkOnPitch:
                foreach (BlobPlayer blobPlayer in blobPlayers) {
                    blobPlayer.SetIsActive(true);
                }
                // Fires once, when the walk-on phase reaches its last frame, because looping is
                // off.
                m_phase_ended_callback = (Action)args[0];
                PlayPhase(PHASE_IDX.PHASE_IDX_WALKONPITCH);
                // Only Update reads this flag, so setting it after PlayPhase still makes this
                // phase play once; it stays off for later single-phase playback.
                m_loopPlay = false;
                break;

            case MatchStateController.MatchEvent.MatchStart:
                // Save off the pitch zones
                m_pitchZones = (Transform[])args[2];
                CalculatePitchCornerPositions();
                // Match mode starts from a kick-off. The zones are saved first so that later
                // ball-zone events can build wandering frames.
                PlaySim();
                break;

            case MatchStateController.MatchEvent.ReKickOff:
                m_phase_starting_callback = (Action)args[0];
                // Cleared first because SetupPhase ignores requests while wandering frames are
                // queued.
                m_custom_frame_idx = -1;
                SetupPhase(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK, (float)args[1]);
                // Locked only after the kick-off is queued, so later events can't replace it until
                // ResumeMatch unlocks.
                m_changable = false;
                break;

            case MatchStateController.MatchEvent.KickOff:
                if (args.Length == 3)
                    m_phase_starting_callback = args[2] as Action;

                // As for ReKickOff, wandering frames left from the first half must not hold off
                // the kick-off phase.
                m_custom_frame_idx = -1;
                PlaySim();
                break;

            case MatchStateController.MatchEvent.ResumeMatch:
                foreach (BlobPlayer blobPlayer in blobPlayers) {
                    blobPlayer.SetIsActive(true);
                }
                // Unpauses without resetting the phase, so players carry on from where the lerp
                // stopped.
                m_playing = true;
                m_changable = true;
                break;
            case MatchStateController.MatchEvent.PauseMatch:
                m_playing = false;
                break;

            case MatchStateController.MatchEvent.ActiveMatchChance:
                StopSim();
                break;

            case MatchStateController.MatchEvent.CounterAttack:
                if (args.Length == 2) {
                    m_custom_frame_idx = -1;
                    // Zones are grouped three per area (zone / 3). For example, zone 2 gives area
                    // 0 and possession 1, and zone 7 gives area 2 and possession 0.
                    m_current_possession = (int)args[1] / 3 == 0 ? 1 : 0;
                    CurrentBallZone = (MatchStateController.PitchZone)args[1];
                    m_currentBallArea = (MatchStateController.PitchArea)((int)args[1] / 3);
                    SetupPhase(PHASE_IDX.PHASE_IDX_COUNTERATTACK, 5.0f);
                }
                break;

            case MatchStateController.MatchEvent.MatchEnded:
                m_current_possession = 0;
                m_custom_frame_idx = -1;
                SetupPhase(PHASE_IDX.PHASE_IDX_MATCHEND, 1.0f);
                break;

            case MatchStateController.MatchEvent.BallZoneChanged:
                if (args.Length <= 0) {
                    break;
                }

                // Any ball move discards pending wandering frames; the same-area branch then
                // builds fresh ones.
                m_custom_frame_idx = -1;

                m_currentBallArea = (MatchStateController.PitchArea)((int)((MatchStateController.PitchZone)args[0]) / 3);

                // If the movement was to an attacking area of the pitch, we need to 
                // do some maths on the current zone and the zone we are changing to
                // as this could be a large once over (over 3 zones).
                if (Mathf.Abs((int)CurrentBallZone / 3 - ((int)((MatchStateController.PitchZone)args[0]) / 3)) == 2) {
                    // Counter attack
                    m_current_possession = m_currentBallArea == MatchStateController.PitchArea.Left ? 1 : 0;
                        
                    SetupPhase(PHASE_IDX.PHASE_IDX_COUNTERATTACK, 5.0f);
                }
                else if ((int)CurrentBallZone / 3 == (int)((MatchStateController.PitchZone)args[0]) / 3) {
                    // In same zone, randomly select areas to move to
					PlayInPitchZone((MatchStateController.PitchZone)args[0]);
                }
                else {
                    // For a move between adjacent areas, entering the centre picks one of six
                    // midfield phases (Random.Range gives 0–5). Entering an end area picks
                    // third-zone or central attack, with possession 1 for the Left area.
                    if (m_currentBallArea == MatchStateController.PitchArea.Center) {
                        m_current_possession = 0;
                        SetupPhase(PHASE_IDX.PHASE_IDX_MIDFIELDATTACK1 + UnityEngine.Random.Range(0, 6), -1.0f);
                    }
                    else {
                        m_current_possession = m_currentBallArea == MatchStateController.PitchArea.Left ? 1 : 0;
                        SetupPhase(UnityEngine.Random.Range(0, 2) == 0 ? PHASE_IDX.PHASE_IDX_THIRDZONEATTACK : PHASE_IDX.PHASE_IDX_CENTRALATTACK, 5.0f);
                    }
                }

                // Updated last, because the branches above compare against the previous zone.
                CurrentBallZone = (MatchStateController.PitchZone)args[0];
                break;
        }
    }

    /// <summary>
    /// PlayPhase or PlaySim must have run first, because UpdatePhase reads the phase, frames and
    /// player_positions that they set.
    /// </summary>
    private void Update() { 
        if (m_playing) {
            if (m_play_mode == MATCH_SIMULATION_PLAY_MODE.SINGLE_PHASE) {
                UpdatePhase(Time.deltaTime, m_loopPlay);
            }
            else {
                UpdateMatch(Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Plays a phase in the match sequence.
    /// </summary>
    /// <param name="phase_idx">Phase index.</param>
    public void PlayPhase(PHASE_IDX phase_idx, float transition_time_factor = -1) {
        m_playing = true; 
        m_play_mode = MATCH_SIMULATION_PLAY_MODE.SINGLE_PHASE;
        if (player_positions == null || player_positions.Length < 22) {                 
            player_positions = new Vector3[22];
        }
        // Clearing both frames makes SetupPhase start directly at the phase's first two frames
        // instead of blending from the current positions.
        m_current_frame = null;
        m_next_frame = null;
        SetupPhase(phase_idx, transition_time_factor);         
    }

    /// <summary>
    /// Plays a series of phases following the Match FSM.
    /// </summary>
    public void PlaySim(bool clear = false) {
        // This step is skipped when the application is not in play mode.
        if (Application.isPlaying) { 
            foreach (BlobPlayer blobPlayer in blobPlayers) {
                blobPlayer.SetIsActive(true);
            }        
        }
        m_playing = true;     
        m_play_mode = MATCH_SIMULATION_PLAY_MODE.MATCH;
        m_current_possession = 0;
        m_time_frame_factor = TIME_FRAME_FACTOR;
        CurrentBallZone = MatchStateController.PitchZone.Center;
        m_currentBallArea = MatchStateController.PitchArea.Center;
        if (player_positions == null || player_positions.Length < 22) {
            player_positions = new Vector3[22];
        }
        // Without clear, an existing next frame makes SetupPhase blend from the current positions
        // into the kick-off.
        if (clear) {
            m_current_frame = null;
            m_next_frame = null;
        }
        SetupPhase(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK,  -1);
    }

    public void StopSim(float delay = 0) {
        // Deactivation and stopping happen in a coroutine after delay seconds, so the players keep
        // moving until then.
        StartCoroutine(StopSimAfterDelay(delay));
    }

    private IEnumerator StopSimAfterDelay(float delay) {
        yield return new WaitForSeconds(delay);
        foreach (BlobPlayer blobPlayer in blobPlayers) {
            blobPlayer.SetIsActive(false);
        }    
        m_playing = false;
    }

    /// <summary>
    /// Setups the state for playing a particular match phase.
    /// </summary>
    /// <param name="phase_idx">Phase index.</param>
    private void SetupPhase(PHASE_IDX phase_idx, float transition_time_factor = -1) {
        // Requests are ignored while wandering frames play or while the lock is on, so neither can
        // be interrupted.
        if (m_custom_frame_idx >= 0 || !m_changable) {
            return;
        }
        m_current_phase = m_phases[(int)phase_idx];		
        // On a fresh start this jumps straight to frame 0 and aims at frame 1. Otherwise a
        // transition frame built from player_positions blends into frame 0 over a longer duration,
        // for example 0.1 s × 2.0 × the phase's own frame factor.
        if (m_next_frame == null) {
            m_current_frame = m_current_phase.m_frames[0];	
            // The flipped flag is written onto the phase's shared frame objects, so it is set
            // again each time a frame is queued.
            m_current_frame.m_flipped = m_current_possession == 1;
            m_next_frame = m_current_phase.m_frames[1];
            m_next_frame.m_flipped = m_current_possession == 1;
            m_frame_idx = 1;
        }
        else {								
            m_transitionFrame = new MatchSimulatorFrame();
            m_transitionFrame.ResetFrame();
            for (int i = 0; i < 22; i++) {
                m_transitionFrame.SetPlayerPos((PLAYER_POSITIONS)i, true, player_positions[i]);
            }
            m_next_frame = m_current_phase.m_frames[0];
            m_next_frame.m_flipped = m_current_possession == 1;
            m_frame_idx = 0;
            if (transition_time_factor < 0.0f) {
                m_time_frame_factor = m_phase_transition_time_factor;
            }
            else {             
                m_time_frame_factor = transition_time_factor;
            }
        }
        // Restarting the timer makes the blend to the new target begin at lerp 0.
        m_timer = 0.0f;
    }

    /// <summary>
    /// Redirects the blend to any frame over twenty times the usual frame time. The callback runs
    /// once when that frame is reached, and the factor then falls back to the default.
    /// </summary>
    public void MoveToFrame(MatchSimulatorFrame frame, Action callback = null) {
        m_next_frame = frame;	
        m_time_frame_factor = 20.0f;
        m_frame_ended_callback = callback;
    }
		
    /// <summary>
    /// Clamps only x and z; y passes through unchanged.
    /// </summary>
    private Vector3 ClampPosition(Vector3 position, Vector3 min, Vector3 max) {
        if (position.x < min.x)
            position.x = min.x;
        if (position.z < min.z)
            position.z = min.z;
        if (position.x > max.x)
            position.x = max.x;
        if (position.z > max.z)
            position.z = max.z;
        return position;
    }

    private Vector3 GetRandomPointInRegion(Vector3 min, Vector3 max) {
        // A random point inside the given rectangle, clamped to the pitch bounds, so a region that
        // overhangs the pitch edge yields points on that edge.
        Vector3 randomPointInRegion = new Vector3(UnityEngine.Random.Range(min.x, max.x), 0.0f, UnityEngine.Random.Range(min.z, max.z));
        return ClampPosition(randomPointInRegion, m_pitchBottomLeft, m_pitchTopRight);
    }

    /// <summary>
    /// Writes player i's path into every custom frame. Each frame steps m_speedForWandering towards
    /// a random target; when the target is no more than one step away, the frame lands exactly on
    /// it and a new target is drawn. For example, with step 5 and a target 12 away, the frames move
    /// 5, 5, then 2 onto the target.
    /// </summary>
    private void RandomMovementInRegion(int i, Vector3 min, Vector3 max) {

        Vector3 randomPointInRegion = GetRandomPointInRegion(min, max);

        Vector3 deltaPoint = randomPointInRegion - player_positions[i];
        float dist = deltaPoint.magnitude;
        deltaPoint.Normalize();

        for (int j = 0; j < m_custom_frames.Length; j++) {
            if (dist > m_speedForWandering) {        
                if (j == 0) {
                    m_custom_frames[j].m_player_positions[i] = player_positions[i] + (deltaPoint * m_speedForWandering);
                }
                else {
                    m_custom_frames[j].m_player_positions[i] = m_custom_frames[j - 1].m_player_positions[i] + (deltaPoint * m_speedForWandering);
                }
            }
            else {
                randomPointInRegion = GetRandomPointInRegion(min, max);
                if (j == 0) { 
                    m_custom_frames[j].m_player_positions[i] = player_positions[i] + (dist * deltaPoint);
                    deltaPoint = (randomPointInRegion - m_custom_frames[j].m_player_positions[i]).normalized;
                }
                else {
                    m_custom_frames[j].m_player_positions[i] = m_custom_frames[j - 1].m_player_positions[i] + (dist * deltaPoint);
                    deltaPoint = (randomPointInRegion - m_custom_frames[j].m_player_positions[i]).normalized;
                }
            }
            // Distance left to whichever target is now current; the next iteration checks it.
            dist = (randomPointInRegion - m_custom_frames[j].m_player_positions[i]).magnitude;
        }
    }

    public void PlayInPitchZone(MatchStateController.PitchZone pz) {
        // Needs m_pitchZones from MatchStart. The upcoming phase frames are replaced by wandering
        // frames, while the phase state is kept so playback continues in the same phase
        // afterwards.
        Transform pitchZone = m_pitchZones[(int)pz];

        // can't play in the pitch zone without a frame...
        if (m_current_frame == null || !m_changable) {
            return;
        }

        // Setup custom frames
        int numOfCustomFrames = UnityEngine.Random.Range(m_max_custom_frame_count, m_max_custom_frame_count + 1);
        m_custom_frames = new MatchSimulatorFrame[numOfCustomFrames];
        for (int i = 0; i < m_custom_frames.Length; i++) {
            m_custom_frames[i] = new MatchSimulatorFrame();
            m_custom_frames[i].ResetFrame();
            m_custom_frames[i].m_flipped = !m_is_second_half; // world positions: the first half must not mirror them
        }

        List<PlayerDistanceRecord> playerDistances = new List<PlayerDistanceRecord>();

        for (int i = 0; i < 22; i++) {
            playerDistances.Add(new PlayerDistanceRecord());
            playerDistances[i].index = i;
            // Distance from the zone centre; after the sort, the nearest players come first.
            playerDistances[i].distance = ((pitchZone.position - player_positions[i])).magnitude;
        }

        playerDistances.Sort(new Comparer());

        // Integer range 1–4 for each side.
        int numOfAttackersOutsideOfZone = UnityEngine.Random.Range(1, 5);
        int numOfDefendersOutsideOfZone = UnityEngine.Random.Range(1, 5);

        int numOfAttackersInZone = 0;
        int numOfDefendersInZone = 0;

        // Walking nearest first, the closest players from indices 1–10 and from 12–21 fill those
        // quotas and get paths inside the zone rectangle. Everyone else, including indices 0 and
        // 11, wanders in a square of side 2 × m_wanderingRegion around their current spot.
        for (int i = 0; i < 22; i++) {
            int index = playerDistances[i].index;
            if ((index > 0 && index < 11 && numOfAttackersOutsideOfZone != numOfAttackersInZone) || (index > 11 && numOfDefendersOutsideOfZone != numOfDefendersInZone)) {
                if (index < 11 && numOfAttackersOutsideOfZone != numOfAttackersInZone) {
                    numOfAttackersInZone++;
                }
                else {
                    numOfDefendersInZone++;
                }
                // Zone rectangle from centre and scale, with localScale.y as the depth along z, as
                // in CalculatePitchCornerPositions.
                Vector3 min = new Vector3(pitchZone.position.x - pitchZone.localScale.x * 0.5f, 0.0f, pitchZone.position.z - pitchZone.localScale.y * 0.5f);
                Vector3 max = new Vector3(pitchZone.position.x + pitchZone.localScale.x * 0.5f, 0.0f, pitchZone.position.z + pitchZone.localScale.y * 0.5f);
                RandomMovementInRegion(index, min, max);
            }
            else {
                Vector3 min = new Vector3(player_positions[index].x - m_wanderingRegion, 0.0f, player_positions[index].z - m_wanderingRegion);
                Vector3 max = new Vector3(player_positions[index].x + m_wanderingRegion, 0.0f, player_positions[index].z + m_wanderingRegion);
                RandomMovementInRegion(index, min, max);
            }
        }

        // Starting with a blend from the current positions to the first custom frame avoids a
        // jump.
        m_transitionFrame = new MatchSimulatorFrame();
        m_transitionFrame.ResetFrame();
        for (int i = 0; i < 22; i++) {
            m_transitionFrame.SetPlayerPos((PLAYER_POSITIONS)i, true, player_positions[i]);
        }
        m_next_frame = m_custom_frames[0];

        // With a single frame, wandering ends after it; otherwise UpdatePhase advances through the
        // rest.
        m_custom_frame_idx = m_custom_frames.Length == 1 ? -1 : 0;

        m_timer = 0.0f;
    }

    /// <summary>
    /// Updates the current phase.
    /// </summary>
    /// <param name="delta">Delta.</param>
    public bool UpdatePhase(float delta, bool loop_play = true) {
        // Once the timer passes the frame duration, the next frame becomes current and a new
        // target is chosen; then every player is lerped between start and end. Returns true only
        // on a tick where the phase's last frame was reached, and players are not repositioned on
        // that tick.
        m_timer += delta;

        // Wandering frames ignore the phase's frame factor. With m_time_frame 0.1 and factor 1.5,
        // a custom frame lasts 0.15 s, while a phase factor of 2 makes a phase frame last 0.3 s.
        float time_frame = m_custom_frame_idx < 0 ? m_time_frame * m_time_frame_factor * m_current_phase.m_phase_frame_time_factor : m_time_frame * m_time_frame_factor;

        if (m_timer > time_frame) { 
            // Kick-off callbacks fire when the first blend completes.
            if (m_phase_starting_callback != null) {
                m_phase_starting_callback();
                m_phase_starting_callback = null;
            }		       

            m_transitionFrame = null;		
            // Subtracting rather than zeroing carries the overshoot into the next frame.
            m_timer -= time_frame;
            m_current_frame = m_next_frame;

            // The phase index advances only when the frame just reached is that phase's frame at
            // the index, so after wandering frames the phase resumes where it was.
            if (m_next_frame == m_current_phase.m_frames[m_frame_idx]) {
                m_frame_idx++;
            }

            // Looping restarts from frame 0 towards frame 1. Otherwise the index is held at the
            // last frame, so each later boundary reports the end again until a new phase is set
            // up.
            if (m_frame_idx >= m_current_phase.m_frames.Length) {
                if (loop_play) {
                    m_current_frame = m_current_phase.m_frames[0];
                    m_next_frame = m_current_phase.m_frames[1];
                    m_frame_idx = 1;
                }
                else {
                    m_frame_idx = m_current_phase.m_frames.Length - 1;
                }

                if (m_phase_ended_callback != null) {
                    m_phase_ended_callback();
                    m_phase_ended_callback = null;
                }

                return true;
            }


            m_time_frame_factor = TIME_FRAME_FACTOR;

            if (m_custom_frame_idx >= 0) {
                // Pre-increment queues the next custom frame. Reaching the last one sets the index
                // to -1, so the following boundary falls back to the phase frame at m_frame_idx.
                m_next_frame = m_custom_frames[++m_custom_frame_idx];
                if (m_custom_frame_idx == m_custom_frames.Length - 1) {
                    m_custom_frame_idx = -1;
                }
            }
            else {
                m_next_frame = m_current_phase.m_frames[m_frame_idx];
                m_next_frame.m_flipped = m_current_possession == 1;
            }

            if (m_frame_ended_callback != null) {
                m_frame_ended_callback();
                m_frame_ended_callback = null;
            }
        }

        float lerp = m_timer / time_frame;
        for (int i = 0; i < 22; i++) {
            Vector3 startPos;
            // Second-half frames use their stored positions, turned half round when flipped;
            // first-half frames use the reverse positions without any rotation.
            Vector3 endPos = (m_next_frame.m_flipped && m_is_second_half ? ORIENTATION_REVERSE : ORIENTATION_NORMAL) * (m_is_second_half ? m_next_frame.GetPlayerPos(i) : m_next_frame.GetReversePlayerPos(i));
            if (m_transitionFrame == null) {							
                startPos = (m_current_frame.m_flipped && m_is_second_half ? ORIENTATION_REVERSE : ORIENTATION_NORMAL) * (m_is_second_half ? m_current_frame.GetPlayerPos(i) : m_current_frame.GetReversePlayerPos(i));
            }
            else {							
                // A transition frame already holds positions taken from player_positions, so they
                // are used as they are.
                startPos = m_transitionFrame.m_player_positions[i];
            }
            player_positions[i] = Vector3.Lerp(startPos, endPos, lerp);

            // Positions are tracked even when no player transforms are assigned.
            if (m_players != null && m_players.Length > 0) {
                m_players[i].position = player_positions[i];
            }
        }

        return false;
    }

    /// <summary>
    /// Updates and loops through all of the phases that are in this state for a match representation.
    /// </summary>
    /// <param name="delta">Delta.</param>
    public void UpdateMatch(float delta) {
        // Non-looping playback makes a true result mark the phase end. The match-end phase stops
        // the simulation; otherwise the next phase follows the ball area as in BallZoneChanged,
        // always with the default transition factor.
        if (UpdatePhase(delta, false)) {
            if (m_current_phase == m_phases[(int)PHASE_IDX.PHASE_IDX_MATCHEND]) {			
                StopSim();
                return;
            }
            if (m_currentBallArea == MatchStateController.PitchArea.Center) {				
                SetupPhase(PHASE_IDX.PHASE_IDX_MIDFIELDATTACK1 + UnityEngine.Random.Range(0, 6), -1.0f);
            }
            else
                SetupPhase(UnityEngine.Random.value < 0.5f ? PHASE_IDX.PHASE_IDX_THIRDZONEATTACK : PHASE_IDX.PHASE_IDX_CENTRALATTACK, -1.0f);
        }
    }

    private void OnDestroy() {
        MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
    }
}
