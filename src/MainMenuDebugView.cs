using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;

/// <summary>
/// Main menu debug view.
/// </summary>
public class MainMenuDebugView : MainMenuOptionsMenuEntryView
{
    #region Serialized Fields
    /// <summary>
    /// The debug start button.
    /// </summary>
    [SerializeField]
    private UIButton m_debugSceneButton;

    /// <summary>
    /// The delete parse user button.
    /// </summary>
    [SerializeField]
    private UIButton m_deleteParseUserButton;

    /// <summary>
    /// The match sim button.
    /// </summary>
    [SerializeField]
    private UIButton m_matchSimButton;

    /// <summary>
    /// The config refresh button.
    /// </summary>
    [SerializeField]
    private UIButton m_configRefreshButton;

    /// <summary>
    /// The restore account button.
    /// </summary>
    [SerializeField]
    private UIButton m_restoreAccount;

    /// <summary>
    /// The test notification button.
    /// </summary>
    [SerializeField]
    private UIButton m_testNotification;

    /// <summary>
    /// The start tutorial button.
    /// </summary>
    [SerializeField]
    private UIButton m_startTutorial;

    /// <summary>
    /// The post effects toggle.
    /// </summary>
    [SerializeField]
    private UIButton m_postEffectsToggle;


    /// <summary>
    /// The facebook friend invite button.
    /// </summary>
    [SerializeField]
    private UIButton m_inviteFBFriendButton;

    /// <summary>
    /// The branch share link button.
    /// </summary>
    [SerializeField]
    private UIButton m_shareBranchLink;
    #endregion

    #region Private Fields
    /// <summary>
    /// The is displaying.
    /// </summary>
    private bool m_isDisplaying = false;
    #endregion

    #region Monobehaviour Callbacks
    /// <summary>
    /// Unity callback on enable.
    /// </summary>
    private void OnEnable()
    {
        // Refreshed on every enable, so the label matches GameData.IsPostEffects whenever the
        // panel is shown.
        UpdatePostEffectsButton();
    }

    /// <summary>
    /// Unity callback after Awake.
    /// </summary>
    private void Start ()
	{
		// Ten handlers; OnDestroy must remove the same ten.
		EventDelegate.Add(m_debugSceneButton.onClick, HandleDebugSceneButtonClick);
		EventDelegate.Add(m_deleteParseUserButton.onClick, HandleDeleteParseUserButtonClick);
		EventDelegate.Add(m_matchSimButton.onClick, HandleMatchSimButtonClick);
		EventDelegate.Add(m_configRefreshButton.onClick, HandleConfigRefreshButtonClicked);
		EventDelegate.Add(m_restoreAccount.onClick, HandleRestoreAccountClicked);
	    EventDelegate.Add(m_testNotification.onClick, HandleNotificationTest);
        EventDelegate.Add(m_startTutorial.onClick, HandleTutorialStartClicked);
		EventDelegate.Add(m_postEffectsToggle.onClick, HandlePostEffectsToggleClick);
	    EventDelegate.Add(m_inviteFBFriendButton.onClick, HandleInviteFBFriendButtonClicked);
	    EventDelegate.Add(m_shareBranchLink.onClick, HandleShareBranchLinkClicked);
	}

    /// <summary>
    /// Unity callback on destroy of this object.
    /// </summary>
    private void OnDestroy()
    {
        EventDelegate.Remove(m_debugSceneButton.onClick, HandleDebugSceneButtonClick);
        EventDelegate.Remove(m_deleteParseUserButton.onClick, HandleDeleteParseUserButtonClick);
        EventDelegate.Remove(m_matchSimButton.onClick, HandleMatchSimButtonClick);
        EventDelegate.Remove(m_configRefreshButton.onClick, HandleConfigRefreshButtonClicked);
        EventDelegate.Remove(m_restoreAccount.onClick, HandleRestoreAccountClicked);
	    EventDelegate.Remove(m_testNotification.onClick, HandleNotificationTest);
        EventDelegate.Remove(m_startTutorial.onClick, HandleTutorialStartClicked);
		EventDelegate.Remove(m_postEffectsToggle.onClick, HandlePostEffectsToggleClick);
	    EventDelegate.Remove(m_inviteFBFriendButton.onClick, HandleInviteFBFriendButtonClicked);
	    EventDelegate.Remove(m_shareBranchLink.onClick, HandleShareBranchLinkClicked);
	}
    #endregion

    #region Private Functions
    /// <summary>
    /// Handles the notification test click.
    /// </summary>
    private void HandleNotificationTest()
    {
    }

	/// <summary>
	/// Handles the post effects toggle click.
	/// </summary>
	private void HandlePostEffectsToggleClick()
	{
		GameData.IsPostEffects = !GameData.IsPostEffects;
		UpdatePostEffectsButton();
	}

	/// <summary>
	/// Updates the post effects button.
	/// </summary>
	private void UpdatePostEffectsButton()
	{
		// A toggle without a child label is left as it is.
		UILabel m_buttonLabel = m_postEffectsToggle.GetComponentInChildren<UILabel>();

		if (m_buttonLabel != null)
		{
			if (GameData.IsPostEffects)
			{
				m_buttonLabel.text = "Post Effects : On";
			}
			else
			{
				m_buttonLabel.text = "Post Effects : Off";
			}
		}
	}

	/// <summary>
	/// Handles the match sim button click.
	/// </summary>
	private void HandleMatchSimButtonClick()
	{
		// Disabled so a repeat click cannot start a second load.
		UIButton.current.isEnabled = false;

		// Must run before LoadScene, which replaces this scene.
		GameData.Instance.SetupChanceJSONDataLists();

		SceneManager.LoadScene("MatchStateTester");
	}

	/// <summary>
	/// Handles the debug scene button click.
	/// </summary>
	private void HandleDebugSceneButtonClick()
	{
		if (UIButton.current != null)
		{
			UIButton.current.isEnabled = false;
		}

        // Set before the load, so the debug scene starts in debug mode.
        GameData.IsDebugMode = true;
        SceneManager.LoadScene("DebugTestScene");
	}

	/// <summary>
	/// Handles the delete parse user button click.
	/// </summary>
	private void HandleDeleteParseUserButtonClick()
	{
		// Hidden first to block repeat clicks. It stays hidden if ParseManager is not initialized.
		NGUITools.SetActiveSelf(m_deleteParseUserButton.gameObject, false);

		if (ParseManager.IsInitialized)
		{
			BackgroundMask.MaskBackground(1.0f, null);

			// On success the mask and the hidden button stay as they are. Only a failed delete
			// restores them.
			StartCoroutine(ParseManager.Instance.DeleteCurrentUser((bool isDeleteUserCompleted) => 
				{
					if (!isDeleteUserCompleted)
					{
						BackgroundMask.UnmaskBackground(1.0f, null);
						NGUITools.SetActiveSelf(m_deleteParseUserButton.gameObject, true);
					}	
				})
			);
		}
	}

	/// <summary>
	/// Handles the config refresh button clicked.
	/// </summary>
	private void HandleConfigRefreshButtonClicked()
	{
		ConfigData.RefreshConfigData();
	}

	/// <summary>
	/// Handles the restore account clicked.
	/// </summary>
	private void HandleRestoreAccountClicked()
	{
	}

    /// <summary>
    /// Handles the tutorial start clicked.
    /// </summary>
    private void HandleTutorialStartClicked()
    {
        // The button stays disabled after the tutorials are reset.
        UIButton.current.isEnabled = false;

        if (TutorialManager.IsInitialized)
        {
            TutorialManager.Instance.ResetAllTutorials();
        }
    }

    /// <summary>
    /// Handles the facebook invite friends button click.
    /// </summary>
    private void HandleInviteFBFriendButtonClicked()
    {
        // The click does nothing until FacebookManager is initialized; the invite result is
        // ignored.
        if (FacebookManager.IsInitialized)
        {
            FacebookManager.Instance.InviteFriend((result) =>
            {

            });
        }
    }

    /// <summary>
    /// Handles the branch share link button click.
    /// </summary>
    private void HandleShareBranchLinkClicked()
    {
        // The click does nothing until BranchManager is initialized.
        if (BranchManager.IsInitialized)
        {
            BranchManager.Instance.ShareReferralLink("Referral Test", "Testing", string.Empty, "http://www.kickoff-app.example");
        }
    }
    #endregion
}
