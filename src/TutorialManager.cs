using System;
using UnityEngine;

/// <summary>
/// Keeps which tutorials the user has finished (PlayerPrefs flags) and restarts them all on request.
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>
{
	[SerializeField]
	private string[] m_tutorialFlags = { "MainMenuTutorialComplete", "MatchTutorialComplete", "SquadTutorialComplete" };

	public event Action OnResetAllTutorials;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Clears every tutorial's completed flag, so each plays again, and tells the listeners.
	/// </summary>
	public void ResetAllTutorials()
	{
		foreach (string flag in m_tutorialFlags)
		{
			PlayerPrefs.DeleteKey(flag);
		}

		if (OnResetAllTutorials != null)
		{
			OnResetAllTutorials();
		}
	}
}
