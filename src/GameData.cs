using UnityEngine;
using System;
using System.Collections.Generic;
using EveryplayMiniJSON;

/// <summary>
/// Game-wide state that outlives scene loads: the chance lists, stadium scene names, debug and
/// settings flags, load-time marks and the user's action-input records.
/// </summary>
public class GameData : MonoSingleton<GameData>
{
	public enum CurrencyType
	{
		Coins,
		Diamonds
	}

	/// <summary>
	/// Middle of the goal line on the ground, the point shots are measured against.
	/// </summary>
	public static readonly Vector3 GOAL_CENTER_BASE = new Vector3(0f, 0f, 52.5f);

	/// <summary>
	/// Stadium scenes; each has three upgrade phases (see GetStadiumSceneInfo).
	/// </summary>
	public static List<string> stadium_level_names = new List<string> { "Stadium01", "Stadium02" };

	public const int STADIUM_PHASES_PER_SCENE = 3;
	const float LOW_RES_FACTOR = 0.75f;
	const string ACTION_INPUTS_PREFS_KEY = "UserActionInputs";
	const string EVERYPLAY_PREFS_KEY = "EveryplayEnabled";

	/// <summary>
	/// Halts BallManager.Update while set.
	/// </summary>
	public static bool isChancePaused;

	public ChanceJSONDataList match_chance_json_list;
	public ChanceJSONDataList tutorial_chance_json_list;

	public static bool IsDebugMode { get; set; }
	public static bool IsPostEffects { get; set; } = true;

	public static bool IsEveryplayEnabled
	{
		get { return PlayerPrefs.GetInt(EVERYPLAY_PREFS_KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(EVERYPLAY_PREFS_KEY, value ? 1 : 0); }
	}

	public static float InitToMainMenuStartTime { get; set; }
	public static float SignUpToMainMenuStartTime { get; set; }
	public static float MatchToMainMenuStartTime { get; set; }
	public static float MainMenuToMatchStartTime { get; set; }
	public static float MainMenuToMatchDuration { get; set; }

	private static int s_native_width;
	private static int s_native_height;
	private static UserActionInput s_current_action_input;
	private static List<UserActionInput> s_action_inputs = new List<UserActionInput>();

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		SetupChanceJSONDataLists();
	}

	public static void CheckInstance()
	{
		if (!IsInitialized)
		{
			new GameObject("GameData").AddComponent<GameData>();
		}
	}

	public void SetupChanceJSONDataLists()
	{
		match_chance_json_list = new ChanceJSONDataList(MatchChanceManager.MATCH_CHANCE_RESOURCES_FOLDER_PATH);
		tutorial_chance_json_list = new ChanceJSONDataList(MatchChanceManager.TUTORIAL_CHANCE_RESOURCES_FOLDER_PATH);
	}

	/// <summary>
	/// The active team's stadium id ("stadium_NN", as in the "stadiums" config) counts the phases
	/// from 1: every three phases share one scene. No id gives an empty name.
	/// </summary>
	public void GetStadiumSceneInfo(out string sceneName, out int upgradeLevel)
	{
		sceneName = string.Empty;
		upgradeLevel = 0;
		string stadiumId = TeamManager.ActiveTeam != null ? TeamManager.ActiveTeam.CurrentStadiumID : null;
		int number;
		if (string.IsNullOrEmpty(stadiumId) || !int.TryParse(stadiumId.Substring(stadiumId.LastIndexOf('_') + 1), out number) || number < 1)
		{
			return;
		}
		int sceneIndex = (number - 1) / STADIUM_PHASES_PER_SCENE;
		if (sceneIndex < stadium_level_names.Count)
		{
			sceneName = stadium_level_names[sceneIndex];
			upgradeLevel = (number - 1) % STADIUM_PHASES_PER_SCENE;
		}
	}

	public void ValidateStadiumSceneName(string sceneName)
	{
		if (!stadium_level_names.Contains(sceneName))
		{
			Debug.LogError("GameData - stadium scene " + sceneName + " is not one of the stadium scenes");
		}
	}

	public static void SetToLowerRes()
	{
		CacheNativeRes();
		Screen.SetResolution((int)(s_native_width * LOW_RES_FACTOR), (int)(s_native_height * LOW_RES_FACTOR), true);
	}

	public static void SetToNativeRes()
	{
		CacheNativeRes();
		Screen.SetResolution(s_native_width, s_native_height, true);
	}

	private static void CacheNativeRes()
	{
		if (s_native_width == 0)
		{
			s_native_width = Screen.width;
			s_native_height = Screen.height;
		}
	}

	//--------------------- user action inputs ---------------------//

	public static void InitCurrentActionInput(UserActionInput input)
	{
		s_current_action_input = input;
	}

	/// <summary>
	/// Keeps the current record with the others until they are written to the prefs.
	/// </summary>
	public static void SaveCurrentActionInput()
	{
		if (s_current_action_input != null)
		{
			s_action_inputs.Add(s_current_action_input);
			s_current_action_input = null;
		}
	}

	/// <summary>
	/// Appends the kept records to the JSON list stored in the prefs.
	/// </summary>
	public static void SaveActionInputsToPrefs()
	{
		if (s_action_inputs.Count == 0)
		{
			return;
		}
		List<object> stored = Json.Deserialize(PlayerPrefs.GetString(ACTION_INPUTS_PREFS_KEY, "[]")) as List<object> ?? new List<object>();
		foreach (UserActionInput input in s_action_inputs)
		{
			stored.Add(input.ToDictionary());
		}
		PlayerPrefs.SetString(ACTION_INPUTS_PREFS_KEY, Json.Serialize(stored));
		PlayerPrefs.Save();
		s_action_inputs.Clear();
	}
}
