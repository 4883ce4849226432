using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Per side and difficulty tier, the match chances (name, conversion percentage) read from the
/// data file Resources/MatchChanceTables. GetNextChanceByDifficultyTier cycles through a tier.
/// </summary>
public class MatchChanceOrganizer : MonoSingleton<MatchChanceOrganizer>
{
	public enum ChanceTableType
	{
		ACTIVE_TEAM,
		PASSIVE_TEAM
	}

	const string TABLES_RESOURCE = "MatchChanceTables";

	// The scene may hand its own tables; otherwise the shipped file is read.
	[SerializeField] TextAsset m_chanceTables;

	Dictionary<ChanceTableType, List<KeyValuePair<string, float>>[]> m_tables;
	Dictionary<ChanceTableType, int[]> m_nextIndices;

	void Awake()
	{
		Instance = this;
		LoadTables(m_chanceTables != null ? m_chanceTables : Resources.Load<TextAsset>(TABLES_RESOURCE));
	}

	/// <summary>
	/// The file holds, for each ChanceTableType name, an array of tiers, each an array of
	/// { "name": chance name, "value": conversion percentage }.
	/// </summary>
	void LoadTables(TextAsset tablesAsset)
	{
		JSONObject json = JSONObject.Parse(tablesAsset.text);
		m_tables = new Dictionary<ChanceTableType, List<KeyValuePair<string, float>>[]>();
		m_nextIndices = new Dictionary<ChanceTableType, int[]>();

		foreach (ChanceTableType table in new[] { ChanceTableType.ACTIVE_TEAM, ChanceTableType.PASSIVE_TEAM })
		{
			JSONArray tiers = json.GetArray(table.ToString());
			List<KeyValuePair<string, float>>[] chances = new List<KeyValuePair<string, float>>[tiers.Length];
			for (int i = 0; i < tiers.Length; ++i)
			{
				chances[i] = new List<KeyValuePair<string, float>>();
				foreach (JSONValue chance in tiers[i].Array)
				{
					chances[i].Add(new KeyValuePair<string, float>(chance.Obj.GetString("name"), (float)chance.Obj.GetNumber("value")));
				}
			}
			m_tables[table] = chances;
			m_nextIndices[table] = new int[tiers.Length];
		}
	}

	/// <summary>
	/// The next chance of that tier, cycling; Value is the chance's conversion percentage, 0 to 100.
	/// </summary>
	public KeyValuePair<string, float> GetNextChanceByDifficultyTier(int tier, ChanceTableType table)
	{
		List<KeyValuePair<string, float>>[] tiers = m_tables[table];
		int[] nextIndices = m_nextIndices[table];
		KeyValuePair<string, float> chance = tiers[tier][nextIndices[tier]];
		nextIndices[tier] = (nextIndices[tier] + 1) % tiers[tier].Count;
		return chance;
	}
}
