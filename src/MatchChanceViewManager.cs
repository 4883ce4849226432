/*
 * Switches the in-match UI panels in response to match-state events, and runs the tactics (squad)
 * view together with its cooldown. A click only sets a flag, and Update opens the view on a later
 * frame. Opening the view stops the match ticker. Closing it clears the squad list, restores the
 * panels, resumes play after kickoff and starts a cooldown that keeps the tactics button disabled.
 * Banners at pre-match and half time open the tactics view when they finish. Goals play the
 * scoreboard video, and the end of that video brings the match panels back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MatchChanceViewManager : MonoSingleton<MatchChanceViewManager>
{
	#region Inspector variables.

	/// <summary>
	/// Panels are addressed by index: the tactics view shows only index 2, a match chance shows 0
	/// and 3, and the result screen shows all but 1.
	/// </summary>
	[SerializeField] GameObject[]		m_panelGOs;
	[SerializeField] GameObject			m_stateView;
	[SerializeField] MatchTimeView		m_matchTimeView;
	[SerializeField] ScoreboardVideoView m_scoreboardVideoView;
	[SerializeField] GameObject			m_tacticsButtonObject;
	[SerializeField] ShootingPlayerView m_shootingPlayerView;
	[SerializeField] InGameSquadView 	m_squadView;
	[SerializeField] GameObject 		m_blobPlayers;
	[SerializeField] InMatchBannerView 	m_inMatchBannerView;
	[SerializeField] UISprite 			m_cooldownSprite;

	#endregion

	#region Member variables.

	private bool m_wantTacticsOpen;
	/// <summary>
	/// Set at half time so that the next ResumeMatch event shows the second-half banner once.
	/// </summary>
	private bool m_resumedFromHalfTime;
	UIButton m_tacticsButton;

	#endregion
	
	void Awake()
	{
		// Sets the singleton instance in Awake, so it exists before any Start method reads it.
		Instance = this;
	}

	void Start()
	{
		MatchStateController.MatchEventOccured += MatchEventOccuredHandler;
		ScoreboardVideoView.ScoreboardEndedCallback += ScoreboardEndedCallback;

		if(m_tacticsButtonObject != null)
		{
			NGUITools.SetActive(m_tacticsButtonObject, true);
			m_tacticsButton = m_tacticsButtonObject.GetComponent<UIButton>();
			// The button starts visible but disabled, with the cooldown sprite shown; the
			// MatchStart event enables it.
			m_tacticsButton.isEnabled = false;
			NGUITools.SetActive(m_cooldownSprite.gameObject, true);
			EventDelegate.Add(m_tacticsButton.onClick, HandleTacticsClicked);
		}
	}

	void OnDestroy()
	{
		MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
		ScoreboardVideoView.ScoreboardEndedCallback -= ScoreboardEndedCallback;
	}

	void ScoreboardEndedCallback()
	{
		for (int i = 0; i < m_panelGOs.Length; ++i)
		{
			NGUITools.SetActiveSelf(m_panelGOs[i], true);
		}

		NGUITools.SetActiveSelf(m_stateView, true);
		m_matchTimeView.ToggleView(true);

		AnalyticsManager.TrackScreen("MatchStateView");
	}

	void HandleTacticsClicked()
	{
		// The button stays disabled until a cooldown ends or a ResumeMatch or MatchStart event
		// enables it again, so repeated clicks cannot queue the view twice.
		m_tacticsButton.isEnabled = false;
		m_wantTacticsOpen = true;
	}

	/// <summary>
	/// Pauses the match clock and shows only panel 2. It subscribes to the squad view's close
	/// event, and HideTacticsView removes that subscription again.
	/// </summary>
	void ShowTacticsView(bool useTimer, bool ignoreSubstitions = false)
	{
		MatchStateController.Instance.StopTicker();

		if (m_blobPlayers != null)
		{	
			m_blobPlayers.SetActive(false);
		}

		for (int i = 0; i < m_panelGOs.Length; ++i)
		{
			NGUITools.SetActiveSelf(m_panelGOs[i], i == 2);
		}
		
		m_squadView.Init(useTimer, ignoreSubstitions, 0f);
		InGameSquadView.OnCloseView += HandleOnCloseView;
	}

	void Update()
	{
		// Waits until a MatchStateController instance exists, because ShowTacticsView stops its
		// ticker.
		if ((MatchStateController.Instance != null) && m_wantTacticsOpen)
		{
			m_wantTacticsOpen = false;
			ShowTacticsView(true);
		}
	}

	void HandleOnCloseView(bool subbed)
	{
		HideTacticsView();

		// No cooldown runs when the view closes at minute 0, for example after the pre-match
		// tactics.
		if(MatchStateController.IsInitialized && MatchStateController.Instance.CurrentMinute != 0)
		{
			StartCoroutine(ShowCooldownTimer());
		}
	}

	IEnumerator ShowCooldownTimer()
	{
		m_tacticsButton.isEnabled = false;
		NGUITools.SetActive(m_cooldownSprite.gameObject, true);
		// Fill falls by 0.2 per second, so a full sprite takes 5 seconds to empty. Once the button
		// is enabled, the fill is reset to 1 for the next run.
		while(m_cooldownSprite.fillAmount > 0)
		{
			m_cooldownSprite.fillAmount -= Time.deltaTime * 0.2f;
			yield return null;
		}
		m_tacticsButton.isEnabled = true;
		NGUITools.SetActive(m_cooldownSprite.gameObject, false);
		m_cooldownSprite.fillAmount = 1;
	}

	void HideTacticsView()
	{
		m_squadView.ClearList();

		for (int i = 0; i < m_panelGOs.Length; ++i)
		{
			NGUITools.SetActiveSelf(m_panelGOs[i], true);
		}
		if (m_blobPlayers != null)
		{
			m_blobPlayers.SetActive(true);
		}
		InGameSquadView.OnCloseView -= HandleOnCloseView;

		// Play resumes only after kickoff; at minute 0 the MatchStart event starts the match
		// instead.
		if(MatchStateController.Instance.CurrentMinute > 0)
		{
			MatchStateController.Instance.ResumeMatch();
		}
	}

	void MatchEventOccuredHandler(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
	{
		switch(matchEvent)
		{
			case MatchStateController.MatchEvent.GoalScored:
				// The video plays only when five args are passed and args[4] is true.
				if(args.Length == 5 && args[4] != null && (bool)args[4])
				{
					// The speed is rounded before the threshold check, so 79.6 mph becomes 80 and
					// plays HotShot.
					int shootingSpeed = Mathf.RoundToInt(FlickControlSystemTom.Instance.ShotSpeedInMPH);

					m_scoreboardVideoView.Play((shootingSpeed >= 80) ? ScoreboardEvent.HotShot
						: ScoreboardEvent.Goal,
						new Dictionary<string, object>()
						{
							{ "shootingPlayerName", MatchStateController.Instance.ActiveTeamShootingPlayer.Name },
							{ "shootingSpeed", shootingSpeed },
							{ "activeTeamScore", MatchStateController.Instance.ActiveTeamScore },
							{ "passiveTeamScore", MatchStateController.Instance.PassiveTeamScore }
						}, MatchChanceManager.Instance.GoalAreaScoredIn == GoalTrigger.GoalArea.Bottom
						? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally);
				}
				break;
			case MatchStateController.MatchEvent.GoalMissed:
				// After a miss, the match panels, the state view and the clock come back.
				for (int i = 0; i < m_panelGOs.Length; ++i)
				{
					NGUITools.SetActiveSelf(m_panelGOs[i], true);
				}

				NGUITools.SetActiveSelf(m_stateView, true);
				m_matchTimeView.ToggleView(true);
				break;
			case MatchStateController.MatchEvent.PrematchView:
				m_inMatchBannerView.OnFinished += HandleOnFinishedPreMatch;
				m_inMatchBannerView.Init("PRE-MATCH");
				break;
			case MatchStateController.MatchEvent.WalkOnPitch:
				// Starts a recording only when Everyplay is enabled, the device supports it and no
				// recording is already running.
				if (GameData.IsEveryplayEnabled && AppHandler.IsDeviceSupportedByEveryplay && !Everyplay.IsRecording())
				{
					Everyplay.StartRecording();
				}
				CameraManager.SwitchCamera(CameraType.StadiumCam);
				for (int i = 0; i < m_panelGOs.Length; ++i)
				{
					NGUITools.SetActiveSelf(m_panelGOs[i], true);
				}

				NGUITools.SetActiveSelf(m_stateView, true);
				m_matchTimeView.ToggleView(true);
				break;
			case MatchStateController.MatchEvent.ActiveMatchChance:
				m_shootingPlayerView.Hide();
				m_matchTimeView.ToggleView(false);
				NGUITools.SetActiveSelf(m_stateView, false);
				for (int i = 0; i < m_panelGOs.Length; ++i)
				{
					NGUITools.SetActiveSelf(m_panelGOs[i], i == 0 || i == 3);
				}
				AnalyticsManager.TrackScreen("MatchChanceView");
				break;
			case MatchStateController.MatchEvent.Tick:
				if (args.Length == 1)
				{
					// Passes the whole minute, its fractional part and args[0]; for example, a
					// minute of 12.75 gives 12.75, 0.75 and args[0].
					m_matchTimeView.StartTimer(minute, minute - ((int)minute), (float)args[0]);
				}
				break;
			case MatchStateController.MatchEvent.MatchResolved:
				m_matchTimeView.ToggleView(false);
				NGUITools.SetActiveSelf(m_stateView, false);
				for (int i = 0; i < m_panelGOs.Length; ++i)
				{
					NGUITools.SetActiveSelf(m_panelGOs[i], i != 1);
				}
				AnalyticsManager.TrackScreen("MatchResultView");
				break;

			case MatchStateController.MatchEvent.ActiveMatchChanceBuildUp:
				// Stops any running cooldown so the button stays disabled through the chance
				// build-up.
				StopAllCoroutines();
				m_tacticsButton.isEnabled = false;
				m_squadView.Hide();
				break;
			
			case MatchStateController.MatchEvent.ResumeMatch:
				if(m_resumedFromHalfTime)
				{
					m_inMatchBannerView.Init("SECOND HALF");
					m_resumedFromHalfTime = false;
				}
				// A fill other than 1 means an earlier cooldown was cut short; it restarts from
				// the current fill rather than from full.
				if(m_cooldownSprite.fillAmount != 1)
				{
					StartCoroutine(ShowCooldownTimer());
				}
				else
				{
					m_tacticsButton.isEnabled = true;
				}
				break;
			
			case MatchStateController.MatchEvent.MatchStart:
				m_inMatchBannerView.Init("KICK OFF");
				m_tacticsButton.isEnabled = true;
				NGUITools.SetActive(m_cooldownSprite.gameObject, false);
				break;
			
			case MatchStateController.MatchEvent.MatchEnded:
				StopAllCoroutines();
				m_tacticsButton.isEnabled = false;
				m_inMatchBannerView.Init("FULL TIME");
                m_tacticsButton.isEnabled = false;
				break;
			
			case MatchStateController.MatchEvent.PlayerInjured:
				
				// Only a heavy injury forces the tactics view open.
				Player injuredPlayer = (Player)args[0];
				if (injuredPlayer != null)
				{
					if (injuredPlayer.CurrentInjury.CurrentInjurySeverity == Player.InjurySeverity.Heavy)
					{
						ShowTacticsView(true, false);
					}
				}
				break;
			
			case MatchStateController.MatchEvent.PlayerBooked:
				if(args.Length >= 4)
				{
					// Opens the tactics view when args[0] is 2 and args[3] names the active team.
					if((int)args[0] == 2 && args[3].ToString() == TeamManager.ActiveTeam.Name)
					{
						ShowTacticsView(true, false);
					}
				}
				break;

			case MatchStateController.MatchEvent.HalfTime:
				// Cancels any cooldown. The ResumeMatch event after the break re-enables the
				// button or restarts the cooldown.
				StopAllCoroutines();
				m_tacticsButton.isEnabled = false;
				m_resumedFromHalfTime = true;
				m_inMatchBannerView.OnFinished += HandleOnFinishedBanner;
				m_inMatchBannerView.Init("HALF TIME");
				break;

			default:
				return;
		}

	}

	#region Event Handling 

	void HandleOnFinishedPreMatch()
	{
		// Removes itself first, so that later banners do not reopen the tactics view; the
		// pre-match tactics open with substitutions ignored.
		m_inMatchBannerView.OnFinished -= HandleOnFinishedPreMatch;
		ShowTacticsView(true, true);
	}

	void HandleOnFinishedBanner()
	{
		m_inMatchBannerView.OnFinished -= HandleOnFinishedBanner;
		ShowTacticsView(true);
	}

	#endregion

}
