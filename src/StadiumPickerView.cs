/// <summary>
/// This class is responsible for Populating the Stadium Selection UI
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using EveryplayMiniJSON;

/// <summary>
/// Builds one StadiumView panel per configured stadium under m_grid and tracks which panel is
/// current through m_upgradeIndex. It drives the shared detail labels and the buy and equip buttons
/// from that panel. StadiumView reads this class's panel list when it checks unlock requirements,
/// so the list must be complete before RefreshBanners runs.
/// </summary>
public class StadiumPickerView : MonoBehaviour {

    // Private Const
    private const int SCALEDSIZE = 180;
    private const int STANDARDSIZE = 180;

	// Private Serialized
	[SerializeField] private UICenterOnChild m_centerOnChild;
    [SerializeField] private UILabel m_capacityLabel;
    [SerializeField] private UILabel m_multiplierLabel;
    [SerializeField] private UILabel m_coinCostLabel;
    [SerializeField] private UILabel m_diamondCostLabel;
    [SerializeField] private UIButton m_buyWithCoinButton;
    [SerializeField] private UIButton m_buyWithDiamButton;
    [SerializeField] private UIButton m_equipStadiumButton;
    [SerializeField] private UIGrid m_grid;
    [SerializeField] private UILabel m_stadiumNameLabel;
    [SerializeField] private UILabel m_stadiumPhaseLabel;
    [SerializeField] private GameObject m_upgradePanelTemplate;
    [SerializeField] private StadiumUpgradePopUpView m_popUpView;

    [SerializeField] private UILabel m_buyWithCoinLabel;
    [SerializeField] private UILabel m_buyWithDiamLabel;

	// Private
	private List<StadiumView> m_stadiumViews = new List<StadiumView>();
    /// <summary>
    /// Index into m_stadiumViews of the panel that the labels and buttons describe;
    /// CurrentStadiumView reads it, so it must stay within the list's range.
    /// </summary>
    private int m_upgradeIndex = 0;

    /// <summary>
    /// Exposed so each StadiumView can search its siblings for the stadium it requires.
    /// </summary>
    public List<StadiumView> StadiumViews
    {
        get
        {
            return m_stadiumViews;
        }
    }

    private StadiumView CurrentStadiumView
    {
        get { return m_stadiumViews[m_upgradeIndex]; }
    }

	/// <summary>
	/// MonoBehaviour - Start()
	/// </summary>
	void Start() {
        // The handlers are attached before Init, so the buttons work as soon as SetUpgradeElements
        // shows them; OnDestroy removes the same three.
        EventDelegate.Add(m_buyWithCoinButton.onClick, HandleGoldButtonClicked);
        EventDelegate.Add(m_buyWithDiamButton.onClick, HandleDiamButtonClicked);
        EventDelegate.Add(m_equipStadiumButton.onClick, HandleEquipButtonClicked);
        Init();
	}

	void OnEnable() {
		// Invoke finds the method by its name, so renaming CenterOnCurrentUpgrade silently stops
		// this call without a compile error.
		Invoke("CenterOnCurrentUpgrade", 0.1f);
	}

    /// <summary>
    /// The buy and equip buttons are hidden while this view is disabled; SetUpgradeElements turns
    /// them back on for the centred panel.
    /// </summary>
    void OnDisable() {

        if (m_buyWithCoinButton) {
            m_buyWithCoinButton.gameObject.SetActive(false);
        }
        if (m_buyWithDiamButton) {
            m_buyWithDiamButton.gameObject.SetActive(false);
        }
        if (m_equipStadiumButton) {
            m_equipStadiumButton.gameObject.SetActive(false);
        }
    }

    void OnDestroy() {
        EventDelegate.Remove(m_buyWithDiamButton.onClick, HandleDiamButtonClicked);
        EventDelegate.Remove(m_buyWithCoinButton.onClick, HandleGoldButtonClicked);
        EventDelegate.Remove(m_equipStadiumButton.onClick, HandleEquipButtonClicked);
    }

	/// <summary>
    /// Initialize the upgrade view.
    /// </summary>
    public void Init() {
        // Order matters: RefreshBanners reads the panels that LoadStadiums creates, and centring
        // reads the Equipped state that RefreshBanners settles.
        LoadStadiums();
        RefreshBanners();
		Invoke("CenterOnCurrentUpgrade", 0.1f);
    }

	/// <summary>
    /// Load in data for stadiums
    /// </summary>
    private void LoadStadiums() {
        // Load the JSON data for upgrade statues
        var stadiumData = JSONObject.Parse(Json.Serialize(ConfigData.GetConfigData<object>("stadiums")));
        // Each key of the parsed stadium config becomes a model's Reference; costs start at zero
        // and are filled in from the transaction config below.
        List<StadiumModel> models = new List<StadiumModel>();
        foreach ( var item in stadiumData ) {
            // Grab the data for the particular upgrade
            string stadiumID = item.Key;
            // Each entry is read from its details object, with the fields name, structreq,
            // capacity and rewardmodifier.
            JSONObject stadiumModelData = item.Value["details"].Obj;
            string name = stadiumModelData["name"].Str;
            string structReq = stadiumModelData["structreq"].Str;
            int capacity = (int)stadiumModelData["capacity"].Number;
            float modifier = (float)stadiumModelData["rewardmodifier"].Number;
            StadiumModel model = new StadiumModel(name, stadiumID, structReq, 0, 0, capacity, modifier);
            models.Add(model);
        }

        // The transaction config is converted the same way, with a fallback object passed to the
        // lookup; without an items key, every cost stays zero.
        var transData = JSONObject.Parse(Json.Serialize(ConfigData.GetConfigData<object>("transaction", new object())));
        if ( transData.ContainsKey("items") ) {
            foreach (var item in transData["items"].Obj) {
                foreach (var model in models) {                
                    // A transaction matches a stadium when its item field equals the stadium's
                    // Reference. One transaction whose price lists both coins and diamonds sets
                    // both IDs to the same key. If several transactions match, the last one read
                    // wins for each currency.
                    if (item.Value.ContainsKey("item") && item.Value["item"].Str == model.Reference) {
                        var currencyInfo = item.Value.Obj.GetValue("price").Obj;
                        if (currencyInfo.ContainsKey("coins")) {
                            model.CoinTransactionID = item.Key;
                            model.CoinCost = System.Convert.ToInt32(currencyInfo.GetNumber("coins"));
                        }
                        
                        if (currencyInfo.ContainsKey("diamonds")) {
                            model.DiamondTransactionID = item.Key;
                            model.DiamondCost = System.Convert.ToInt32(currencyInfo.GetNumber("diamonds"));
                        }
                    }
                }
            }
        }

        // Sort models by name reference (this stores phase index)
        models.Sort((a, b) => a.Reference.CompareTo(b.Reference));
        m_stadiumViews.Clear(); 
        // Now generate the panels from the server data
        for ( int i = 0; i < models.Count; i++ ) {
            // Phases cycle 1, 2, 3 over the sorted order; e.g. the fifth model (i = 4) gets phase
            // 2.
            models[i].Phase = ( i % 3 ) + 1;
            GameObject panel = NGUITools.AddChild(m_grid.gameObject, m_upgradePanelTemplate);
            panel.name = models[i].Name;
            var upgradeView = panel.GetComponent<StadiumView>();
            // Bind must come before SetActive and before any property on the view is read, since
            // every property reads the bound model.
            upgradeView.Bind(models[i], this);
            upgradeView.Index = i;
            upgradeView.gameObject.SetActive(true);
            m_stadiumViews.Add(upgradeView);
        }
        // After layout, the first panel in sorted order is always marked owned; with no stadiums
        // configured, indexing it throws.
        m_grid.Reposition();

        // Add in the default upgrade
        m_stadiumViews[0].SetPurchased();
    }

    /// <summary>
    /// Handles the gold button clicked.
    /// </summary>
    private void HandleGoldButtonClicked() {
        PurchaseStadium( GameData.CurrencyType.Coins );
    }

    /// <summary>
    /// Handles the diam button clicked.
    /// </summary>
    private void HandleDiamButtonClicked() {
        PurchaseStadium( GameData.CurrencyType.Diamonds );
    }

    /// <summary>
    /// Handles the equip button clicked.
    /// </summary>
    private void HandleEquipButtonClicked() {
        // Acts on whichever panel is centred at the moment of the click.
        EquipStadium(CurrentStadiumView);
    }

    /// <summary>
    /// Equips the stadium.
    /// </summary>
    private void EquipStadium(StadiumView stadiumView) {
        // Only the ID is stored on the team; every panel then recomputes its icons from it, and
        // the team is saved.
        TeamManager.ActiveTeam.CurrentStadiumID = stadiumView.Model.Reference;
        for ( int i = 0; i < m_stadiumViews.Count; i++ ) {
            m_stadiumViews[i].CheckEquipped();
        }

        MonoSingleton<TeamManager>.Instance.SaveActiveTeam(null);
    }

    /// <summary>
    /// Purchases the stadium upgrade.
    /// </summary>
    /// <param name="currencyType">Currency type.</param>
    private void PurchaseStadium( GameData.CurrencyType currencyType ) {
        // Compares the team's balance in the chosen currency with the current panel's cost; an
        // equal balance is enough.
        bool isEnoughMoney = currencyType == GameData.CurrencyType.Coins ?
            TeamManager.ActiveTeam.Coins >= CurrentStadiumView.Model.CoinCost :
            TeamManager.ActiveTeam.Diamonds >= CurrentStadiumView.Model.DiamondCost;

        if ( isEnoughMoney ) {
            // The confirmation pop-up shows the current panel. The purchase starts only if the
            // player accepts and that panel is unlocked at that moment; otherwise nothing happens.
            m_popUpView.Init( CurrentStadiumView.Name, CurrentStadiumView.Model.Reference, CurrentStadiumView.Phase,"Purchase Upgrade?", accepted => {
                if ( accepted && CurrentStadiumView.Unlocked ) {
                    // Attempt to purchase....
                    // On server confirmation... The reply is for this panel, even if another is
                    // centred by then.
                    StadiumView stadiumView = CurrentStadiumView;
                    GenericStatusLabel.Show( "Contacting store", true, false, 0f );
                    // BuyItem runs as a coroutine on this object and reports success through the
                    // callback; the transaction ID passed matches the chosen currency.
                    StartCoroutine(
                        MonoSingleton<ParseManager>.Instance.BuyItem(
                            currencyType == GameData.CurrencyType.Coins ? 
                                CurrentStadiumView.Model.CoinTransactionID : 
                                CurrentStadiumView.Model.DiamondTransactionID,
                            currencyType,
                            isPurchaseSuccessful => {
                                if ( isPurchaseSuccessful ) {
                                    // Order matters: the panel is marked owned, unlocks are
                                    // recomputed because other panels may require it, the bought
                                    // stadium is equipped, and only then are the buttons
                                    // refreshed, so the equip button stays hidden.
                                    stadiumView.SetPurchased();
                                    RefreshBanners();
                                    EquipStadium(stadiumView);
                                    SetUpgradeElements();
                                    GenericStatusLabel.Show("Purchase successful", true, false, 1.0f);
                                    switch (currencyType) {
                                        case GameData.CurrencyType.Coins:
                                            // The logged amount and transaction ID come from the
                                            // bought panel, in the currency that was used.
                                            FacebookManager.LogCreditSpend(
                                                stadiumView.Model.CoinCost,
                                                stadiumView.Model.CoinTransactionID);
                                            break;
                                        case GameData.CurrencyType.Diamonds:
                                            FacebookManager.LogCreditSpend(
                                                stadiumView.Model.DiamondCost,
                                                stadiumView.Model.DiamondTransactionID);
                                            break;
                                    }
                                } 
                                else {
                                    GenericStatusLabel.Show("Failed to purchase stadium", true, false, 1.0f);
                                }
                            }
                        )
                    );
                }
            });
        } else if( MonoSingleton<InGameNotificationManager>.IsInitialized ) {
            // Without enough funds, a two-button pop-up offers Cancel or Shop, and accepting
            // switches the main menu to the Shop screen; if the notification manager is not
            // initialized, nothing is shown.
            MonoSingleton<InGameNotificationManager>.Instance.GenericPopUp.Init("Not enough "+currencyType.ToString()+" to buy upgrade.\n\nGet more "+currencyType.ToString()+" in the Shop", false, accepted => {
                if( accepted ) {
                    MonoSingleton<MainMenuManager>.Instance.CurrentScreen = MainMenuManager.MainMenuScreens.Shop;
                }
            },
            "Cancel",
            "Shop");
        }
    }

    /// <summary>
    /// Refreshs the banner data on each banner.
    /// </summary>
    private void RefreshBanners() {

        // A team with no stadium gets the first panel's stadium, which LoadStadiums has already
        // marked owned.
        if ( TeamManager.ActiveTeam.CurrentStadiumID == null ) {
            // Pick the first one as default
            TeamManager.ActiveTeam.CurrentStadiumID = m_stadiumViews[0].Model.Reference;
        }

        // Unlocking reads the Purchased flag of the required stadium, so every owned stadium is
        // marked first.
        foreach ( var stadiumView in m_stadiumViews ) {

            // Check if purchased
            if ( TeamManager.ActiveTeam.Inventory.Contains(stadiumView.Model.Reference) ) {
                // Ownership comes from the team inventory holding the stadium's Reference; this
                // pass only ever marks panels as owned, never unmarks them.
                stadiumView.SetPurchased();
            }
        }

        // Second pass: each panel's lock icon and its owned or equipped icon are set from the
        // ownership marked above.
        foreach ( var stadiumView in m_stadiumViews ) {

            // Check unlocked
            stadiumView.CheckUnlock();

            // Check if in use (equip)
            stadiumView.CheckEquipped();
        }
    }

    /// <summary>
    /// Set the behaviours of the popup panel 
    /// </summary>
    private void SetUpgradeElements() {
        // The labels and button captions come from the current panel's formatted properties.
        m_capacityLabel.text = CurrentStadiumView.Capacity.ToString();
        m_multiplierLabel.text = CurrentStadiumView.RewardModifier;
        m_coinCostLabel.text = CurrentStadiumView.CoinCost;
        m_diamondCostLabel.text = CurrentStadiumView.DiamondCost;
        m_stadiumNameLabel.text = CurrentStadiumView.Name.ToUpper();
        m_stadiumPhaseLabel.text = string.Format("PHASE {0}", CurrentStadiumView.Phase); 

        // Both buy buttons are shown first and then narrowed below. Locked panels keep them
        // visible but disabled, owned panels hide them, and the equip button appears only for an
        // owned panel not yet equipped. E.g. an owned, unequipped stadium shows only Equip, while
        // a locked, unowned one shows two disabled buy buttons.
        m_buyWithCoinButton.gameObject.SetActive(true);
        m_buyWithCoinLabel.text = CurrentStadiumView.CoinCost;
        m_buyWithDiamButton.gameObject.SetActive(true);
        m_buyWithDiamLabel.text = CurrentStadiumView.DiamondCost;
        
        // Enable or disable upgrades appropriately
        m_buyWithCoinButton.isEnabled = true;
        m_buyWithDiamButton.isEnabled = true;
        m_equipStadiumButton.gameObject.SetActive(false);
        if ( !CurrentStadiumView.Unlocked ) {
            m_buyWithCoinButton.isEnabled = false;
            m_buyWithDiamButton.isEnabled = false;
        }
        
        // Disable depending on availability
        if ( CurrentStadiumView.Model.Purchased ) {
            // set as purchased and disable the buttons
            m_buyWithCoinButton.gameObject.SetActive(false);
            m_buyWithDiamButton.gameObject.SetActive(false);

            if ( CurrentStadiumView.Model.Purchased && !CurrentStadiumView.Equipped ) {
                m_equipStadiumButton.gameObject.SetActive(true);
            }
        } 
    }

    /// <summary>
    /// Centers on thed current upgrade.
    /// </summary>
    private void CenterOnCurrentUpgrade() {
        // Falls back to the first panel when no panel is equipped.
        m_upgradeIndex = 0;
        StadiumView defaultView = null;
        
        // Determine the current stadium from the Active Team's data (sloppy!)
        foreach(StadiumView view in m_stadiumViews ) {
            if( view != null && view.Equipped ) {
                defaultView = view;
                break;
            }
        } 
        if( defaultView != null ) {
            // Max keeps the index at zero or above.
            m_upgradeIndex = Mathf.Max(m_stadiumViews.IndexOf(defaultView), 0);
        }
        Center(m_upgradeIndex);
    }

	/// <summary>
    /// Centers on the specified panel.
    /// </summary>
    /// <param name="index">Index.</param>
    private void Center( int index ) {
        // CenterOn moves the grid to the panel, and the labels then follow the new index.
        m_centerOnChild.CenterOn(m_stadiumViews[index].transform);     
        SetUpgradeElements();
    }

    /// <summary>
    /// MonoBehaviour - OnTriggerEnter(Collider other)
    /// Handle Child item colliders to parent white box
    /// </summary>
    /// <param name="other">Other.</param>
    private void OnTriggerEnter( Collider other ) {
        // Each panel that enters this trigger area becomes current: it is resized, and its
        // StadiumView's list index drives the labels. The collider must carry a UISprite and a
        // StadiumView from m_stadiumViews; otherwise IndexOf gives -1 and CurrentStadiumView
        // fails.
        UISprite sprite = other.GetComponent<UISprite>();
        sprite.SetDimensions(SCALEDSIZE, SCALEDSIZE);
        m_upgradeIndex = m_stadiumViews.IndexOf(sprite.GetComponent<StadiumView>());
        SetUpgradeElements();
    }

    /// <summary>
    /// MonoBehavior - OnTriggerExit(Collider other)
    /// Handle Child elements to return to normal when departed from the parent area
    /// </summary>
    /// <param name="other">Other.</param>
    private void OnTriggerExit( Collider other ) {
        // Leaving the area only resizes the sprite; the current index stays until another panel
        // enters.
        UISprite sprite = other.GetComponent<UISprite>();
        sprite.SetDimensions(STANDARDSIZE, STANDARDSIZE);
    }
}
