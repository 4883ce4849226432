using UnityEngine;

public class MatchDayTeamView : MonoBehaviour
{
	#region Inspector variables.

	[SerializeField] UIButton m_healAllPlayersButton;
	[SerializeField] UIButton m_shareTeamScreenshotButton;
	[SerializeField] UIButton m_inviteFriendsButton;

	#endregion

	#region Properties
	private bool AdvertsReady {get{ 
		#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE || UNITY_WSA

		return UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.IsReady();
		#else
		return false;
		#endif
	}}
	#endregion

	void OnEnable()
	{
		if((TeamManager.IsInitialized == true) && (TeamManager.ActiveTeam != null) && m_healAllPlayersButton)
		{
			NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject ,
				!TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit && AdvertsReady);
		}
	}

	void Start()
	{
		// Make sure there's a player change callback so the healall button can be hidden when all players are fit.
		if((TeamManager.IsInitialized == true) && (TeamManager.ActiveTeam != null))
		{
			foreach (Player player in TeamManager.ActiveTeam.Players)
			{
				player.CurrentFitnessStateChanged += HandlePlayeCurrentFitnessStateChanged;
			}
		}

		EventDelegate.Add(m_healAllPlayersButton.onClick , HandleHealAllPlayersButtonClicked);
		EventDelegate.Add(m_shareTeamScreenshotButton.onClick , HandleShareTeamScreenshotButton);
		EventDelegate.Add(m_inviteFriendsButton.onClick , HandleInviteFriendsButtonClicked);
	}

	void OnDestroy()
	{
		if((TeamManager.IsInitialized == true) && (TeamManager.ActiveTeam != null))
		{
			foreach (Player player in TeamManager.ActiveTeam.Players)
			{
				player.CurrentFitnessStateChanged -= HandlePlayeCurrentFitnessStateChanged;
			}
		}

		EventDelegate.Remove(m_healAllPlayersButton.onClick , HandleHealAllPlayersButtonClicked);
		EventDelegate.Remove(m_shareTeamScreenshotButton.onClick , HandleShareTeamScreenshotButton);
		EventDelegate.Remove(m_inviteFriendsButton.onClick , HandleInviteFriendsButtonClicked);
	}

	#region Event Handling
	
	void HandleHealAllPlayersButtonClicked()
	{
		#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE || UNITY_WSA

		if (UnityEngine.Advertisements.Advertisement.isInitialized == true)
		{
			StartCoroutine(UnityAdsManager.ShowAd(
				showResult =>
				{
					if (showResult == UnityEngine.Advertisements.ShowResult.Finished)
					{
						NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject , false);

						if (MainMenuManager.IsInitialized == true)
						{
							// Tell the fitness screen that all player's have been healed so it can hide the
							// Heal All button from the Player Info area.
							MainMenuManager.Instance.FitnessView.HealAll();
							TeamManager.ActiveTeam.HealAllPlayers();
						}
					}

					AnalyticsManager.TrackEvent(
						"unityAds" ,
						new System.Collections.Generic.Dictionary<string, object>()
						{
							{
								"adFinished" ,
								showResult == UnityEngine.Advertisements.ShowResult.Finished
							}
						});
				}));
		}
		#endif
	}

	void HandleShareTeamScreenshotButton()
	{
		if (NativeShareManager.IsInitialized == true)
		{
			m_shareTeamScreenshotButton.isEnabled = false;
			StartCoroutine(NativeShareManager.Instance.ShareScreenshot(
				string.Empty ,
				"werfootball" ,
				string.Empty ,
				true ,
				() => m_shareTeamScreenshotButton.isEnabled = true));
		}
	}

	void HandlePlayeCurrentFitnessStateChanged(Player.FitnessState fitnessState)
	{
		if ((TeamManager.IsInitialized == true) && (TeamManager.ActiveTeam != null) && m_healAllPlayersButton)
		{
			NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject ,
				!TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit && AdvertsReady);
		}
	}

	void HandleInviteFriendsButtonClicked()
	{
		// send invitation via facebook
		FacebookManager.Instance.InviteFriend(delegate (Facebook.Unity.IAppInviteResult result)
		{
			// Log invitation sent to analytics
			AnalyticsManager.TrackEvent("FacebookInviteSentTeamScreen", new System.Collections.Generic.Dictionary<string, object>());
		});
	}
    
	#endregion
}
