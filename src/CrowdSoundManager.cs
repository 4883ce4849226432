using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The crowd's background noise, louder in the bigger stadiums.
/// </summary>
public class CrowdSoundManager : MonoSingleton<CrowdSoundManager>
{
	const string CROWD_GROUP = "CrowdGeneric";

	[SerializeField] private float m_base_volume = 0.5f;
	[SerializeField] private float m_volume_per_stadium = 0.25f;

	public int StadiumIndex { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// stadiumIndex is the stadium's index in GameData.stadium_level_names.
	/// </summary>
	public void Init(int stadiumIndex)
	{
		StadiumIndex = stadiumIndex;
		MasterAudio.SetGroupVolume(CROWD_GROUP, Mathf.Clamp01(m_base_volume + m_volume_per_stadium * stadiumIndex));
		MasterAudio.PlaySoundAndForget(CROWD_GROUP);
	}
}
