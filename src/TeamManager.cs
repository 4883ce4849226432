using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Holds the user's team (Active) and the opponent (Passive) for every scene, and saves the user's
/// team on the game server.
/// </summary>
public class TeamManager : MonoSingleton<TeamManager>
{
	public enum TeamID
	{
		Active,
		Passive,
		// Both names mean the user's team.
		Player = Active
	}

	/// <summary>Raised after ActiveTeam is the new team.</summary>
	public static event Action ActiveTeamChanged;

	static Team s_activeTeam;

	public static Team ActiveTeam
	{
		get { return s_activeTeam; }
		set
		{
			s_activeTeam = value;
			if (ActiveTeamChanged != null)
			{
				ActiveTeamChanged();
			}
		}
	}

	public static Team PassiveTeam { get; set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		// The teams belong to the manager's lifetime.
		if (Instance == this)
		{
			s_activeTeam = null;
			PassiveTeam = null;
		}
	}

	/// <summary>
	/// Saves the active team; the callback (may be null) gets whether the server stored it.
	/// </summary>
	public void SaveActiveTeam(Action<bool> callback)
	{
		StartCoroutine(WaitForSave(ActiveTeam.SaveAsync(), callback));
	}

	IEnumerator WaitForSave(Task save, Action<bool> callback)
	{
		while (!save.IsCompleted)
		{
			yield return null;
		}
		if (save.IsFaulted)
		{
			Debug.LogError("Saving the team failed: " + save.Exception);
		}
		if (callback != null)
		{
			callback(!save.IsFaulted);
		}
	}
}
