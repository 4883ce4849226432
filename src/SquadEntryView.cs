/*
 * Displays one player row in a squad list. Init stores the player and the owning SquadView, fills
 * the row through RefreshUI, then subscribes to the player's name and price events and to the
 * drag-drop component's events. The drag, hover and tap handlers recolor this row, ask the
 * SquadView to reset the other rows, or open a detail view through the MainMenuManager singleton.
 * ResetColor falls back to colors cached in Awake, so Awake has to run before any recoloring.
 * TeamManager.ActiveTeam supplies the position code, the skill, the best-position check and
 * availability.
 */
using UnityEngine;

public class SquadEntryView : MonoBehaviour {

    [SerializeField]
    private UILabel m_name;
    [SerializeField]
    private UILabel m_position;
    [SerializeField]
    private UILabel m_age;
    [SerializeField]
    private UILabel m_pos;
    [SerializeField]
    private UISprite m_countryFlag;                                            
    [SerializeField]
    private SquadEntryStatusView m_statusView;
    [SerializeField]
    private UISprite[] m_starSprites;
    [SerializeField]
    private UIWidget m_widget;
    [SerializeField]
    private UILabel m_statusText;
    
    //highlight proeprties here
    [SerializeField]
    private UISprite m_backgroundColor;
    [SerializeField]
    private UILabel[] m_highlightableText;
    [SerializeField]
    private Color m_selectedBGColor = Color.yellow;
    [SerializeField]
    private Color m_highlightBGColor = Color.white;
    [SerializeField]
    private Color m_selectedTextColor = Color.black;
    [SerializeField]
    private Color m_highlightTextColor = Color.black;
    [SerializeField]
    private Color m_unavailableTextColor = Color.white;
    [SerializeField]
    private Color m_unavailableBGColor = Color.gray;
    [SerializeField]
    private FitnessView m_fitnessView;

    [SerializeField]
    private GameObject m_bestPositionBackground;

    [SerializeField]
    private bool m_canShowPlayerInfo = true;

    [SerializeField]
    private Color m_defaultStarColor = Color.black;

    private UIDragDropItemNotify m_dragDropItem;
    private Player m_player;
    private SquadView m_squadView;
    private bool m_selected = false;
    /// <summary>
    /// These defaults are replaced in Awake by the background sprite color and the first
    /// highlightable label's color. They are what ResetColor restores.
    /// </summary>
    private Color m_cachedBGColor = Color.black;
    private Color m_cachedTextColor = Color.white;

    public Player Player
    {
        get { return m_player; }
        set { m_player = value; }
    }

    public bool Selected
    {
        get { return m_selected; }
    }

    void Awake()
    {
        m_dragDropItem = GetComponent<UIDragDropItemNotify>();
        // Awake reads this before any handler recolors the row, so the editor-set color becomes
        // the resting color. This requires m_backgroundColor to be assigned.
        m_cachedBGColor = m_backgroundColor.color;
        if (m_highlightableText != null && m_highlightableText.Length > 0)
        {
            m_cachedTextColor = m_highlightableText[0].color;
        }
    }

    /// <summary>
    /// Depends on Awake having filled m_dragDropItem. A second Init without ResetHandlers
    /// subscribes every handler again, so each event would then fire its handler twice.
    /// </summary>
    public void Init(Player p, SquadView squadView)
    {
        m_statusText.text = string.Empty;
        m_player = p;
        m_squadView = squadView;
        RefreshUI();
        m_player.NameChanged += HandlePlayerNameChanged;
        m_player.PriceChanged += HandlePlayerPriceChange;

        m_dragDropItem.OnDraggedOver += HandleOnDraggedOver;
        m_dragDropItem.OnDragging += HandleOnDragging;
        m_dragDropItem.OnDragDropEnded += HandleOnDragDropEnded;
        m_dragDropItem.OnDragDropAborted += HandleOnDragDropAborted;
        m_dragDropItem.OnTap += HandleOnTap;
    }

    /// <summary>
    /// Mirrors the subscriptions made in Init. It has to be called before Init is run again with a
    /// different player.
    /// </summary>
    public void ResetHandlers()
    {
        m_player.NameChanged -= HandlePlayerNameChanged;
        m_player.PriceChanged -= HandlePlayerPriceChange;

        m_dragDropItem.OnDraggedOver -= HandleOnDraggedOver;
        m_dragDropItem.OnDragging -= HandleOnDragging;
        m_dragDropItem.OnDragDropEnded -= HandleOnDragDropEnded;
        m_dragDropItem.OnDragDropAborted -= HandleOnDragDropAborted;
        m_dragDropItem.OnTap -= HandleOnTap;
    }

    public void RefreshUI()
    {
        SetLabels();
        SetCountryFlag();
        SetStatusView();
        SetSkillStars();
		SetFitness ();
        ResetColor();
    }

    private void SetCountryFlag()
    {
        m_countryFlag.spriteName = m_player.Country;
    }

	private void SetFitness()
	{
		m_fitnessView.SetFitness ((int)m_player.CurrentFitnessState);
	}

    private void SetLabels()
    {
        m_name.text = m_player.Name;
        // Takes the first three characters of Position's string form and throws if that string is
        // shorter than three. A value starting with "Goa" becomes "GK" below, since the comparison
        // is lowercased.
        m_position.text = m_player.Position.ToString().Substring(0, 3);

        if (m_position.text.ToLower() == "goa")
        {
            m_position.text = "GK";
        }

        m_pos.text = TeamManager.ActiveTeam.GetPlayerPositionKeyCode(m_player);

        // The age label is optional; rows without one skip it.
        if (m_age != null)
        {
            m_age.text = m_player.Age.ToString();
        }
    }
    
    public string GetDsplayedPosition()
    {
        return m_pos.text;
    }

    private void SetStatusView()
    {
        m_statusView.ShowStatus(this.Player);
    }

    public void ResetColor()
    {
        // Restores the cached colors first, then overrides them when the active team marks the
        // player unavailable. Only this method checks ActiveTeam for null; the others assume it is
        // set.
        SetColors(m_cachedBGColor, m_cachedTextColor);

        if (TeamManager.ActiveTeam != null && TeamManager.ActiveTeam.IsPlayerUnavailableForSubsitution(m_player))
        {
           SetColors (m_unavailableBGColor, m_unavailableTextColor);
        }
    }

    private void SetColors(Color bgColor, Color textColor)
    {
        m_backgroundColor.color = bgColor;
        // Expects m_highlightableText to be non-null. Awake tolerates a null array, but this loop
        // does not.
        for (int i = 0; i < m_highlightableText.Length; i++)
        {
            m_highlightableText[i].color = textColor;
        }
    }

    private void SetSkillStars()
    {
        float skill = TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(m_player);

        // The background is shown when the player is not in his best position.
        NGUITools.SetActive(m_bestPositionBackground, !TeamManager.ActiveTeam.IsInBestPosition(m_player));

        // Each star covers a 20-point band of the truncated skill. With skill 47 and five stars,
        // the bands give 47, 27, 7, -13 and -33. Clamped to 0..20, the stars fill 1, 1, 0.35, 0
        // and 0.
        for (int counter = 0; counter < m_starSprites.Length; counter++)
        {
            m_starSprites[counter].color = m_defaultStarColor;
            int starSkill = (int)skill - (counter * 20);
            starSkill = Mathf.Clamp(starSkill, 0, 20);
            float fillAmount = ((float)starSkill) / 20;
            m_starSprites[counter].fillAmount = fillAmount;
        }
    }

    public void DisplayUnavailable()
    {
        SetColors(m_unavailableBGColor, m_unavailableTextColor);
    }

    private void HandleOnDraggedOver(UIDragDropItemNotify item)
    {
        // Other rows are reset first, so only this row stays highlighted. An unavailable row keeps
        // its reset colors.
        m_squadView.ResetNonSelected();
        if (TeamManager.ActiveTeam.IsPlayerUnavailableForSubsitution(this.Player))
        {
            return;
        }

        // The selected background is used while an item is being dragged over the row, and the
        // highlight background otherwise. Both use the highlight text color.
        if (item.Dragging)
        {
            SetColors(m_selectedBGColor, m_highlightTextColor);
        }
        else
        {
            SetColors(m_highlightBGColor, m_highlightTextColor);
        }
    }

    private void HandleOnTap(UIDragDropItem item)
    {
        // All rows return to their resting colors before the optional detail view opens.
        m_squadView.ResetEntriesColors();
        if (m_canShowPlayerInfo)
        {
            HandleRowTapped();
        }
    }

    private void HandleOnDragDropEnded(UIDragDropItemNotify item, UIDragDropItemNotify item2)
    {
        m_selected = false;
        ResetColor();
    }

    private void HandleOnDragging(UIDragDropItemNotify item)
    {
        if (TeamManager.ActiveTeam.IsPlayerUnavailableForSubsitution(this.Player))
        {
            // An unavailable player cannot be dragged. The drag is cancelled, and the row is
            // deselected and shown in its resting or unavailable colors.
            item.AbortDrag();
            m_selected = false;
            ResetColor();
            return;
        }

        m_selected = true;
        SetColors(m_selectedBGColor, m_selectedTextColor);
    }

    private void HandleOnDragDropAborted(UIDragDropItem item)
    {
        m_selected = false;
        // Resets every row through SquadView, because hover highlights set on other rows during
        // the drag would otherwise remain.
        m_squadView.ResetEntriesColors();

    }

    private void HandleRowTapped()
    {
        // Injury is checked before the ban, so a player who is both gets the injured view.
        if (m_player.IsInjured)
        {
            MonoSingleton<MainMenuManager>.Instance.ShowPlayerInjuredDetailView(m_player);
            return;
        }

        if (m_player.IsBanned)
        {
            MonoSingleton<MainMenuManager>.Instance.ShowPlayerBannedDetailView(m_player);
            return;
        }

        MonoSingleton<MainMenuManager>.Instance.ShowPlayerDetailView(m_player, false, m_squadView);
    }

    private void HandlePlayerNameChanged(string name)
    {
        m_name.text = name;
    }

    private void HandlePlayerPriceChange(int price)
    {
        // A price change redraws the whole row. It then re-sorts the squad by the team's current
        // formation.
        RefreshUI();
        m_squadView.FormationSort(TeamManager.ActiveTeam.GetCurrentFormationAsArray());
    }

    void OnDestroy()
    {
        // The player is null if Init never ran.
        if (m_player != null)
        {
            m_player.NameChanged -= HandlePlayerNameChanged;
            m_player.PriceChanged -= HandlePlayerPriceChange;
        }

        m_dragDropItem.OnDraggedOver -= HandleOnDraggedOver;
        m_dragDropItem.OnDragging -= HandleOnDragging;
        m_dragDropItem.OnDragDropEnded -= HandleOnDragDropEnded;
        m_dragDropItem.OnDragDropAborted -= HandleOnDragDropAborted;
        m_dragDropItem.OnTap -= HandleOnTap;

    }
}
