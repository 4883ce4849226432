using UnityEngine;

/// <summary>
/// The stadium scene's geometry per upgrade phase: only the loaded phase's group is shown.
/// </summary>
public class StadiumLocationGroups : MonoBehaviour
{
	[SerializeField] private GameObject[] m_upgrade_groups = new GameObject[0];

	public void Init(int upgradeLevel)
	{
		for (int i = 0; i < m_upgrade_groups.Length; i++)
		{
			m_upgrade_groups[i].SetActive(i == upgradeLevel);
		}
	}
}
