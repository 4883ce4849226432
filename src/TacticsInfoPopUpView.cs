/// <summary>
/// Tactics info pop up view.
/// 
/// Responsible for displaying information regarding the tactics
/// </summary>
using UnityEngine;

/// <summary>
/// Modal pop-up with one or two buttons shown over an input blocker; each Init rebinds both buttons
/// to the callback it is given.
/// </summary>
public class TacticsInfoPopUpView : MonoBehaviour {

    // Serialized Fields
    [SerializeField] private UILabel m_message;
    [SerializeField] private UILabel m_acceptButtonLabel;
    [SerializeField] private UILabel m_cancelButtonLabel;
    [SerializeField] private UIButton m_cancelButton;
    [SerializeField] private UIButton m_acceptButton;
    [SerializeField] private GameObject m_contentContainer;
    [SerializeField] private GameObject m_inputBlocker;

	public bool IsVisible {
		get { return m_contentContainer.activeInHierarchy; }
	}

    /// <summary>
    /// Init the specified with message, and a callback when a button is accepted
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="acceptButtonClicked">Accept button clicked.</param>
    public void Init( string message, 
        bool hasSingleAcceptButton, 
        System.Action<bool> acceptButtonClicked = null, 
        string cancelButtonText = "CANCEL", 
        string acceptButtonText = "OK" ) {
        
        
        if( m_message != null ) {
            m_message.text = message;
        }
        // The cancel label is only rewritten when the cancel button is shown.
        if ( !hasSingleAcceptButton ) {
            m_cancelButtonLabel.text = cancelButtonText;
        }
        NGUITools.SetActiveSelf(m_cancelButton.gameObject,!hasSingleAcceptButton);
        // The default OK caption becomes YES when there is also a cancel button; any other text is
        // used as given.
        m_acceptButtonLabel.text = ( acceptButtonText == "OK" ) ? ( hasSingleAcceptButton ? "OK" : "YES" ) : acceptButtonText;

        // A single accept button is centred at x 0; with two buttons, it sits opposite the cancel
        // button, at the absolute value of that button's x.
        m_acceptButton.transform.localPosition = new Vector3((hasSingleAcceptButton) ? 0.0f : Mathf.Abs(m_cancelButton.transform.localPosition.x), 
                                                             m_acceptButton.transform.localPosition.y, 
                                                             m_acceptButton.transform.localPosition.z);

        // Scales the content to full size over 0.25 seconds.
        TweenScale.Begin(m_contentContainer, 0.25f, Vector3.one);
        // Set replaces earlier click handlers, so only the latest Init's callback fires. Both
        // buttons hide the pop-up before reporting false for cancel or true for accept; with a
        // null callback, they only hide it.
        EventDelegate.Set(m_cancelButton.onClick, () => {
            Hide();
            if ( acceptButtonClicked != null ) {
                acceptButtonClicked(false);
            }
        });
        EventDelegate.Set(m_acceptButton.onClick, () => {
            Hide();

            if ( acceptButtonClicked != null ) {
                acceptButtonClicked(true);
            }
        });

        Show();
    }

    public virtual void Show() {
        // The input blocker is shown and hidden together with the content.
        NGUITools.SetActive(m_inputBlocker,true);
        SetVisibility(true);
    }

    public virtual void Hide() {
        NGUITools.SetActive(m_inputBlocker,false);
        SetVisibility(false);
    }

    protected void SetVisibility( bool isVisible ) {
        NGUITools.SetActiveSelf(m_contentContainer, isVisible);
    }

}
