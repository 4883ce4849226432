/*
 * Fills in the stadium name in upper case, a PHASE caption and a sprite named after the stadium
 * reference, then opens the base pop-up with CANCEL and OK buttons.
 */
using UnityEngine;

public class StadiumUpgradePopUpView : GenericPopUpView {
	
	// Serialized Fields
	[SerializeField] private UILabel m_name;
	[SerializeField] private UILabel m_phase;
	[SerializeField] private UISprite m_sprite;

	public void Init( 
        string name, string reference, string phase, 
        string message, 
        System.Action<bool> acceptButtonClicked
    ) {
        m_name.text = name.ToUpper();
        // The phase arrives already formatted; e.g. "02" gives "PHASE 02".
        m_phase.text = string.Format("PHASE {0}", phase); 
        m_sprite.spriteName = reference;
        
        Init(message,false,acceptButtonClicked,"CANCEL","OK");
	}
}
