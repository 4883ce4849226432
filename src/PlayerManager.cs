using UnityEngine;

/// <summary>
/// Loads player models by model id from Resources: "MatchPlayers/<id>" for the match and
/// "FrontEndPlayers/<id>" for the menu, each falling back to the folder's "Default" model.
/// </summary>
public static class PlayerManager
{
	const string MATCH_PLAYERS_PATH = "MatchPlayers/";
	const string FRONT_END_PLAYERS_PATH = "FrontEndPlayers/";
	const string DEFAULT_MODEL = "Default";

	/// <summary>
	/// With no model registered at all, a blank model (no art) stands in.
	/// </summary>
	public static MatchPlayerModel LoadMatchPlayer(string modelId)
	{
		GameObject prefab = LoadPrefab(MATCH_PLAYERS_PATH, modelId);
		if (prefab == null)
		{
			return new GameObject("MatchPlayerModel_" + modelId).AddComponent<MatchPlayerModel>();
		}
		return Object.Instantiate(prefab).GetComponent<MatchPlayerModel>();
	}

	public static MainMenu3DPlayerView LoadFrontEndPlayer(string modelId)
	{
		return Object.Instantiate(LoadPrefab(FRONT_END_PLAYERS_PATH, modelId)).GetComponent<MainMenu3DPlayerView>();
	}

	private static GameObject LoadPrefab(string folder, string modelId)
	{
		GameObject prefab = Resources.Load<GameObject>(folder + modelId);
		return prefab != null ? prefab : Resources.Load<GameObject>(folder + DEFAULT_MODEL);
	}
}
