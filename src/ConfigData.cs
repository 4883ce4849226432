using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's remote config, shipped as Resources/Config.json. Values are plain JSON data
/// (dictionaries, lists, numbers, strings, booleans) as EveryplayMiniJSON reads and writes them.
/// </summary>
public static class ConfigData
{
	private const string CONFIG_RESOURCE_PATH = "Config";

	private static Dictionary<string, object> s_data;

	public static T GetConfigData<T>(string key)
	{
		return GetConfigData<T>(key, default(T));
	}

	/// <summary>
	/// The value under key, or defaultValue when the config has no such key or it is of another type.
	/// </summary>
	public static T GetConfigData<T>(string key, T defaultValue)
	{
		if (s_data == null)
		{
			RefreshConfigData();
		}

		object value;
		return s_data.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
	}

	/// <summary>
	/// Reads the config file again, replacing the values served so far.
	/// </summary>
	public static void RefreshConfigData()
	{
		TextAsset configFile = Resources.Load<TextAsset>(CONFIG_RESOURCE_PATH);
		s_data = EveryplayMiniJSON.Json.Deserialize(configFile.text) as Dictionary<string, object>;
		Debug.Log("ConfigData: loaded " + s_data.Count + " keys");
	}
}
