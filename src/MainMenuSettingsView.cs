/*
 * Settings page of the options screen, covering music volume, the Facebook link, Everyplay
 * recording and push notifications, plus a tutorial restart. Start reads each control's state from
 * saved prefs or the services, then subscribes handlers that write changes back; OnDestroy removes
 * the same handlers. Each on/off control is a progress bar used as a 0-or-1 switch, with its
 * background colour showing the state.
 */
using UnityEngine;

public class MainMenuSettingsView : MainMenuOptionsMenuEntryView
{
    [SerializeField]
    private UISlider m_volumeSlider;

    [SerializeField]
    private UIProgressBar m_facebookToggle;

    [SerializeField]
    private UIProgressBar m_everyplayToggle;

    [SerializeField]
    private UIProgressBar m_pushNotificationToggle;

    [SerializeField]
    private UILabel m_everyplayStatus;

    [SerializeField]
    private UIButton m_restartTutorialButton;

    [SerializeField]
    private Color m_toggleDisabled = Color.white;

    [SerializeField]
    private Color m_toggleEnabled = Color.white;

    private void Start()
    {
        // Initial values are set before any handler is added, so filling in the controls writes
        // nothing back to prefs or services.
        m_volumeSlider.value = PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : DarkTonic.MasterAudio.MasterAudio.GetGroupVolume("MainMenuBGMusic");
        m_facebookToggle.value = Parse.ParseFacebookUtils.IsLinked(Parse.ParseUser.CurrentUser) ? 1 : 0;

        NGUITools.SetActiveSelf(m_everyplayToggle.gameObject, AppHandler.IsDeviceSupportedByEveryplay);

        // Checked after the activation above, so it follows the device support result. Unsupported
        // devices get the status text instead.
        if (m_everyplayToggle.isActiveAndEnabled)
        {
            m_everyplayToggle.value = GameData.IsEveryplayEnabled ? 1 : 0f;
            m_everyplayToggle.backgroundWidget.color = m_everyplayToggle.value == 1 ? m_toggleEnabled : m_toggleDisabled;
        }
        else
        {
            m_everyplayStatus.text = "EVERYPLAY : [000000] NOT SUPPORTED";
        }
                      
        m_pushNotificationToggle.value = ParseManager.Instance.AreParsePushNotificationsEnabled ? 1 : 0f;
        m_pushNotificationToggle.backgroundWidget.color = m_pushNotificationToggle.value == 1 ? m_toggleEnabled : m_toggleDisabled;

        EventDelegate.Add(m_volumeSlider.onChange, HandleVolumeSliderChanged);
        m_volumeSlider.onDragFinished += HandleVolumeSliderDragFinished;

        m_facebookToggle.onDragFinished += HandleFacebookToggleDragged;
        EventDelegate.Add(m_facebookToggle.onChange, HandleFacebookToggleChanged);

        EventDelegate.Add(m_everyplayToggle.onChange, HandleEveryplayToggleChanged);
        EventDelegate.Add(m_pushNotificationToggle.onChange, HandlePushNotificationToggleChanged);
        EventDelegate.Add(m_restartTutorialButton.onClick, HandleRestartTutorialButtonClicked);
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(m_volumeSlider.onChange, HandleVolumeSliderChanged);
        m_volumeSlider.onDragFinished -= HandleVolumeSliderDragFinished;

        m_facebookToggle.onDragFinished -= HandleFacebookToggleDragged;
        EventDelegate.Remove(m_facebookToggle.onChange, HandleFacebookToggleChanged);

        EventDelegate.Remove(m_everyplayToggle.onChange, HandleEveryplayToggleChanged);
        EventDelegate.Remove(m_pushNotificationToggle.onChange, HandlePushNotificationToggleChanged);
        EventDelegate.Remove(m_restartTutorialButton.onClick, HandleRestartTutorialButtonClicked);
    }

    private void HandleVolumeSliderChanged()
    {
        if (DarkTonic.MasterAudio.MasterAudio.SafeInstance != null)
        {
            DarkTonic.MasterAudio.MasterAudio.SetGroupVolume("MainMenuBGMusic", m_volumeSlider.value);
        }
    }

    /// <summary>
    /// Volume is applied live while dragging but saved only when the drag ends, reading the value
    /// back from the audio group. MainMenuManager restores this SoundVolume key at start.
    /// </summary>
    private void HandleVolumeSliderDragFinished()
    {
        if (DarkTonic.MasterAudio.MasterAudio.SafeInstance != null)
        {
            PlayerPrefs.SetFloat("SoundVolume", DarkTonic.MasterAudio.MasterAudio.GetGroupVolume("MainMenuBGMusic"));
        }
    }

    /// <summary>
    /// Acts only when the released toggle disagrees with the current link state. Turning it on
    /// links the Parse user, logging in to Facebook first when needed, and any failed step sets the
    /// toggle back to 0. Turning it off logs out and unlinks; a failure restores 1, and a success
    /// shows a warning popup.
    /// </summary>
    private void HandleFacebookToggleDragged()
    {
        bool isAlreadyLinked = Parse.ParseFacebookUtils.IsLinked(Parse.ParseUser.CurrentUser);

        if (m_facebookToggle.value == 1 && !isAlreadyLinked)
        {
            // With no stored Facebook user id, any session is logged out so that the login path
            // below runs.
            if (FacebookManager.Instance.UserID == null || FacebookManager.Instance.UserID == string.Empty)
            {
                Facebook.Unity.FB.LogOut();
            }

            if (!Facebook.Unity.FB.IsLoggedIn)
            {
                StartCoroutine(FacebookManager.Instance.Login((bool loginSuccessful) =>
                {
                    if (loginSuccessful)
                    {
                        StartCoroutine(ParseManager.Instance.LinkAccountToFB((bool isLinkSuccessful) =>
                        {
                            if (!isLinkSuccessful)
                            {
                                m_facebookToggle.value = 0;
                            }
                        }));
                    }
                    else
                    {
                        m_facebookToggle.value = 0;
                    }
                }));
            }
            else
            {
                StartCoroutine(ParseManager.Instance.LinkAccountToFB((bool isSuccessful) =>
                {
                    if (!isSuccessful)
                    {
                        m_facebookToggle.value = 0;
                    }       
                }));
            }
        }
        else if (m_facebookToggle.value == 0 && isAlreadyLinked)
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                Facebook.Unity.FB.LogOut();
            }

            StartCoroutine(ParseManager.Instance.UnlinkAccountToFB((bool isSuccessful) =>
            {
                if (!isSuccessful)
                {
                    m_facebookToggle.value = 1;
                }
                else if (InGameNotificationManager.IsInitialized)
                {
                    InGameNotificationManager.Instance.GenericPopUp.Init("Warning\nUnlinking your Facebook account will remove the ability to retrieve your team on another device if you delete the app", true, null, "CANCEL", "OK");
                }      
            }));
        }
    }

    /// <summary>
    /// Also runs when the link callbacks reset the value, so the colour follows those resets.
    /// </summary>
    private void HandleFacebookToggleChanged()
    {
        m_facebookToggle.backgroundWidget.color = m_facebookToggle.value == 1 ? m_toggleEnabled : m_toggleDisabled;
    }

    private void HandleEveryplayToggleChanged()
    {
        GameData.IsEveryplayEnabled = m_everyplayToggle.value == 1;
        m_everyplayToggle.backgroundWidget.color = m_everyplayToggle.value == 1 ? m_toggleEnabled : m_toggleDisabled;
    }

    private void HandlePushNotificationToggleChanged()
    {
        // The float is truncated: 1 stores 1, and anything below 1, such as 0.99, stores 0.
        PlayerPrefs.SetInt("AreParsePushNotificationsEnabled", (int)m_pushNotificationToggle.value);

        // The choice is saved even when Parse is not initialised; only the live setting waits for
        // it.
        if (ParseManager.IsInitialized)
        {
            ParseManager.Instance.AreParsePushNotificationsEnabled = m_pushNotificationToggle.value == 1;
        }

        m_pushNotificationToggle.backgroundWidget.color = m_pushNotificationToggle.value == 1 ? m_toggleEnabled : m_toggleDisabled;
    }

    private void HandleRestartTutorialButtonClicked()
    {
        if (TutorialManager.IsInitialized)
        {
            TutorialManager.Instance.ResetAllTutorials();
        }
    }
}
