/*
 * Drives the main menu. It keeps track of the current screen, shows only that screen's view,
 * shades its button, raises change events and records analytics. At scene start it fetches the
 * server time, restores the saved music volume and reports how long the menu took to load. The
 * challenge screen is entered through separate methods that bypass the CurrentScreen setter. Those
 * methods move the 3D player camera to a fixed close-up, and ResetScreenCamera later puts back the
 * placement that was there before. Other views reach this class through the singleton Instance to
 * open player detail popups, toggle side menu elements or input, and free atlases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuManager : MonoSingleton<MainMenuManager>
{
    public enum MainMenuScreens
    {
        Team,
        Squad,
        Ladder,
        TransferMarket,
        Shop,
        Challenge,
        TeamInfoEditor,
        HubView,
        Options
    }

    /// <summary>
    /// Raised with (old screen, new screen) only by the CurrentScreen setter, after the serialized
    /// m_screenChanged event. The challenge switches do not raise it.
    /// </summary>
    public System.Action<MainMenuScreens, MainMenuScreens> MainMenuScreenChanged { get; set; }

    [SerializeField]
    private ScreenView[] m_screens;

    [SerializeField]
    private MainMenuButtonView[] m_mainMenuButtons;

    [SerializeField]
    private UILabel m_loadingTime;

    [SerializeField]
    private GameObject[] m_sideMenuElements;

    [SerializeField]
    private Camera m_3DPlayerCam;

    [SerializeField]
    private TeamView m_fitnessView;

    [SerializeField]
    private ChallengeView m_challengeView;

    [SerializeField]
    private ReputationView m_activeTeamReputationView;
    public ReputationView ActiveTeamReputationView
    {
        get
        {
            return m_activeTeamReputationView;
        }
    }

    [SerializeField]
    private LadderRankView m_activeTeamLadderRankView;
    public LadderRankView ActiveTeamLadderRankView
    {
        get
        {
            return m_activeTeamLadderRankView;
        }
    }

    [SerializeField]
    private UICamera m_UICamera;

    [SerializeField]
    private UIAtlas m_mainMenuAtlas;

    [SerializeField]
    private UIAtlas m_tutorialAtlas;

    [SerializeField]
    private PlayerDetailView m_playerDetailView;

    [SerializeField]
    private PlayerInjuredDetailView m_playerInjuredDetailView;

    [SerializeField]
    private PlayerBannedDetailView m_playerBannedDetailView;

    [SerializeField]
    private UnityEvent m_screenChanged;

    public TeamView FitnessView
    {
        get
        {
            return m_fitnessView;
        }
    }

    private MainMenuScreens m_currentScreen;
    public MainMenuScreens CurrentScreen
    {
        get
        {
            return m_currentScreen;
        }
        set
        {
            // Assigning the screen that is already current does nothing, so events, redraw and
            // analytics are not repeated. Each screen set here is expected to have a view in
            // m_screens and a button in m_mainMenuButtons, because both lookups return null
            // otherwise and their results are used directly.
            if (value != m_currentScreen)
            {
                MainMenuScreens oldValue = m_currentScreen;
                m_currentScreen = value;

                if (m_screenChanged != null)
                {
                    m_screenChanged.Invoke();
                }

                if (MainMenuScreenChanged != null)
                {
                    MainMenuScreenChanged(oldValue, value);
                }

                ToggleScreen(value);
                // Every button is unshaded first, so only the new screen's button stays shaded.
                DisableMainMenuButtons();
                GetMainMenuButtonView(value).ShadeButtonAsSelected(true);

                // HubView and Options are not tracked here. The options view tracks its own pages
                // each time it switches between them.
                if (value != MainMenuScreens.HubView && value != MainMenuScreens.Options)
                {                    
                    AnalyticsManager.TrackScreen(value.ToString());
                }
            }
        }
    }

    private DateTime m_latestFetchedTime;
    public DateTime LatestFetchedTime
    {
        get
        {
            return m_latestFetchedTime;
        }
        set
        {
            // LatestFetchedTimeChanged fires on every assignment, even when the time is unchanged.
            m_latestFetchedTime = value;
            if (LatestFetchedTimeChanged != null)
            {
                LatestFetchedTimeChanged();
            }
        }
    }
    public System.Action LatestFetchedTimeChanged { get; set; }

    /// <summary>
    /// SetScreenCamera saves the camera placement here before the challenge close-up overrides it,
    /// so ResetScreenCamera can put it back.
    /// </summary>
    private Vector3 originalCameraPosition = Vector3.zero;
    private float originalFieldOfView;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        GameData.CheckInstance();
        GameData.SetToNativeRes();

        // The server-time callback ignores isTimeReceived, so the background is unmasked and the
        // music starts either way. Without Parse, neither happens here.
        if (ParseManager.IsInitialized)
        {
            StartCoroutine(ParseManager.Instance.GetCurrentUTCServerTime((bool isTimeReceived, DateTime time) =>
            {
                LatestFetchedTime = time;
                BackgroundMask.UnmaskBackground();
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MainMenuBGMusic");
            }));
        }

        // Restores the volume saved by the settings page's slider, but only if one was saved and
        // the audio system exists.
        if (DarkTonic.MasterAudio.MasterAudio.SafeInstance != null && PlayerPrefs.HasKey("SoundVolume"))
        {
            DarkTonic.MasterAudio.MasterAudio.SetGroupVolume("MainMenuBGMusic", PlayerPrefs.GetFloat("SoundVolume"));
        }

        // Read before TrackSceneLoadTime resets the sign-up mark.
        if (GameData.SignUpToMainMenuStartTime != 0f)
        {
            AnalyticsManager.TrackTiming("SceneLoadingTime", Time.realtimeSinceStartup, "timeToReachMainMenuViaInit", "loadTime");
        }

        TrackSceneLoadTime();
    }

    /// <summary>
    /// Reports one scene load time. It picks the start mark in priority order (sign-up, then match,
    /// then init) and zeroes the mark it used, so a later menu load cannot measure from it again.
    /// For example, a sign-up mark of 12.0 with realtimeSinceStartup at 15.5 gives 3.5 seconds
    /// under signUpToMainMenuLoadTime, and the label reads "Loading Time: 3.50".
    /// </summary>
    private void TrackSceneLoadTime()
    {
        string analyticsCategory = string.Empty;
        float sceneLoadTime = 0;

        if (GameData.SignUpToMainMenuStartTime != 0f)
        {
            analyticsCategory = "signUpToMainMenuLoadTime";
            sceneLoadTime = Time.realtimeSinceStartup - GameData.SignUpToMainMenuStartTime;
            GameData.SignUpToMainMenuStartTime = 0f;
        }
        else if (GameData.MatchToMainMenuStartTime != 0f)
        {
            analyticsCategory = "matchToMainMenuLoadTime";
            sceneLoadTime = Time.realtimeSinceStartup - GameData.MatchToMainMenuStartTime;
            GameData.MatchToMainMenuStartTime = 0f;
        }
        else
        {
            // Also reached when the init mark is zero; the result is then simply the seconds since
            // startup.
            analyticsCategory = "initToMainMenuLoadTime";
            sceneLoadTime = Time.realtimeSinceStartup - GameData.InitToMainMenuStartTime;
            GameData.InitToMainMenuStartTime = 0f;
        }
        
        AnalyticsManager.TrackTiming("SceneLoadingTime", sceneLoadTime, analyticsCategory, "loadTime");
        m_loadingTime.text = "Loading Time: " + sceneLoadTime.ToString("0.00");
    }

    public void DisableMainMenuButtons()
    {
        foreach (MainMenuButtonView button in m_mainMenuButtons)
        {
            button.ShadeButtonAsSelected(false);
        }
    }

    /// <summary>
    /// Linear search on ScreenToShow that returns the first matching button, or null when no button
    /// is set up for the screen.
    /// </summary>
    public MainMenuButtonView GetMainMenuButtonView(MainMenuScreens screen)
    {
        foreach (MainMenuButtonView button in m_mainMenuButtons)
        {
            if (button.ScreenToShow == screen)
            {
                return button;
            }
        }
        return null;
    }

    public void ToggleMainMenuButton(MainMenuScreens screen, bool isEnabled)
    {
        MainMenuButtonView button = GetMainMenuButtonView(screen);

        button.ToggleButton(isEnabled);
    }

    public ScreenView GetScreenView(MainMenuScreens screen)
    {
        foreach (ScreenView scene in m_screens)
        {
            if (scene.ScreenID == screen)
            {
                return scene;
            }
        }
        return null;
    }

    /// <summary>
    /// Hides every screen before showing the requested one. If several views share a ScreenID, only
    /// the first is shown.
    /// </summary>
    public void ToggleScreen(MainMenuScreens screenToToggleOn)
    {
        foreach(ScreenView screen in m_screens)
        {
            screen.ToggleContents(false);
        }

        GetScreenView(screenToToggleOn).ToggleContents(true);
    }

    /// <summary>
    /// Enters the challenge screen by writing the field directly, skipping the setter. No change
    /// events fire and no menu button is shaded; SetScreenCamera tracks the screen view instead.
    /// The two overloads differ only in how the challenge view is initialised.
    /// </summary>
    public void SwitchToChallengeScreen(bool isLadderMatch, Fixture fixture = null)
    {
        m_currentScreen = MainMenuScreens.Challenge;
        ToggleScreen(MainMenuScreens.Challenge);
        m_challengeView.Init(isLadderMatch, fixture);
        SetScreenCamera();
    }

    public void SwitchToChallengeScreen(string id, int cost)
    {
        m_currentScreen = MainMenuScreens.Challenge;
        ToggleScreen(MainMenuScreens.Challenge);
        m_challengeView.Init(id, cost);
        SetScreenCamera();
    }

    public void ResetScreenCamera()
    {
        // Moves the camera's parent rather than the camera itself, matching what SetScreenCamera
        // saved.
        m_3DPlayerCam.transform.parent.transform.localPosition = originalCameraPosition;
        m_3DPlayerCam.fieldOfView = originalFieldOfView;
    }

    /// <summary>
    /// Saves the camera rig's local position and field of view before overwriting them;
    /// ResetScreenCamera depends on this order. The side menu is hidden, and the active team's
    /// formation is reported along with the screen view.
    /// </summary>
    private void SetScreenCamera()
    {
        originalCameraPosition = m_3DPlayerCam.transform.parent.transform.localPosition;
        originalFieldOfView = m_3DPlayerCam.fieldOfView;
        m_3DPlayerCam.transform.parent.transform.localPosition = new Vector3(7.22f, 4.73f, -6.68f);
        m_3DPlayerCam.fieldOfView = 25.8f;
        ToggleSideMenuElements(false);
        string eventName = "FormationSetTeamScreen";
        Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();
        parametersDictionary.Add("formation", TeamManager.ActiveTeam.CurrentFormation);
        AnalyticsManager.TrackEvent(eventName, parametersDictionary);
        AnalyticsManager.TrackScreen(m_currentScreen.ToString());
    }

    public void ToggleSideMenuElements(bool isActive)
    {
        foreach (GameObject element in m_sideMenuElements)
        {
            NGUITools.SetActiveSelf(element, isActive);
        }
    }

    public void ShowPlayerDetailView(Player p, bool isBuying, SquadView squadView = null)
    {
        m_playerDetailView.Init(p, isBuying, squadView);
    }

    public void ShowPlayerInjuredDetailView(Player p)
    {
        m_playerInjuredDetailView.Init(p);
    }

    public void ShowPlayerBannedDetailView(Player p)
    {
        m_playerBannedDetailView.Init(p);
    }

    /// <summary>
    /// Disabling the UI camera component stops NGUI from routing input through it.
    /// </summary>
    public void ToggleInput(bool isEnabled)
    {
        m_UICamera.enabled = isEnabled;
    }

    /// <summary>
    /// Each texture is reached through its atlas, so it is destroyed before the atlas. Both fields
    /// are cleared afterwards.
    /// </summary>
    public void UnloadAtlases()
    {
        NGUITools.Destroy(m_mainMenuAtlas.texture);
        NGUITools.Destroy(m_mainMenuAtlas);
        m_mainMenuAtlas = null;
        NGUITools.Destroy(m_tutorialAtlas.texture);
        NGUITools.Destroy(m_tutorialAtlas);
        m_tutorialAtlas = null;
    }
}
