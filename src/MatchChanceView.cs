/*
 * Drives the letterbox during a match chance: it is pushed in when a chance starts and pushed out
 * once shooting is enabled.
 */
using UnityEngine;

public class MatchChanceView : MonoBehaviour
{
	#region Member variables.
	[SerializeField] LetterboxView m_letterBoxView;
	
	#endregion
	
	void Start()
	{
		FlickControlSystemTom.Instance.m_OnShootEnabled += HandleShotEnabled;
		MatchChanceManager.Instance.MatchChanceStarted += Reset;
	}
	
	void HandleShotEnabled()
	{
		m_letterBoxView.PushOut();
	}

	void Reset()
	{
		m_letterBoxView.PushIn();
	}

	void OnDestroy()
	{
		FlickControlSystemTom.Instance.m_OnShootEnabled -= HandleShotEnabled;
		MatchChanceManager.Instance.MatchChanceStarted -= Reset;
	}
}
