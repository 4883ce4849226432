using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The chance files of one Resources folder, by chance name (the file name is the chance_name).
/// A chance is parsed when first asked for and kept until UnloadData drops it.
/// </summary>
public class ChanceJSONDataList
{
	private readonly Dictionary<string, TextAsset> m_files = new Dictionary<string, TextAsset>();
	private readonly Dictionary<string, JSONObject> m_loaded = new Dictionary<string, JSONObject>();

	public ChanceJSONDataList(string resourcesFolder)
	{
		foreach (TextAsset file in Resources.LoadAll<TextAsset>(resourcesFolder))
		{
			m_files[file.name] = file;
		}
	}

	/// <summary>
	/// The chance's parsed JSON, or null when the folder has no chance of that name.
	/// </summary>
	public JSONObject GetData(string chanceName)
	{
		JSONObject data;
		if (!m_loaded.TryGetValue(chanceName, out data))
		{
			TextAsset file;
			if (!m_files.TryGetValue(chanceName, out file))
			{
				return null;
			}
			data = JSONObject.Parse(file.text);
			m_loaded[chanceName] = data;
		}
		return data;
	}

	public void UnloadData(string chanceName)
	{
		m_loaded.Remove(chanceName);
	}
}
