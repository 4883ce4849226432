/*
 * Shows a team's badge sprite, tinted by the badge colour multiplied with the sprite colour
 * captured in Awake, so repeated Init calls do not compound the tint. Start picks the player or
 * passive team when TeamManager is initialized.
 */
using UnityEngine;

public class TeamBadge3DView : MonoBehaviour
{
    [SerializeField] TeamManager.TeamID m_team;
    [SerializeField] UISprite m_flagSprite;
    [SerializeField] bool m_initOnStart = true;

    Color m_initialColour;

    void Awake() {
        m_initialColour = m_flagSprite.color;
    }
    
    void Start()
    {
        if ( MonoSingleton<TeamManager>.IsInitialized && m_initOnStart ) {
            Init( m_team == TeamManager.TeamID.Player ? TeamManager.ActiveTeam : TeamManager.PassiveTeam );
        }
    }

    public void Init(Team team)
    {
        // A null team leaves the sprite unchanged; e.g. a red badge (1,0,0) over an initial grey
        // (0.5,0.5,0.5) gives (0.5,0,0).
        if( team != null ) {
            m_flagSprite.spriteName = team.TeamBadge.m_id;
            m_flagSprite.color = team.TeamBadge.m_color * m_initialColour;
        }
    }

}
