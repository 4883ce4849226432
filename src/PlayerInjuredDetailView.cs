/*
 * Holds Inspector-set injury display data and a detail view that shows one injured player.
 * InjuryMarkers bundles a default animation, a highlight prefab and per-bone mappings, and each
 * InjuryMarkerMapping names props to activate, a bone part, an optional animation override and a
 * highlight offset. The view's Init stores the player first, because the label, flag and injury
 * setters all read it. It then fades in the background mask and shows the 3D preview with the idle
 * clip and the markers.
 */
using UnityEngine;

[System.Serializable]
public class InjuryMarkers
{
	[Tooltip("Default animation to play, this can be overridden by Parse or Animation override")]
	[SerializeField] string m_defaultAnimation;
	[SerializeField][Tooltip("The highlight prefab to show")] GameObject m_injuryHighlightPrefab; 
	[SerializeField] InjuryMarkerMapping[] m_injuryMarkers;

	public string DefaultAnimation{ get { return m_defaultAnimation; } }
	public GameObject InjuryHighlightPrefab{ get { return m_injuryHighlightPrefab; } }
	public InjuryMarkerMapping[] InjuryMarkerMappings{ get { return m_injuryMarkers;} }
}

[System.Serializable]
public class InjuryMarkerMapping
{
	[Tooltip("Name of each prop gameobject to activate")]
	[SerializeField] string[] m_propsToActivate;

	[Tooltip("Name of bonepart to highlight")]
	[SerializeField] string m_bonePart = string.Empty;

	[Tooltip("Clientside override for which animation to play. Leave blank to allow Default or Parse control")]
	[SerializeField] string m_animationOverride = string.Empty;

	[Tooltip("Offset from the root of the bone to display the highlight")]
	[SerializeField] Vector3 m_highlightOffset = Vector3.zero;
	
	public string BonePart { get { return m_bonePart;}}
	public string Animation { get { return m_animationOverride;}}
	public string[] PropsToActivate { get{ return m_propsToActivate;}}
	public Vector3 HighlightOffset { get{ return m_highlightOffset;}}
}

public class PlayerInjuredDetailView : PlayerDetailViewBase 
{
	[SerializeField] UILabel m_injuryLabel;
	[SerializeField] UILabel m_durationLabel;
	[SerializeField] string m_idleAnimationClip;
	[SerializeField] InjuryMarkers m_injuryMarkers;

	// Overridden bg colour for specific shots with a different enviroment
	[SerializeField] Color m_cameraBGColorOverride = Color.white;
	
	public void Init (Player p) 
	{
		// Must be set before the setters below, which read m_player.
		m_player = p;
		m_originalName = p.Name;
 		SetSkillStars ();
		SetPlayerLabels (true);
		SetCountryFlag ();
		SetInjuryUI ();
		
		m_playerPreviewView.SetBGColor (m_cameraBGColorOverride);		
		// Mask starts fully transparent and tweens to alpha 0.5 over 0.25 seconds once the
		// container is active.
		m_backgroundMask.alpha = 0;
		NGUITools.SetActiveSelf (m_mainContainer, true);
		TweenAlpha.Begin (m_backgroundMask.cachedGameObject, 0.25f, 0.5f);
		ShowPlayerPreview (m_idleAnimationClip, m_injuryMarkers);
	}

	private void SetInjuryUI()
	{
		m_injuryLabel.text = m_player.CurrentInjury.Name;
		// Plural only above one: 3 gives "for 3 matches or until …", while 1, and also 0, give
		// "match"; the recovery time is formatted with "M".
		m_durationLabel.text = string.Format("for {0} {1} or until {2}", 
				m_player.CurrentInjury.MatchesTillRecovery, (m_player.CurrentInjury.MatchesTillRecovery > 1?"matches":"match"), m_player.CurrentInjury.TimeTillRecovery.ToString ("M"));
	}
}
