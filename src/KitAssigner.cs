using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dresses the 3D players: each squad slot (1 = the keeper) has its own kit texture, baked once
/// from the team's kit and named after its slot, and kept until a rebake is asked for.
/// </summary>
public class KitAssigner : MonoBehaviour
{
	Dictionary<string, Texture2D> m_bakedKits = new Dictionary<string, Texture2D>();

	/// <summary>Renderer i gets the kit of slot i + 1.</summary>
	public void SetKits(List<SkinnedMeshRenderer> renderers, bool isActiveTeam, bool forceRebake)
	{
		for (int i = 0; i < renderers.Count; i++)
		{
			SetKit(renderers[i], isActiveTeam, i + 1, forceRebake);
		}
	}

	public void SetKit(SkinnedMeshRenderer bodyRenderer, bool isActiveTeam, int slot, bool forceRebake)
	{
		bodyRenderer.material.mainTexture = GetKit(isActiveTeam, slot, forceRebake);
	}

	Texture2D GetKit(bool isActiveTeam, int slot, bool forceRebake)
	{
		string key = (isActiveTeam ? "Active" : "Passive") + slot;
		Texture2D kit;
		if (forceRebake || !m_bakedKits.TryGetValue(key, out kit))
		{
			kit = BakeKit(isActiveTeam ? TeamManager.ActiveTeam : TeamManager.PassiveTeam, slot);
			m_bakedKits[key] = kit;
		}
		return kit;
	}

	static Texture2D BakeKit(Team team, int slot)
	{
		Texture2D kit = KitManager.LoadKit(true, true, false, team.KitShirtColor, team.KitShirtSecondColor, team.KitShortsColor, team.KitSocksColor, (KitManager.KIT_PATTERN)team.KitPattern);
		kit.name = string.Format("Kit {0} #{1}", team.Name, slot);
		return kit;
	}
}
