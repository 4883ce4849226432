using UnityEngine;

/// <summary>
/// The reputation ladder: each step is reached at its reputation threshold.
/// </summary>
public class LadderManager : MonoSingleton<LadderManager>
{
	// Ascending reputation needed for each ladder step, one per ladder star.
	[SerializeField] int[] m_repThresholds = { 100, 250, 500, 1000, 1750, 2750, 4000, 5500, 7500, 10000, 13000, 16500 };

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>The highest step whose threshold the reputation reaches, -1 below the first.</summary>
	public int GetLadderIndexByRepThreshold(int reputation)
	{
		int index = -1;
		while (index + 1 < m_repThresholds.Length && reputation >= m_repThresholds[index + 1])
		{
			index++;
		}
		return index;
	}
}
