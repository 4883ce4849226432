/*
 * Tests the stadium picker over the shipped stadium config for a team with 20,000 coins and 10
 * diamonds. The constructor builds the status label, an upgrade pop-up, a notification manager
 * with a generic pop-up, the main menu (from MainMenuTests) and the picker. Open lets the picker
 * build its panels and then centres one by sending OnTriggerEnter with that panel's collider. Buy
 * clicks a buy button and accepts the pop-up. ParseCloud.AcceptPurchases decides whether that
 * purchase goes through.
 */
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;
using static MainMenuTests;

// Issue 9: the stadium picker over the shipped config, buying and equipping for the active team.
public class StadiumPickerTests : System.IDisposable
{
	readonly Team m_team;
	readonly StadiumPickerView m_picker;
	readonly StadiumUpgradePopUpView m_popUp;

	public StadiumPickerTests()
	{
		EngineHost.Reset();
		Add<TeamManager>("TeamManager");
		// 20,000 coins cover the 12,000 for Town Ground but not the 45,000 for City Arena, and 10
		// diamonds fall short of its 40.
		m_team = new Team { Name = "Rovers", Coins = 20000, Diamonds = 10 };
		TeamManager.ActiveTeam = m_team;
		Add<GenericStatusLabel>("Status", ("m_label", Add<UILabel>("StatusLabel")), ("m_inputBlocker", new GameObject("Blocker")));
		m_popUp = PopUp<StadiumUpgradePopUpView>(("m_name", Add<UILabel>("Name")), ("m_phase", Add<UILabel>("Phase")), ("m_sprite", Add<UISprite>("Sprite")));
		Add<InGameNotificationManager>("Notifications", ("m_genericPopUp", PopUp<GenericPopUpView>()));
		BuildMenu(false, MainMenuManager.MainMenuScreens.Team, MainMenuManager.MainMenuScreens.Shop);
		m_picker = Add<StadiumPickerView>("Picker", ("m_centerOnChild", Add<UICenterOnChild>("Center")), ("m_grid", Add<UIGrid>("Grid")),
			("m_upgradePanelTemplate", PanelTemplate()), ("m_popUpView", m_popUp), ("m_buyWithCoinButton", Button("BuyCoins")), ("m_buyWithDiamButton", Button("BuyDiamonds")),
			("m_equipStadiumButton", Button("Equip")), ("m_buyWithCoinLabel", Add<UILabel>("BuyCoinsLabel")), ("m_buyWithDiamLabel", Add<UILabel>("BuyDiamondsLabel")),
			("m_capacityLabel", Add<UILabel>("Capacity")), ("m_multiplierLabel", Add<UILabel>("Multiplier")), ("m_coinCostLabel", Add<UILabel>("CoinCost")),
			("m_diamondCostLabel", Add<UILabel>("DiamondCost")), ("m_stadiumNameLabel", Add<UILabel>("StadiumName")), ("m_stadiumPhaseLabel", Add<UILabel>("StadiumPhase")));
	}

	static T PopUp<T>(params (string, object)[] fields) where T : GenericPopUpView
	{
		GameObject content = new GameObject("Content");
		content.SetActive(false);
		// The given fields are joined with the fields every pop-up needs. The content container
		// starts inactive, as it does when the pop-up is closed.
		return Add<T>(typeof(T).Name, fields.Concat(new (string, object)[] { ("m_message", Add<UILabel>("Message")), ("m_acceptButtonLabel", Add<UILabel>("AcceptLabel")),
			("m_cancelButtonLabel", Add<UILabel>("CancelLabel")), ("m_cancelButton", Button("Cancel")), ("m_acceptButton", Button("Accept")),
			("m_contentContainer", content), ("m_inputBlocker", new GameObject("InputBlocker")) }).ToArray());
	}

	/// <summary>The inactive panel the scene holds: sprite, trigger collider, the view and its icons.</summary>
	static GameObject PanelTemplate()
	{
		GameObject panel = new GameObject("PanelTemplate");
		panel.SetActive(false);
		panel.AddComponent<UISprite>();
		panel.AddComponent<BoxCollider>();
		// Each icon is a child of the panel, so a cloned panel gets its own icons.
		GameObject Child(string name) { GameObject child = new GameObject(name); child.transform.parent = panel.transform; return child; }
		EngineHost.AddComponent<StadiumView>(panel, ("m_lockIcon", Child("Lock")), ("m_ownedIcon", Child("Owned")), ("m_equippedIcon", Child("Equipped")),
			("m_debugDescription", Child("Description").AddComponent<UILabel>()));
		return panel;
	}

	T Field<T>(object target, string name) { return EngineHost.GetField<T>(target, name); }
	string Text(string label) { return Field<UILabel>(m_picker, label).text; }
	string Status() { return Field<UILabel>(Object.FindObjectOfType<GenericStatusLabel>(), "m_label").text; }
	/// <summary>
	/// For each panel, whether the named icon object is active.
	/// </summary>
	bool[] Icons(string icon) { return m_picker.StadiumViews.Select(v => Field<GameObject>(v, icon).activeSelf).ToArray(); }

	void Open(int centredPanel)
	{
		// Running 0.3 s lets the picker build its panels before one is centred.
		EngineHost.Run(0.3f);
		EngineHost.SendMessage(m_picker.gameObject, "OnTriggerEnter", m_picker.StadiumViews[centredPanel].GetComponent<Collider>());
	}

	void Buy(string button)
	{
		Click(Field<UIButton>(m_picker, button));
		Click(Field<UIButton>(m_popUp, "m_acceptButton"));
		// The run after accepting gives the purchase and save time to complete.
		EngineHost.Run(0.2f);
	}

	[Fact]
	public void PanelsFollowTheConfigAndTheCentredPanelFillsTheDetails()
	{
		EngineHost.Run(0.3f);

		Assert.Equal(new[] { "Local Park", "Town Ground", "City Arena", "National Stadium" }, m_picker.StadiumViews.Select(v => v.Name));
		Assert.Equal(new[] { "01", "02", "03", "01" }, m_picker.StadiumViews.Select(v => v.Phase));
		Assert.Equal(new[] { true, false, false, false }, m_picker.StadiumViews.Select(v => v.Purchased));
		Assert.Equal(new[] { true, false, false, false }, Icons("m_equippedIcon"));
		Assert.Equal(new[] { false, false, true, true }, Icons("m_lockIcon"));
		Assert.Equal("stadium_01", m_team.CurrentStadiumID);
		// Local Park is owned and equipped, so its coin buy button is hidden.
		Assert.Equal(new[] { "LOCAL PARK", "PHASE 01", "1,500", "x 1" }, new[] { Text("m_stadiumNameLabel"), Text("m_stadiumPhaseLabel"), Text("m_capacityLabel"), Text("m_multiplierLabel") });
		Assert.False(Field<UIButton>(m_picker, "m_buyWithCoinButton").gameObject.activeSelf);

		EngineHost.SendMessage(m_picker.gameObject, "OnTriggerEnter", m_picker.StadiumViews[1].GetComponent<Collider>());
		// Town Ground costs 12,000 coins or 40 diamonds, and the coin button repeats the coin
		// cost.
		Assert.Equal(new[] { "TOWN GROUND", "PHASE 02", "8,500", "x 1.2", "12,000", "40", "12,000" },
			new[] { "m_stadiumNameLabel", "m_stadiumPhaseLabel", "m_capacityLabel", "m_multiplierLabel", "m_coinCostLabel", "m_diamondCostLabel", "m_buyWithCoinLabel" }.Select(Text));
		Assert.True(Field<UIButton>(m_picker, "m_buyWithCoinButton").isEnabled);

		EngineHost.SendMessage(m_picker.gameObject, "OnTriggerEnter", m_picker.StadiumViews[2].GetComponent<Collider>());
		Assert.Equal("45,000", Text("m_coinCostLabel"));
		// City Arena's 45,000 is more than the 20,000 coins held, so the coin button is disabled.
		Assert.False(Field<UIButton>(m_picker, "m_buyWithCoinButton").isEnabled);
	}

	[Fact]
	public void AcceptedPurchaseOwnsEquipsUnlocksAndSaves()
	{
		ParseCloud.AcceptPurchases = true;
		Open(1);

		Buy("m_buyWithCoinButton");

		Assert.Equal("Purchase successful", Status());
		Assert.Equal(new[] { "stadium_02" }, m_team.Inventory);
		// 20,000 - 12,000 = 8,000.
		Assert.Equal(8000, m_team.Coins);
		Assert.Equal(new[] { false, true, false, false }, Icons("m_equippedIcon"));
		// Local Park now shows as owned rather than equipped, and the newly equipped Town Ground
		// shows no owned icon.
		Assert.Equal(new[] { true, false, false, false }, Icons("m_ownedIcon"));
		// Buying Town Ground unlocks City Arena, leaving only National Stadium locked.
		Assert.Equal(new[] { false, false, false, true }, Icons("m_lockIcon"));
		Assert.False(Field<UIButton>(m_picker, "m_buyWithCoinButton").gameObject.activeSelf);
		// The saved team read back through ParseQuery carries the new stadium.
		Assert.Equal("stadium_02", new ParseQuery<Team>("Team").FirstAsync().Result.CurrentStadiumID);
	}

	[Fact]
	public void RefusedPurchaseChangesNothing()
	{
		Open(1);

		Buy("m_buyWithCoinButton");

		Assert.Equal("Failed to purchase stadium", Status());
		Assert.Empty(m_team.Inventory);
		Assert.Equal(20000, m_team.Coins);
		Assert.Equal("stadium_01", m_team.CurrentStadiumID);
		Assert.False(m_picker.StadiumViews[1].Purchased);
		Assert.Equal(new[] { false, false, true, true }, Icons("m_lockIcon"));
	}

	[Fact]
	public void TooFewDiamondsOffersTheShop()
	{
		Open(1);
		GenericPopUpView popUp = InGameNotificationManager.Instance.GenericPopUp;

		Click(Field<UIButton>(m_picker, "m_buyWithDiamButton"));

		// The upgrade pop-up's content is not shown. The generic pop-up offers the shop instead.
		Assert.False(Field<GameObject>(m_popUp, "m_contentContainer").activeSelf);
		Assert.Equal("Not enough Diamonds to buy upgrade.\n\nGet more Diamonds in the Shop", Field<UILabel>(popUp, "m_message").text);
		Assert.Equal("Shop", Field<UILabel>(popUp, "m_acceptButtonLabel").text);
		Click(Field<UIButton>(popUp, "m_acceptButton"));
		Assert.Equal(MainMenuManager.MainMenuScreens.Shop, MainMenuManager.Instance.CurrentScreen);
	}

	[Fact]
	public void EquipOnAnOwnedStadiumMovesTheEquippedIcon()
	{
		// Town Ground is owned in advance, so centring it shows the equip button instead of the
		// buy buttons.
		m_team.Inventory.Add("stadium_02");
		Open(1);
		UIButton equip = Field<UIButton>(m_picker, "m_equipStadiumButton");
		Assert.True(equip.gameObject.activeSelf);

		Click(equip);

		Assert.Equal("stadium_02", m_team.CurrentStadiumID);
		Assert.Equal(new[] { false, true, false, false }, Icons("m_equippedIcon"));
		Assert.Equal(new[] { true, false, false, false }, Icons("m_ownedIcon"));
	}
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }
}
