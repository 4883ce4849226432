/*
 * Support page of the options screen. One button composes a support email through AppHandler, and
 * the other opens the help centre's FAQ in the browser. Handlers are added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

public class MainMenuSupportView : MainMenuOptionsMenuEntryView
{
    [SerializeField]
    private UIButton m_supportEmailButton;

    [SerializeField]
    private UIButton m_visitFAQButton;

    private void Start()
    {
        EventDelegate.Add(m_supportEmailButton.onClick, HandleSupportEmailButtonClicked);
        EventDelegate.Add(m_visitFAQButton.onClick, HandleVisitFAQButtonClicked);
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(m_supportEmailButton.onClick, HandleSupportEmailButtonClicked);
        EventDelegate.Remove(m_visitFAQButton.onClick, HandleVisitFAQButtonClicked);
    }

    private void HandleSupportEmailButtonClicked()
    {
        AppHandler.ComposeSupportEmail();
    }

    private void HandleVisitFAQButtonClicked()
    {
        Application.OpenURL("https://support.example/hc/en-us");
    }
}
