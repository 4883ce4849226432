/*
 * Runs one scripted scoring chance in which the human player shoots with a flick control. Start
 * loads the stadium scene additively, subscribes to flick, ball, goal-trigger and ball-manager
 * events, sets up both teams and preloads their players. ImportMatchChance fills ball, goalie and
 * team data from chance JSON and picks the human and supporting players by hash. PlayChance then
 * resets all parts, switches to the human player's head camera and starts the player paths and the
 * ball. Shot, goal and ball-stop events lead into ChanceFinished, which acts once per chance and
 * sets m_is_ready_to_play so the next ActiveMatchChance event can start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using DarkTonic.MasterAudio;
using UnityEngine.SceneManagement;

/// <summary>
/// The component also runs in the editor, so OnEnable, OnDestroy and Start return early unless the
/// application is playing.
/// </summary>
[ExecuteInEditMode]
public class MatchChanceManager : MonoBehaviour
{
	//------------------------- members -------------------------//

	[SerializeField] private Transform m_transform;
	public MatchTeam m_attacking_team;
	public MatchTeam m_defending_team;
	/// <summary>
	/// ImportMatchChance replaces this through SetHumanPlayer; PlayChance throws if it or its
	/// MatchPlayer is null.
	/// </summary>
	public PlayerData m_human_player;
	public BallManager m_ball_manager;
	public FlickControlSystemTom m_flick_controller;
	public Goalie m_goalkeeper;
	public GoalTrigger m_goal_trigger;
	/// <summary>
	/// Set during import when a player's hash matches the chance's supporting_player_hash.
	/// </summary>
	[HideInInspector] public PlayerData m_supporting_player;

	[SerializeField] private TweenPosition m_support_player_stats_tween;
    [SerializeField] private TweenPosition m_human_player_stats_tween;

	[SerializeField] private GameObject m_sample_pitch;
	[SerializeField] private Camera m_overlayCamera;

	/// <summary>
	/// True while no chance is running. PlayChance clears it and the end of ChanceFinished sets it
	/// again; ProcessMatchChanceEvent waits on it, and GoalScored ignores goals while it is true.
	/// </summary>
	protected bool m_is_ready_to_play = true;

	/// <summary>
	/// In debug mode this makes Start show the walk-on instead of playing the chance, and makes
	/// ChanceFinished still mask the background and hide players.
	/// </summary>
	public bool m_simulate_match_sequencing;
	/// <summary>
	/// Skips the background unmask and, in debug mode, the automatic PlayChance unless this is a
	/// tutorial.
	/// </summary>
	[SerializeField] private bool m_debug_scene_mode;
	public string m_chance_name = "Chance Name";
	/// <summary>
	/// Overwritten on import; set to 0 when the chance JSON has no aim_zoom.
	/// </summary>
	[Range (0, 10)]public float m_aim_zoom = 5f;
	/// <summary>
	/// Rebuilt from both teams by PlayChance, HideAllPlayersInScene and ImportMatchChance;
	/// OnBallShoot and StartChanceComponents walk it.
	/// </summary>
	private List<MatchPlayer> m_players;
	private bool m_players_preloaded;

	/// <summary>
	/// These per-chance flags are all cleared by Reset at the start of PlayChance.
	/// </summary>
	public bool m_goal_scored;
	public GoalTrigger.GoalArea GoalAreaScoredIn => m_goalAreaScoredIn;
	private GoalTrigger.GoalArea m_goalAreaScoredIn;
	private bool m_chance_finished;
	private bool m_shot_taken;
	private bool m_shot_on_target;

	public bool m_is_tutorial;
	protected bool m_is_crowd_disabled;

	[HideInInspector] public float m_head_cam_recording_timescale;

	const float CHANCE_TOOLS_VERSION_NUMBER = 1.1f;

	/// <summary>
	/// Key under which the ball path data sits in a chance's JSON.
	/// </summary>
	const string BALL_MANAGER_DATA_KEY = "BALLPATH_DATA";
	const string BALL_MANAGER_DATA_KEY_DEBUG = "BALLPATH_DEBUG_DATA";
	public const float PLAYER_CAMERA_NEAR_PLANE_DISTANCE = 0.09f;
	public const float PLAYER_CAMERA_FOV = 100f;

	public const string MATCH_CHANCE_RESOURCES_FOLDER_PATH = "ChanceJSONFiles";
	public const string TUTORIAL_CHANCE_RESOURCES_FOLDER_PATH = "TutorialChanceJSONFiles";

	public MatchChanceLookTargetList lookTargetList;
	public int stadiumUpgradeLevel = 0;
	protected StadiumLocationGroups m_stadiumLocation;

	/// <summary>
	/// Assigned in OnEnable only while playing.
	/// </summary>
	private static MatchChanceManager m_instance;
	public  static MatchChanceManager Instance => m_instance;

	public PlayerData SupportingPlayer => m_supporting_player;
	public PLAYER_POSITIONS HumanPlayerPosition => m_attacking_team.GetPlayerPosition(m_human_player.MatchPlayer);
	public bool PlayersPreloaded => m_players_preloaded;

	public Action GoalScoredEvent { get; set; }
	public Action MatchChanceLoaded { get; set; }
	public Action MatchChanceStarted { get; set; }

	/// <summary>
	/// Raised with (goal scored, shot on target).
	/// </summary>
	public Action<bool,bool> MatchChanceFinished {get; set;}

	//--------------------- monobehaviour methods ---------------------//

	private void OnEnable()
	{
		if (!Application.isPlaying) {
			return;
		}
		
        // Match events drive chance start; OnDisable removes this handler.
        MatchStateController.MatchEventOccured += HandleMatchEventOccured;

		m_instance = this;
		
		// The sample pitch is removed at runtime so that only the additively loaded stadium shows.
		if (m_sample_pitch!= null) {
			Destroy (m_sample_pitch);
		}
	}

	private void OnDisable()
	{
        MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
	}

	//release any unmanaged memory
	private void OnDestroy()
	{
		if (!Application.isPlaying) {
			return;
		}
		// Tears down what Start set up: both kit textures are destroyed and every handler added in
		// Start is removed.
		Destroy (m_attacking_team.KitTexture);
		Destroy (m_defending_team.KitTexture);

		// When the flick controller is gone, its handlers and the ball's handlers are both left in
		// place.
		if (FlickControlSystemTom.Instance != null) {
			FlickControlSystemTom.Instance.m_OnShootTimerEnded -= BallStopped;
			FlickControlSystemTom.Instance.m_OnShootEvent -= OnBallShoot;
			FlickControlSystemTom.Ball.BallKickFinished -= BallStopped;
			FlickControlSystemTom.Ball.BallKicked -= BallKicked;
			FlickControlSystemTom.Ball.BallOffParabola -= BallOffParabola;
		}

		if (m_goal_trigger != null) {
			m_goal_trigger.OnGoalTrigger -= GoalScored;
		}

		if (m_ball_manager != null) {
			m_ball_manager.ShootingWindowEnteredEvent -= ShootWindowEntered;
			m_ball_manager.ShootingWindowIntroEvent -= ShootWindowLeadIn;
		}

		// Writes the recorded action inputs to prefs on teardown.
		GameData.SaveActionInputsToPrefs();
	}

	//--------------------- public methods ---------------------//

	private void Start()
	{
		if (!Application.isPlaying) {
			return;
		}
		GameData.SetToLowerRes ();
		// In the tutorial the name stays empty, so the check below falls back to the first stadium
		// at upgrade 0; an unknown saved name falls back the same way.
		string stadiumSceneName = string.Empty;
		int upgradeLevel = 0;

		// override stadium for tutorial
		if(!m_is_tutorial)
			GameData.Instance.GetStadiumSceneInfo(out stadiumSceneName, out upgradeLevel);

		if (string.IsNullOrEmpty(stadiumSceneName) || !GameData.stadium_level_names.Contains(stadiumSceneName))
		{
			stadiumSceneName = GameData.stadium_level_names[0];
			upgradeLevel = 0;
		}

		GameData.Instance.ValidateStadiumSceneName(stadiumSceneName);
		// The stadium loads in a coroutine while the rest of Start continues in this frame.
		StartCoroutine(LoadStadiumLevel(stadiumSceneName, upgradeLevel));

		if (CrowdSoundManager.IsInitialized)
		{
			// The crowd sound setup is given the stadium's index in the name list.
			CrowdSoundManager.Instance.Init(GameData.stadium_level_names.IndexOf(stadiumSceneName));
		}
		
		// The goalkeeper stays hidden until ImportMatchChance activates it.
		m_goalkeeper.SetActive (false);
		GameData.CheckInstance ();

		// BallStopped is reached both when the shoot timer runs out and when the kick finishes;
		// ChanceFinished guards against running twice.
		FlickControlSystemTom.Instance.m_OnShootTimerEnded += BallStopped;
		FlickControlSystemTom.Instance.m_OnShootEvent += OnBallShoot;
		FlickControlSystemTom.Ball.BallKickFinished += BallStopped;
		FlickControlSystemTom.Ball.BallKicked += BallKicked;
		FlickControlSystemTom.Ball.BallOffParabola += BallOffParabola;

		m_goal_trigger.OnGoalTrigger += GoalScored;

		m_ball_manager.ShootingWindowEnteredEvent += ShootWindowEntered;
		m_ball_manager.ShootingWindowIntroEvent += ShootWindowLeadIn;

		// Debug mode sets up teams and kits from editor data and may start the chance at once;
		// normal play only preloads players and waits for a match event.
		if (GameData.IsDebugMode) {
			if (m_simulate_match_sequencing) {
                MatchStateController.Instance.ShowWalkOnPitch();
			} else if (!m_debug_scene_mode || m_is_tutorial) {
				PlayChance ();
			}

			m_attacking_team.SetupTeam (TeamManager.ActiveTeam);

			// The debug kit dictionaries hold color strings under shirtColor, shirtSecondColor,
			// shortsColor and socksColor, and a patternIndex that is converted to a kit pattern.
			if (TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly.Count > 0) {
				m_defending_team.KitTexture = KitManager.LoadKit (false, true, false, TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly["shirtColor"].ToString ().StringToColor (), TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly["shirtSecondColor"].ToString ().StringToColor (), TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly["shortsColor"].ToString ().StringToColor (), TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly["socksColor"].ToString ().StringToColor (), (KitManager.KIT_PATTERN)Convert.ToInt32 (TeamInfoEditorView.m_passiveTeamKitInfoDebugOnly["patternIndex"].ToString ()));
			}

			if (TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly.Count > 0) {
				m_goalkeeper.SetupKit (KitManager.LoadKit (false, true, false, TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly["shirtColor"].ToString ().StringToColor (), TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly["shirtSecondColor"].ToString ().StringToColor (), TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly["shortsColor"].ToString ().StringToColor (), TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly["socksColor"].ToString ().StringToColor (), (KitManager.KIT_PATTERN)Convert.ToInt32 (TeamInfoEditorView.m_goalkeeperKitInfoDebugOnly["patternIndex"].ToString ())), Color.black);
			} else {
				m_goalkeeper.SetupKit(Color.black);
			}
		} else if(m_is_tutorial) {
			// only use active team for tutorial
			m_attacking_team.SetupTeam(TeamManager.ActiveTeam);
			m_defending_team.SetupTeam(TeamManager.ActiveTeam);
			// here do the player preloading for the tutorial
			StartCoroutine(PreloadMatchPlayers());
		} else {
			m_attacking_team.SetupTeam (TeamManager.ActiveTeam);
			// always set passive team
			m_defending_team.SetupTeam (TeamManager.PassiveTeam);
			// here do the player preloading for _match_ events
			StartCoroutine(PreloadMatchPlayers());
		}


		// The goalkeeper model comes from the active team in the tutorial and from the passive
		// team otherwise, and takes the defending team's kit number colour.
		if (!m_goalkeeper.HasModelLoaded) {
			if(m_is_tutorial)
				m_goalkeeper.SetModelReference (PlayerManager.LoadMatchPlayer (TeamManager.ActiveTeam.MatchGK.PlayerModelID));
			else
				m_goalkeeper.SetModelReference (PlayerManager.LoadMatchPlayer (TeamManager.PassiveTeam.MatchGK.PlayerModelID));
			m_goalkeeper.SetupKit (m_defending_team.KitNumberColour);
		}

		// Method caching is skipped in debug mode.
		if (!GameData.IsDebugMode) {
			FlickControlSystemTom.Instance.MethodCacheFlickBall ();
			Goalie.Instance.MethodCacheOnGoalShot ();
		}

		// Falls back to any list found in the scene, or else creates a new object that holds one.
		if (lookTargetList == null)
		{
			Debug.LogWarning("Target list is created dynamically in scene " + SceneManager.GetActiveScene().name  + "it should be manually assigned");
			lookTargetList = FindObjectOfType<MatchChanceLookTargetList>();

			if (lookTargetList == null)
			{
				var targetList = new GameObject("MatchChanceLookTargetList");
				lookTargetList = targetList.AddComponent<MatchChanceLookTargetList>();
			}
		}
	}

	/// <summary>
	/// Runs the two team preloads one after the other, so the defending team starts only after the
	/// attacking team is done; PlayersPreloaded turns true only at the end.
	/// </summary>
	private IEnumerator PreloadMatchPlayers()
	{
		// preload back overlay team players and gk
		// this is done because the memory is cleared after we unmask
		// players tints/skins are reset
		// player models are "created" meaning a referecne is returned
		// the match evnet hasn't started so no contunity errors
		yield return StartCoroutine(PreloadTeamPlayers(m_attacking_team, "A_"));

		if (!m_is_tutorial) 
		{
			yield return StartCoroutine(PreloadTeamPlayers(m_defending_team, "D_"));
		}

		m_players_preloaded = true;
	}

	/// <summary>
	/// For each outfield player, reuses the existing MatchPlayer or creates one with the given name
	/// prefix, then deactivates it so it stays hidden until a chance shows it.
	/// </summary>
	private IEnumerator PreloadTeamPlayers(MatchTeam team, string player_prefix)
	{
		MatchPlayer player = null;
		if (team != null && team.OutfieldPlayers != null) 
		{
			foreach (var teamPlayer in team.OutfieldPlayers)
			{
				if (teamPlayer != null) 
				{
					if (teamPlayer.MatchPlayer != null) 
					{
						player = teamPlayer.MatchPlayer;
					} 
					else 
					{
						player = team.AddTeamPlayer (teamPlayer, player_prefix, m_transform);
					}
				}

				if (player != null && player.gameObject != null)
				{
					player.gameObject.SetActive(false);
				}

				// Yielding once per player spreads the model creation over several frames.
				yield return false;
			}
		}
	}

	/// <summary>
	/// Waits for the additive load to complete, then initializes the stadium's location groups with
	/// the upgrade level, or logs a warning if the scene has none.
	/// </summary>
	private IEnumerator LoadStadiumLevel(string stadiumSceneName, int upgradeLevel) 
	{
		yield return SceneManager.LoadSceneAsync(stadiumSceneName, LoadSceneMode.Additive);

		m_stadiumLocation = FindObjectOfType<StadiumLocationGroups>();
		if (m_stadiumLocation != null)
		{
			m_stadiumLocation.Init(upgradeLevel);
		}
		else
		{
			Debug.LogWarning("Loaded stadium " + stadiumSceneName + " scene doesn't have a StadiumLocationLayout component");
		}

		if (!m_debug_scene_mode) {
			BackgroundMask.UnmaskBackground (1.5f);
		}

		// Records how long the trip from the main menu to the match took, in real time.
		GameData.MainMenuToMatchDuration = Time.realtimeSinceStartup - GameData.MainMenuToMatchStartTime;

		// for frame rate, make the stadium the active scene
		var stadiumScene = SceneManager.GetSceneByName(stadiumSceneName);
		// Makes the stadium the active scene once it is loaded.
		SceneManager.SetActiveScene(stadiumScene);

		yield return true;
	}

	/// <summary>
	/// Starts the delayed camera move into the shot, raises breathing and heartbeat to full volume
	/// and lowers the generic crowd to 0.2.
	/// </summary>
	private void ShootWindowLeadIn (float lead_in_camera_offset_time)
	{
		StartCoroutine (StartShootCamTransitionAfterDelay (lead_in_camera_offset_time));

		MasterAudio.SetGroupVolume("Breathing",1f);
		MasterAudio.SetGroupVolume("Heartbeat",1f);
		MasterAudio.SetGroupVolume("CrowdGeneric",0.2f);
	}
		
	/// <summary>
	/// Counts real time rather than scaled time, so a delay of 0.5 still lasts about half a real
	/// second when the time scale is 0.25.
	/// </summary>
	private IEnumerator StartShootCamTransitionAfterDelay(float delay)
	{
		float timer = 0;
		float old_time = Time.realtimeSinceStartup;
		while (timer < delay) 
		{
			timer += Time.realtimeSinceStartup - old_time;
			old_time = Time.realtimeSinceStartup;
			yield return false;
		}
		m_flick_controller.StartShootCameraTransition ();
		// hide all visible parts when blending into shot opportunity
		m_human_player.MatchPlayer.SetPlayerVisiblity(PLAYER_VISIBILITY.NONE);
	}

	/// <summary>
	/// The window is fixed at 2 seconds here. The flick skill is 0.5 in debug mode and the human
	/// player's Skill otherwise.
	/// </summary>
	private void ShootWindowEntered(float duration_real_time)
	{
		// time window the player has to take their shot - now time remaining in ball manager
		float shoot_window_time_s = 2f;
		if (GameData.IsDebugMode) {
			m_flick_controller.EnableFlickShot (shoot_window_time_s, 0.5f);
		} else if (m_human_player != null) {
			m_flick_controller.EnableFlickShot (shoot_window_time_s, m_human_player.Skill);
		}

		// hide all visible parts when shot is ready to be taken
		m_human_player.MatchPlayer.SetPlayerVisiblity(PLAYER_VISIBILITY.NONE);
	}

	/// <summary>
	/// Colliders are switched back on for everyone except the human player once the shot is taken;
	/// the on-target result is passed on by MatchChanceFinished.
	/// </summary>
	private void OnBallShoot(bool onTarget)
	{
		foreach (MatchPlayer player in m_players) 
		{
			if (player != m_human_player.MatchPlayer)
				player.SetColliders (true);
		}
		m_shot_on_target = onTarget;
	}

	/// <summary>
	/// Clears the ready flag first so GoalScored accepts goals, resets the flick controller,
	/// goalkeeper, ball and the per-chance flags, and throws on any missing part before the chance
	/// begins.
	/// </summary>
	public void PlayChance()
	{
		m_is_ready_to_play = false;
		if (m_flick_controller == null)
			throw new Exception ("MatchChanceManager PlayChance - flick_controller is null");

		m_flick_controller.Reset ();

		if (m_goalkeeper == null)
			throw new Exception ("MatchChanceManager PlayChance - m_goalkeeper is null");

		m_goalkeeper.Reset ();

		if (m_ball_manager == null)
			throw new Exception ("MatchChanceManager PlayChance - m_ball_manager is null");
		m_ball_manager.ResetBall ();

		Reset ();

		if (m_human_player != null) {
			if (m_human_player.MatchPlayer == null)
				throw new Exception ("MatchChanceManager PlayChance - m_human_player.MatchPlayer is null");

			m_human_player.MatchPlayer.SetAsHumanPlayer (true);
		} else {
			throw new Exception ("MatchChanceManager PlayChance - m_human_player is null");
		}

		if (m_attacking_team != null) {
			// The list is rebuilt for this chance from both teams.
			m_players = m_attacking_team.GetAllPlayers ();
		} else {
			throw new Exception ("MatchChanceManager PlayChance - m_attacking_team is null");
		}
		if (m_defending_team != null) {
			m_players.AddRange (m_defending_team.GetAllPlayers ());
		} else {
			throw new Exception ("MatchChanceManager PlayChance - m_defending_team is null");
		}

		// In the tutorial the human player's MatchPlayer is appended, so it also receives start
		// state and path.
		if (m_is_tutorial && m_human_player != null) {
			m_players.Add (m_human_player.MatchPlayer);
		}

		// Colliders stay off until OnBallShoot so players cannot block the ball before the shot.
		foreach (MatchPlayer player in m_players) 
		{
			if (player != null)
				player.SetColliders (false);
		}

		if (m_human_player != null) {
			m_human_player.MatchPlayer.ResetHeadCamera ();
			// The player is shown headless so the first-person head camera does not see its own
			// head.
			m_human_player.MatchPlayer.SetPlayerVisiblity (PLAYER_VISIBILITY.HEADLESS);
			CameraManager.SetPlayerCameraReference (m_human_player.MatchPlayer.HeadCamera);

			CameraManager.SwitchCamera (CameraType.FirstPersonPlayer);
		}

		// cache this here once per match chance
		GameData.InitCurrentActionInput(
			new UserActionInput(){
				m_userDeviceName = SystemInfo.deviceName,
				m_matchChanceId = m_chance_name,
				m_timeStamp = DateTime.Now.ToString()
			});

		if(!m_debug_scene_mode)
			BackgroundMask.UnmaskBackground (1.0f);

		// The tutorial waits 0.1 s, holding players in their first animation pose, before the
		// paths start.
		if (m_is_tutorial) {
			// small delay to ensure proper blending
			StartCoroutine (StartChanceComponents (0.1f));
		} else {
			StartCoroutine (StartChanceComponents ());
		}
	}

	//--------------------- private methods ---------------------//

	private IEnumerator StartChanceComponents(float start_intro_delay = 0)
	{
		try
		{
			foreach (MatchPlayer player in m_players) 
			{
				player.SetStartState (true);
			}
		}
		catch (Exception e)
		{
			throw new Exception ("MatchChanceManager - StartChanceComponents() failed whilst setting MatchPlayer start state, chance name: " + m_chance_name, e);                    
		}

		// make sure the players are in the correct first anim pose before the start delay
		if (start_intro_delay > 0) 
		{
			try
			{
				foreach (MatchPlayer player in m_players) 
				{
					player.SetToFirstAnimFrame ();
				}
			}
			catch (Exception e)
			{
				throw new Exception ("MatchChanceManager - StartChanceComponents() failed during delayed animation pose setup, chance name: " + m_chance_name, e);                    
			}

			float timer = 0;
			// This delay uses scaled Time.deltaTime, unlike the shoot camera delay.
			while (timer < start_intro_delay) 
			{
				timer += Time.deltaTime;
				yield return false;
			}
		}

		try
		{
			foreach (MatchPlayer player in m_players) 
			{
				player.PlayPath ();
			}
		}
		catch (Exception e)
		{
			throw new Exception ("MatchChanceManager - StartChanceComponents() failed running play path for players, chance name: " + m_chance_name, e);                    
		}

		if (m_is_tutorial) 
		{
			m_human_player.MatchPlayer.gameObject.SetActive (true);
		}

		try
		{
			m_ball_manager.Play ();
		}
		catch (Exception e)
		{
			throw new Exception ("MatchChanceManager - StartChanceComponents() failed running play path for ball, chance name: " + m_chance_name, e);
		}

		// Listeners learn of the start only after every player path and the ball are running; the
		// breathing and heartbeat loops then begin.
		if (MatchChanceStarted != null) {
			MatchChanceStarted();
		}

		PlayPlayerSounds();
	}

	private void PlayPlayerSounds ()
	{
		MasterAudio.PlaySoundAndForget("Breathing", 0.5f);
		MasterAudio.PlaySoundAndForget("Heartbeat", 0.5f);
	}

	/// <summary>
	/// Rebuilds m_players from both teams and deactivates each player and the goalkeeper; players
	/// are not null-checked here.
	/// </summary>
	public void HideAllPlayersInScene()
	{
		m_players = m_attacking_team.GetAllPlayers ();
		m_players.AddRange (m_defending_team.GetAllPlayers ());

		// not looping through the match team players to prevent a huge amount of cloned player models being created
		foreach (MatchPlayer player in m_players) 
		{
			player.GameObject.SetActive(false);
		}

		m_goalkeeper.SetActive (false);
	}

	// note: not static because json loading is a processor heavy task and don't want it in UI and cleaner to use references
	public void ImportMatchChance(JSONObject json_data)
	{
		// The chance name is read before any other import step so the error messages below can
		// include it.
		if (json_data == null) 
		{
			throw new NullReferenceException ("MatchChanceManager no chance json_data to load");
		}

		// SetHumanPlayer(null) only demotes the current human player and keeps the reference; the
		// team import below picks the new one.
		SetSupportingPlayer (null);
		SetHumanPlayer (null);

		m_chance_name = json_data ["chance_name"].Str;

		// create and initialize ball manager with movement data
		try 
		{
			m_ball_manager.ImportData (json_data [BALL_MANAGER_DATA_KEY]);
		} 
		catch (Exception importExc) 
		{
			throw new Exception ("MatchChanceManager loading ball data failed for chance: " + m_chance_name, importExc);
		}

		try
		{
			// A chance with no goalie_data gives the goalkeeper an empty object.
			m_goalkeeper.ImportData (json_data.Has("goalie_data") ? json_data ["goalie_data"].Obj : new JSONObject ());
		}
		catch (Exception importExc)
		{
			throw new Exception ("MatchChanceManager loading goalie data failed for chance: " + m_chance_name,importExc);
		}
		HideAllPlayersInScene ();

		// Both hashes default to -1 when the key is absent, so no player matches unless its own
		// hash is -1.
		int human_player_hash = -1;
		try
		{
			if (json_data.ContainsKey ("human_player_hash") == true)
			{
				human_player_hash = (int)json_data ["human_player_hash"].Number;
			}
		}
		catch (Exception importExc)
		{
			throw new Exception ("MatchChanceManager failed to set human player: " + m_chance_name, importExc);
		}

		int supporting_player_hash = -1;
		try
		{
			if (json_data.ContainsKey ("supporting_player_hash") == true)
			{
				supporting_player_hash = (int)json_data ["supporting_player_hash"].Number;
			}
		}
		catch (Exception importExc)
		{
			throw new Exception ("MatchChanceManager failed to set supporting player: " + m_chance_name, importExc);
		}

		// initialize teams
		if (json_data.Has("aim_zoom")) 
		{
			m_aim_zoom = (float)json_data ["aim_zoom"].Number;
		} 
		else 
		{
			m_aim_zoom = 0;
		}

		if (m_attacking_team == null) {
			throw new NullReferenceException ("MatchChanceManager m_attacking_team is null");
		}

		// Called for each imported attacking player; one player can match both hashes and become
		// the human and supporting player at once.
		m_attacking_team.ImportData (json_data ["attacking_team_players"], m_transform, "A_", ((json_player_data, new_player_data) =>
		{
			if (json_player_data.ContainsKey ("player_hash") == true)
			{
				if ((int)json_player_data ["player_hash"].Number == human_player_hash)
				{
					SetHumanPlayer (new_player_data);
				}
				if ((int)json_player_data ["player_hash"].Number == supporting_player_hash)
				{
					SetSupportingPlayer (new_player_data);
				}
			}
		}));

		if (m_defending_team == null) {
			throw new NullReferenceException ("MatchChanceManager m_defending_team is null");
		}

		// Defending players are imported without a callback, so the human and supporting players
		// come only from the attacking team.
		m_defending_team.ImportData (json_data ["defending_team_players"], m_transform, "D_");

		// m_players was filled by HideAllPlayersInScene above, so this check only fails if that
		// call failed.
		if (m_players == null) {
			throw new NullReferenceException ("MatchChanceManager m_players is null");
		}

		// Rebuilt after import so the list holds the newly imported players.
		m_players = m_attacking_team.GetAllPlayers ();
		m_players.AddRange (m_defending_team.GetAllPlayers ());

		if (m_goalkeeper == null) {
			throw new NullReferenceException ("MatchChanceManager m_goalkeeper is null");
		}

		m_goalkeeper.SetIdle ();
		m_goalkeeper.SetActive (true);

		if (MatchChanceLoaded != null) {
			MatchChanceLoaded ();
		}
	}

	/// <summary>
	/// Any current human player is demoted first. A null argument leaves m_human_player unchanged,
	/// so only the demotion happens.
	/// </summary>
	public void SetHumanPlayer(PlayerData player)
	{

		//if a player has been previously set, tell them to go back the now created default skin object
		if (m_human_player.MatchPlayer != null) {
			m_human_player.MatchPlayer.SetAsHumanPlayer (false);
		}

		if(player != null)
		{
			m_human_player = player;
		}
	}

	public void SetSupportingPlayer(PlayerData player)
	{
		m_supporting_player = player;
	}

	/// <summary>
	/// Clears the supporting player only when the same reference is passed in.
	/// </summary>
	public void ClearSupportingPlayer(PlayerData player)
	{
		if (player != null)
		{
			if (m_supporting_player == player)
			{
				m_supporting_player = null;
			}
		}
	}

	private void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, object[] args)
	{
		if (matchEvent == MatchStateController.MatchEvent.ActiveMatchChance)
		{			
			StartCoroutine(ProcessMatchChanceEvent());
		}
	}

	/// <summary>
	/// Waits frame by frame until the previous chance has finished, masks the background over 0.2
	/// s, waits that long, then plays the chance, rethrowing failures with the chance name.
	/// </summary>
	private IEnumerator ProcessMatchChanceEvent()
	{
		while (!m_is_ready_to_play)
		{
			// wait until the previous match chance has really finished
			yield return null;
		}

		BackgroundMask.MaskBackground(0.2f);
		yield return new WaitForSeconds(0.2f);

		try
		{
			PlayChance();
		}
		catch (Exception e)
		{
			throw new Exception("MatchChanceManager failed to load match chance - " + m_chance_name, e);
		}
	}

	/// <summary>
	/// ChanceFinished repeats this check after any delay, so two quick stop events still finish the
	/// chance once.
	/// </summary>
	private void BallStopped()
	{
		if (m_chance_finished == false) {
			StartCoroutine (ChanceFinished ());
		}
	}

	/// <summary>
	/// Only marks the shot as taken; BallOffParabola uses this flag to decide whether to watch the
	/// ball's direction.
	/// </summary>
	private void BallKicked()
	{
		m_shot_taken = true;

		// have to remove it straight away as it can't be done in the corotine because of race conditions
		MasterAudio.StopAllOfSound("Breathing");
		MasterAudio.StopAllOfSound("Heartbeat");
	}

	private void BallOffParabola()
	{
		if(m_shot_taken && !m_goal_scored)
		{
			StartCoroutine(CheckBallToGoalTrajectory());
		}
	}

	/// <summary>
	/// Waits a frame, then compares the ball's velocity with the direction to the goal center. With
	/// velocity (0,0,-5) and direction (0,0,10) the dot product is -50, so the ball is moving away
	/// and the chance ends after 0.5 s with a fast exit.
	/// </summary>
	IEnumerator CheckBallToGoalTrajectory()
	{
		yield return false;
		Vector3 ball_to_goal_dir_vec = GameData.GOAL_CENTER_BASE - FlickControlSystemTom.Ball.m_transform_reference.position;
		float dot_product_val = Vector3.Dot (FlickControlSystemTom.Ball.CachedRigidBody.velocity, ball_to_goal_dir_vec);
		if (dot_product_val < 0) {
			StartCoroutine (ChanceFinished (0.5f, true));
		}
	}

	/// <summary>
	/// Only the first goal of a running chance counts. m_goal_scored is set before ChanceFinished
	/// starts, so the missed-goal reactions are skipped. When the mask step is skipped, as in the
	/// tutorial or in debug mode without simulated sequencing, StartCoroutine runs ChanceFinished
	/// through MatchChanceFinished before GoalScoredEvent fires.
	/// </summary>
	public void GoalScored(GoalTrigger.GoalArea goalAreaScoredIn) {
		if (m_is_ready_to_play) {
			Debug.LogWarning ("MatchChanceManager - Goal scored whilst match chance wasn't running!");
			return;
		}

		if(!m_goal_scored)
		{
			m_goal_scored = true;
			m_goalAreaScoredIn = goalAreaScoredIn;
			if(!m_chance_finished)
			{
				StartCoroutine(ChanceFinished());
			}

			if (GoalScoredEvent != null) {
				GoalScoredEvent();
			}

			foreach(MatchPlayer player in m_defending_team.GetAllPlayers())
			{
				player.StartGoalConcededReaction();
			}

			foreach(MatchPlayer player in m_attacking_team.GetAllPlayers())
			{
				player.StartGoalScoredReaction(Vector3.zero);
			}
		}
	}

	/// <summary>
	/// Checked again after the delay, because a goal or ball stop may already have finished the
	/// chance.
	/// </summary>
	public IEnumerator ChanceFinished(float delay = 0, bool speed_exit = false)
	{
		if (m_chance_finished) {
			// only finish once - goal scorer first then scene should call this at the end of the anims
			yield break;
		}

		if (delay > 0) {
			yield return new WaitForSeconds(delay);

			if (m_chance_finished) {
				// only finish once - goal scorer first then scene should call this at the end of the anims
				yield break;
			}
		}

		m_chance_finished = true;

		// Outside debug mode and the tutorial, the overlay camera is turned off so the player clip
		// does not render over the front end.
		if (!GameData.IsDebugMode && !m_is_tutorial) {
			// ensure player clip doesn't render over front end
			m_overlayCamera.enabled = false;
		}

		if (!m_goal_scored) 
		{
			foreach(MatchPlayer player in m_defending_team.GetAllPlayers())
			{
				player.StartGoalMissedReaction(Vector3.zero);
			}

			foreach(MatchPlayer player in m_attacking_team.GetAllPlayers())
			{
				player.StartGoalMissedReaction(Vector3.zero);
			}
		}

		if (!GameData.IsDebugMode || m_simulate_match_sequencing) 
		{
			if (!m_is_tutorial) 
			{
				// The fade takes 1 s on a fast exit and 2 s otherwise; the coroutine waits frame
				// by frame until the mask is fully opaque before hiding players.
				BackgroundMask.MaskBackground (speed_exit ? 1.0f : 2.0f);
				while (BackgroundMask.Opacity < 1.0f)
				{
					yield return null;
				}
			}
		}

		if (!GameData.IsDebugMode || m_simulate_match_sequencing) 
		{
			if(!m_is_tutorial) 
			{
				HideAllPlayersInScene();
			}
		}
			
		if(MatchChanceFinished != null) 
		{
			// Listeners are told the result before the ready flag is set for the next chance.
			MatchChanceFinished(m_goal_scored, m_shot_on_target);
		}

		m_is_ready_to_play = true;

		// The chance's JSON is unloaded by name from the tutorial list or the match list.
		if (!m_is_tutorial) {
			GameData.Instance.match_chance_json_list.UnloadData (m_chance_name);
		} else {
			GameData.Instance.tutorial_chance_json_list.UnloadData (m_chance_name);
		}

		GameData.SaveCurrentActionInput ();
	}

	/// <summary>
	/// Called only from PlayChance, so the flags from the last chance stay readable until the next
	/// one starts.
	/// </summary>
	private void Reset()
	{
		m_goal_scored = false;
		m_chance_finished = false;
		m_shot_taken = false;
		m_shot_on_target = false;
	}

}
