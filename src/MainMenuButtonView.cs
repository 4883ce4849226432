using UnityEngine;

/// <summary>
/// View for each button for navigation bar in Main Menu Scene.
/// </summary>
public class MainMenuButtonView : MonoBehaviour
{
    #region Serialized Fields
    /// <summary>
    /// Screen to be transit after button is clicked.
    /// </summary>
    [SerializeField]
    private MainMenuManager.MainMenuScreens m_screenToShow;

    /// <summary>
    /// The button.
    /// </summary>
    [SerializeField]
    private UIButton m_button;

	/// <summary>
	/// Whether to disable on start.
	/// </summary>
	[SerializeField]
	private bool m_disableOnStart;

    /// <summary>
    /// Is shaded when not selected
    /// </summary>
    [SerializeField]
    private bool m_isShadedWhenNotSelected;
    #endregion

    #region Properties
    /// <summary>
    /// Gets the screen to show.
    /// </summary>
    /// <value>The screen to show.</value>
    public MainMenuManager.MainMenuScreens ScreenToShow
    {
        get
        {
            return m_screenToShow;
        }
    }
    #endregion

    #region Monobehaviour Callbacks
    /// <summary>
    /// Unity callback after Awake.
    /// </summary>
    private void Start()
	{
		if (m_disableOnStart)
		{
			// Disabled before the handler is added; a disabled UIButton does not fire onClick.
			ToggleButton(false);
		}

        // Added in Start and removed in OnDestroy; m_button must be assigned.
        EventDelegate.Add(m_button.onClick, HandleButtonInput);
	}

    /// <summary>
    /// Unity callback on destroy of this object.
    /// </summary>
    private void OnDestroy()
    {
        EventDelegate.Remove(m_button.onClick, HandleButtonInput);
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Handles the button input.
    /// </summary>
    private void HandleButtonInput()
    {
        // Setting CurrentScreen is all a click does; MainMenuManager handles the switch.
        MainMenuManager.Instance.CurrentScreen = m_screenToShow;
    }

	/// <summary>
	/// Shades the button lighter when selected and darker when not selected.
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
	public void ShadeButtonAsSelected(bool isSelected)
    {
        if (m_isShadedWhenNotSelected)
        {
            // Only defaultColor changes. Each selected channel is about 1.8 times the unselected
            // one (0.49 against 0.27).
            m_button.defaultColor = isSelected ? new Color(0.490196097f, 0.458823531f, 0.0823529437f) : new Color(0.26666668f, 0.24705882f, 0.043137256f);
        }
    }

	/// <summary>
	/// Toggles the button.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void ToggleButton(bool isEnabled)
	{
		m_button.isEnabled = isEnabled;
	}
    #endregion
}
