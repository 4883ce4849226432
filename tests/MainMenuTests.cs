/*
 * Builds main menu scenes by adding the menu, screen, options, settings, news, social and debug
 * views to new GameObjects, with private fields set by name through EngineHost. The tests drive
 * these scenes with frame steps, OnClick messages and changes to slider and toggle values. They
 * then check which objects are active, button colors, label texts, PlayerPrefs, MasterAudio
 * volumes and the URLs EngineHost records as opened. The constructor resets the host, and Dispose
 * fails the test if any exception was logged. The internal static helpers can be used by other
 * test classes in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;
using Screens = MainMenuManager.MainMenuScreens;

// Issue 8: the main menu's screens and its options views, built as the menu scene joins them.
public class MainMenuTests : System.IDisposable
{
	public MainMenuTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Each component gets its own new GameObject. The fields are (name, value) pairs set by name
	/// before the component runs.
	/// </summary>
	internal static T Add<T>(string name, params (string, object)[] fields) where T : Component
	{
		return EngineHost.AddComponent<T>(new GameObject(name), fields);
	}

	/// <summary>
	/// With no parent given, the button stays at the scene root.
	/// </summary>
	internal static UIButton Button(string name, Transform parent = null)
	{
		UIButton button = Add<UIButton>(name);
		button.transform.parent = parent;
		return button;
	}

	/// <summary>
	/// The click is delivered as an OnClick message to the button's object, so any component there
	/// with an OnClick method handles it.
	/// </summary>
	internal static void Click(UIButton button)
	{
		EngineHost.SendMessage(button.gameObject, "OnClick");
	}

	/// <summary>The menu with one screen (content object + bottom button) per id, and the Parse manager.</summary>
	internal static MainMenuManager BuildMenu(bool debugDB, params Screens[] ids)
	{
		// debugDB sets m_isUsingDebugDB, which decides whether the Dev options button shows.
		Add<ParseManager>("ParseManager", ("m_isUsingDebugDB", debugDB));
		// Each screen has one content object, and Shown reports whether it is active.
		ScreenView[] screens = ids.Select(id => Add<ScreenView>(id + "Screen", ("m_screenID", id), ("m_contents", new[] { new GameObject(id + "Contents") }))).ToArray();
		// Shading is turned on so that unselected buttons get a different color from the selected
		// one.
		MainMenuButtonView[] buttons = ids.Select(id => Add<MainMenuButtonView>(id + "Tab", ("m_screenToShow", id), ("m_button", Button(id + "Button")), ("m_isShadedWhenNotSelected", true))).ToArray();
		return Add<MainMenuManager>("MainMenuManager", ("m_screens", screens), ("m_mainMenuButtons", buttons), ("m_loadingTime", Add<UILabel>("LoadingTime")),
			("m_sideMenuElements", new[] { new GameObject("SideMenu") }));
	}

	static bool Shown(MainMenuManager menu, Screens id)
	{
		return EngineHost.GetField<GameObject[]>(menu.GetScreenView(id), "m_contents")[0].activeSelf;
	}

	static Color ButtonColor(MainMenuManager menu, Screens id)
	{
		return EngineHost.GetField<UIButton>(menu.GetMainMenuButtonView(id), "m_button").defaultColor;
	}

	[Fact]
	public void BottomButtonShowsOnlyItsScreenAndShadesItsButton()
	{
		MainMenuManager menu = BuildMenu(false, Screens.Team, Screens.Squad, Screens.Shop);
		List<string> changes = new List<string>();
		menu.MainMenuScreenChanged = (from, to) => changes.Add(from + ">" + to);
		// The 0.2 s before the click lets the menu start up. The checks on the fetched server time
		// and the loading label rely on this.
		EngineHost.Run(0.2f);

		Click(EngineHost.GetField<UIButton>(menu.GetMainMenuButtonView(Screens.Squad), "m_button"));

		// Of the three screens, only Squad's contents are active.
		Assert.Equal(new[] { false, true, false }, new[] { Screens.Team, Screens.Squad, Screens.Shop }.Select(id => Shown(menu, id)));
		Assert.Equal(Screens.Squad, menu.CurrentScreen);
		Assert.Equal(new[] { "Team>Squad" }, changes);
		// The selected button's red channel is more than 1.5 times a shaded button's, and the two
		// shaded buttons are colored alike.
		Assert.True(ButtonColor(menu, Screens.Squad).r > ButtonColor(menu, Screens.Team).r * 1.5f);
		Assert.Equal(ButtonColor(menu, Screens.Team), ButtonColor(menu, Screens.Shop));
		// The server time has arrived and the load time was shown.
		Assert.NotEqual(default(DateTime), menu.LatestFetchedTime);
		Assert.StartsWith("Loading Time: ", EngineHost.GetField<UILabel>(menu, "m_loadingTime").text);
		Assert.Contains("MainMenuBGMusic", DarkTonic.MasterAudio.MasterAudio.SoundsPlayed);
	}

	/// <summary>Options view with four plain entry views of two rows each (Settings, Support, Social, Dev).</summary>
	static MainMenuOptionsView BuildOptions(MainMenuManager menu, out MainMenuOptionsMenuEntryView[] views, out UIButton[] nav)
	{
		// Each entry view's two rows are children of the view and are also set as its m_entries.
		views = Enumerable.Range(0, 4).Select(i =>
		{
			MainMenuOptionsMenuEntryView view = Add<MainMenuOptionsMenuEntryView>("Entries" + i);
			GameObject[] rows = { new GameObject("Row" + i + "a"), new GameObject("Row" + i + "b") };
			Array.ForEach(rows, row => row.transform.parent = view.transform);
			EngineHost.SetField(view, "m_entries", rows);
			return view;
		}).ToArray();
		// The nav buttons line up with the views by index, so nav[3] is the Dev button.
		nav = Enumerable.Range(0, 4).Select(i => Button("Nav" + i)).ToArray();
		return Add<MainMenuOptionsView>("Options", ("m_scrollView", Add<UIScrollView>("Scroll")), ("m_grid", Add<UIGrid>("Grid")), ("m_navButtons", nav),
			("m_newsButton", Button("News")), ("m_exitButton", Button("Exit")), ("m_entryViews", views), ("m_SelecteViewGradientTrans", new GameObject("Gradient").transform),
			("m_selectedViewButtonColor", Color.yellow), ("m_newsViewGO", new GameObject("NewsView")));
	}

	[Fact]
	public void OptionsLendEachViewsRowsToTheGridAndExitReturnsToTeam()
	{
		MainMenuManager menu = BuildMenu(true, Screens.Team, Screens.Options);
		// The menu starts first and is put on the Options screen. Only then is the options view
		// built and stepped, so it starts with Options already current.
		EngineHost.Step();
		menu.CurrentScreen = Screens.Options;
		MainMenuOptionsView options = BuildOptions(menu, out MainMenuOptionsMenuEntryView[] views, out UIButton[] nav);
		UIGrid grid = EngineHost.GetField<UIGrid>(options, "m_grid");
		EngineHost.Step();

		// The side menu is hidden while the options view is shown, and Exit brings it back.
		Assert.False(EngineHost.GetField<GameObject[]>(menu, "m_sideMenuElements")[0].activeSelf);
		for (int i = 0; i < 4; i++)
		{
			// After each nav click, the grid holds exactly that view's rows in order, all active.
			// The clicked button takes the selected color, yellow.
			Click(nav[i]);
			Assert.Equal(views[i].Entries.Select(e => e.transform), grid.GetChildList());
			Assert.All(views[i].Entries, e => Assert.True(e.activeSelf));
			Assert.Equal(Color.yellow, nav[i].defaultColor);
		}

		// News empties the grid and shows the news view object.
		Click(EngineHost.GetField<UIButton>(options, "m_newsButton"));
		Assert.Empty(grid.GetChildList());
		Assert.True(EngineHost.GetField<GameObject>(options, "m_newsViewGO").activeSelf);

		// Exit empties the grid and returns the menu to Team, with Options hidden.
		Click(EngineHost.GetField<UIButton>(options, "m_exitButton"));
		Assert.Empty(grid.GetChildList());
		Assert.Equal(Screens.Team, menu.CurrentScreen);
		Assert.True(Shown(menu, Screens.Team));
		Assert.False(Shown(menu, Screens.Options));
		Assert.True(EngineHost.GetField<GameObject[]>(menu, "m_sideMenuElements")[0].activeSelf);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DevButtonShowsOnlyOnTheDebugDatabase(bool debugDB)
	{
		MainMenuManager menu = BuildMenu(debugDB, Screens.Team, Screens.Options);
		BuildOptions(menu, out _, out UIButton[] nav);
		EngineHost.Step();

		// The Dev button is active only on the debug database, while Social (index 2) shows either
		// way.
		Assert.Equal(debugDB, nav[3].gameObject.activeSelf);
		Assert.True(nav[2].gameObject.activeSelf);
	}

	/// <summary>
	/// The settings view colors each toggle's background sprite grey when off and green when on.
	/// </summary>
	static UIProgressBar Toggle(string name)
	{
		return Add<UIProgressBar>(name, ("backgroundWidget", Add<UISprite>(name + "Background")));
	}

	/// <summary>
	/// The settings view is built with the Parse, Facebook and MasterAudio managers present. One
	/// step lets them all start.
	/// </summary>
	static MainMenuSettingsView BuildSettings()
	{
		Add<ParseManager>("ParseManager");
		Add<FacebookManager>("FacebookManager");
		Add<DarkTonic.MasterAudio.MasterAudio>("MasterAudio");
		MainMenuSettingsView settings = Add<MainMenuSettingsView>("Settings", ("m_volumeSlider", Add<UISlider>("Volume")), ("m_facebookToggle", Toggle("Facebook")),
			("m_everyplayToggle", Toggle("Everyplay")), ("m_pushNotificationToggle", Toggle("Push")), ("m_everyplayStatus", Add<UILabel>("EveryplayStatus")),
			("m_restartTutorialButton", Button("RestartTutorial")), ("m_toggleDisabled", Color.grey), ("m_toggleEnabled", Color.green));
		EngineHost.Step();
		return settings;
	}

	[Fact]
	public void VolumeSliderSetsTheMusicVolumeAndSavesItWhenTheDragEnds()
	{
		MainMenuSettingsView settings = BuildSettings();
		UISlider slider = EngineHost.GetField<UISlider>(settings, "m_volumeSlider");
		// With no saved volume, the slider starts at 1.
		Assert.Equal(1f, slider.value);

		// Moving the slider sets the music group's volume at once. The volume is saved to
		// PlayerPrefs only when the drag ends.
		slider.value = 0.4f;
		Assert.Equal(0.4f, DarkTonic.MasterAudio.MasterAudio.GetGroupVolume("MainMenuBGMusic"));
		Assert.False(PlayerPrefs.HasKey("SoundVolume"));

		slider.onDragFinished();
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundVolume"));
	}

	[Fact]
	public void FacebookToggleDraggedOnFallsBackToOffWhenSignInFails()
	{
		MainMenuSettingsView settings = BuildSettings();
		UIProgressBar toggle = EngineHost.GetField<UIProgressBar>(settings, "m_facebookToggle");
		Assert.Equal(0f, toggle.value);

		// Turning the toggle on colors it green at once. After the drag ends, the failed sign-in
		// sets it back to 0 within 2 s and colors it grey.
		toggle.value = 1f;
		Assert.Equal(Color.green, toggle.backgroundWidget.color);
		toggle.onDragFinished();

		Assert.True(EngineHost.RunUntil(() => toggle.value == 0f, 2f));
		Assert.Equal(Color.grey, toggle.backgroundWidget.color);
	}

	[Fact]
	public void NewsViewShowsTheStoredNewsOrTheFailure()
	{
		// Both objects start inactive. Each time the view object is deactivated and activated
		// again, the view fetches the news anew.
		GameObject container = new GameObject("NewsContainer");
		container.SetActive(false);
		GameObject viewObject = new GameObject("News");
		viewObject.SetActive(false);
		MainMenuNewsView view = EngineHost.AddComponent<MainMenuNewsView>(viewObject, ("m_title", Add<UILabel>("Title")), ("m_imageCaption", Add<UILabel>("Caption")),
			("m_newsFetchStatus", Add<UILabel>("Status")), ("m_mainImage", Add<UITexture>("Image")), ("m_newsContainer", container), ("m_spinner", new GameObject("Spinner")));
		UILabel status = EngineHost.GetField<UILabel>(view, "m_newsFetchStatus");
		GameObject spinner = EngineHost.GetField<GameObject>(view, "m_spinner");

		// Before the Parse manager is up, and then with no news stored, the failure shows.
		viewObject.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => !spinner.activeSelf, 2f));
		Assert.Equal("Failed to retrieve news", status.text);
		// ParseManager is added only after the first failure, and with no News record stored the
		// fetch fails again.
		Add<ParseManager>("ParseManager");
		viewObject.SetActive(false);
		viewObject.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => !spinner.activeSelf, 2f));
		Assert.Equal("Failed to retrieve news", status.text);
		Assert.False(container.activeSelf);

		ParseObject news = new ParseObject("News");
		news["title"] = "Cup draw tonight";
		news["mainImageCaption"] = "The trophy";
		// The News record is stored before the next activation. The view then shows its title and
		// caption, shows the container and hides the status label.
		news.SaveAsync().Wait();
		viewObject.SetActive(false);
		viewObject.SetActive(true);

		Assert.True(EngineHost.RunUntil(() => !spinner.activeSelf, 2f));
		Assert.Equal("Cup draw tonight", EngineHost.GetField<UILabel>(view, "m_title").text);
		Assert.Equal("The trophy", EngineHost.GetField<UILabel>(view, "m_imageCaption").text);
		Assert.True(container.activeSelf);
		Assert.False(status.gameObject.activeSelf);
	}

	[Fact]
	public void SocialButtonOpensThePageInTheBrowserWithoutTheApp()
	{
		// There are five buttons, indexed by SocialPage values.
		UIButton[] buttons = Enumerable.Range(0, 5).Select(i => Button("Social" + i)).ToArray();
		Add<MainMenuSocialView>("Social", ("m_socialButtons", buttons));
		EngineHost.Step();

		Click(buttons[(int)MainMenuSocialView.SocialPage.Twitter]);

		// Exactly one URL is opened, the Twitter page.
		Assert.Equal(new[] { "https://twitter.com/examplegame" }, EngineHost.OpenedURLs);
	}

	[Fact]
	public void PostEffectsButtonFlipsTheSettingAndItsLabel()
	{
		// Every button field of the debug view gets its own button. Only m_postEffectsToggle gets
		// the one with a label child.
		string[] names = { "m_debugSceneButton", "m_deleteParseUserButton", "m_matchSimButton", "m_configRefreshButton", "m_restoreAccount",
			"m_testNotification", "m_startTutorial", "m_postEffectsToggle", "m_inviteFBFriendButton", "m_shareBranchLink" };
		UIButton toggle = Button("PostEffects");
		UILabel label = Add<UILabel>("PostEffectsLabel");
		label.transform.parent = toggle.transform;
		// The starting value is read first, so the test holds whichever setting is current. After
		// the step, the label shows that setting.
		bool before = GameData.IsPostEffects;
		Add<MainMenuDebugView>("Debug", names.Select(n => (n, (object)(n == "m_postEffectsToggle" ? toggle : Button(n)))).ToArray());
		EngineHost.Step();
		Assert.Equal(before ? "Post Effects : On" : "Post Effects : Off", label.text);

		// Each click flips the setting and its label. The second click puts the setting back to
		// what it was before the test.
		Click(toggle);
		Assert.Equal(!before, GameData.IsPostEffects);
		Assert.Equal(before ? "Post Effects : Off" : "Post Effects : On", label.text);
		Click(toggle);
		Assert.Equal(before, GameData.IsPostEffects);
	}
	/// <summary>
	/// Fails the test if any exception was logged while it ran.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }
}
