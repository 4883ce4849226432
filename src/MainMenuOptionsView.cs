/*
 * Runs the options screen, where one scrollable grid shows the entries of a single page at a time.
 * One page index ties together an OptionView value, the matching slot in m_navButtons and the
 * matching entry view in m_entryViews. Switching pages first returns the grid's children to the
 * previous page's entry view, then moves the new page's entries into the grid. News shows a
 * separate view and moves nothing. Leaving, by the exit button or a tutorial reset, sends the main
 * menu back to the Team screen.
 */
using UnityEngine;

public class MainMenuOptionsView : MonoBehaviour
{
    public enum OptionView
    {
        Settings,
        Support,
        Social,
        Dev,
        News
    }

    [SerializeField]
    private UIScrollView m_scrollView;

    [SerializeField]
    private UIGrid m_grid;

    [SerializeField]
    private UIButton[] m_navButtons;

    [SerializeField]
    private UIButton m_newsButton;

    [SerializeField]
    private UIButton m_exitButton;

    [SerializeField]
    private MainMenuOptionsMenuEntryView[] m_entryViews;

    [SerializeField]
    private Transform m_SelecteViewGradientTrans;

    [SerializeField]
    private Color m_selectedViewButtonColor;

    [SerializeField]
    private GameObject m_newsViewGO;

    private OptionView m_previousOptionMenu;

    private void OnEnable()
    {
        if (MainMenuManager.IsInitialized)
        {
            MainMenuManager.Instance.ToggleSideMenuElements(false);
        }

        SwitchView(OptionView.Settings);
    }

    private void Start()
    {
        // Slot 3 is the Dev button (OptionView.Dev), shown only when using the debug database.
        NGUITools.SetActiveSelf(m_navButtons[3].gameObject, ParseManager.Instance.IsUsingDebugDB);

        foreach (UIButton navButton in m_navButtons)
        {
            EventDelegate.Add(navButton.onClick, HandleNavButtonClicked);
        }

        EventDelegate.Add(m_newsButton.onClick, HandleNewsButtonClicked);
        EventDelegate.Add(m_exitButton.onClick, HandleExitButtonClicked);

        if (TutorialManager.IsInitialized)
        {
            TutorialManager.Instance.OnResetAllTutorials += HandleOnResetAllTutorials;
        }
    }

    private void OnDestroy()
    {
        foreach (UIButton navButton in m_navButtons)
        {
            EventDelegate.Remove(navButton.onClick, HandleNavButtonClicked);
        }

        EventDelegate.Remove(m_newsButton.onClick, HandleNewsButtonClicked);
        EventDelegate.Remove(m_exitButton.onClick, HandleExitButtonClicked);

        if (TutorialManager.IsInitialized)
        {
            TutorialManager.Instance.OnResetAllTutorials -= HandleOnResetAllTutorials;
        }
    }

    private void HandleNavButtonClicked()
    {
        // UIButton.current is the button being clicked, and its index in m_navButtons is read as
        // the page.
        SwitchView((OptionView)System.Array.IndexOf(m_navButtons, UIButton.current));
    }

    private void SwitchView(OptionView optionView)
    {
        // When the previous page was News the grid was left empty, so this moves nothing.
        ClearGrid(m_previousOptionMenu);

        NGUITools.SetActiveSelf(m_newsViewGO, optionView == OptionView.News);

        for (int i = 0; i < m_entryViews.Length; i++)
        {
            NGUITools.SetActiveSelf(m_entryViews[i].gameObject, i == (int)optionView);
            // m_navButtons must be at least as long as m_entryViews, since both are indexed by the
            // same i.
            m_navButtons[i].defaultColor = i == (int)optionView ? m_selectedViewButtonColor : Color.black;
        }

        if (optionView != OptionView.News)
        {
            GameObject[] entries = m_entryViews[(int)optionView].Entries;

            for (int i = 0; i < entries.Length; i ++)
            {
                NGUITools.SetActiveSelf(entries[i], true);
                m_grid.AddChild(entries[i].transform);
            }
        }       

        m_scrollView.ResetPosition();
        m_grid.Reposition();

        NGUITools.SetActiveSelf(m_SelecteViewGradientTrans.gameObject, optionView != OptionView.Dev);

        if (optionView != OptionView.Dev)
        {
            // The highlight follows the selected button horizontally at a fixed height; Dev gets
            // no highlight.
            Vector3 navButtonPosition = (optionView == OptionView.News ? m_newsButton : m_navButtons[(int)optionView]).transform.localPosition;

            m_SelecteViewGradientTrans.localPosition = new Vector3(navButtonPosition.x, 305.0f, navButtonPosition.z);
        }      

        m_previousOptionMenu = optionView;

        AnalyticsManager.TrackScreen(optionView.ToString());
    }

    private void HandleNewsButtonClicked()
    {
        SwitchView(OptionView.News);
    }

    private void HandleExitButtonClicked()
    {
        ExitView();
    }

    private void HandleOnResetAllTutorials()
    {
        ExitView();
    }

    private void ExitView()
    {
        SwitchView(OptionView.Settings);
        // SwitchView(Settings) leaves the Settings entries in the grid, so this returns them to
        // their entry view and the grid ends empty.
        ClearGrid(OptionView.Settings);
        MainMenuManager.Instance.CurrentScreen = MainMenuManager.MainMenuScreens.Team;
        MainMenuManager.Instance.ToggleSideMenuElements(true);
    }

    /// <summary>
    /// Deactivates every grid child and reparents it under the given page's entry view. Callers
    /// pass the page whose entries are currently in the grid.
    /// </summary>
    private void ClearGrid(OptionView optionView)
    {
        m_scrollView.ResetPosition();
        System.Collections.Generic.List<Transform> children = m_grid.GetChildList();

        for (int i = 0; i < children.Count; i ++)
        {
            children[i].gameObject.SetActive(false);
            children[i].parent = m_entryViews[(int)optionView].transform;
        }
    }
}
