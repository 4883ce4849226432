/*
 * Shows a team's name, a ring of ladder stars and its badge, for either the player's active team
 * or the passive team. Start subscribes to that team's name and badge change events and, for the
 * player, to active-team changes, which move the subscriptions to the new team; OnDestroy removes
 * them. Init fills in the name and stars at once and sets the badge a tenth of a second later in a
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class TeamIDView : MonoBehaviour
{
    [Serializable]
    public struct BadgeSize
    {
        public Vector2 size;
    }

    [SerializeField] UILabel m_teamName;
    [SerializeField] UISprite m_badge;
    [SerializeField] Transform m_starContainerTrans;
    [SerializeField] UISprite[] m_stars;
    [SerializeField] TeamManager.TeamID m_teamID;
    [SerializeField] float starSpreadDistance;
    [SerializeField] bool m_initOnStart = true;

    Vector2 m_originalStarSize;
    Vector2 m_originalBadgeSize;
    Team m_activeTeam;

    void Start()
    {
        if (MonoSingleton<TeamManager>.IsInitialized)
        {
            if ( m_teamID == TeamManager.TeamID.Player )
            {
                TeamManager.ActiveTeamChanged += HandleActiveTeamChanged;
                // The subscribed team is kept so that later unsubscription reaches the same
                // instance, even after ActiveTeam changes.
                m_activeTeam = TeamManager.ActiveTeam;
                TeamManager.ActiveTeam.TeamNameChanged += HandleActiveTeamNameChanged;
                TeamManager.ActiveTeam.TeamBadgeChanged += HandleActiveTeamBadgeChanged;
            }
            else if( TeamManager.PassiveTeam != null ) 
            {
                // The passive side has no team-change handling; OnDestroy unsubscribes from
                // whatever PassiveTeam is at that time.
                TeamManager.PassiveTeam.TeamNameChanged += HandlePassiveTeamNameChanged;
                TeamManager.PassiveTeam.TeamBadgeChanged += HandlePassiveTeamBadgeChanged;
            }            
        }

        if( m_initOnStart ) {
            Init(m_teamID == TeamManager.TeamID.Player ? TeamManager.ActiveTeam : TeamManager.PassiveTeam);
        }
    }

    void OnDestroy()
    {
        if (MonoSingleton<TeamManager>.IsInitialized)
        {
            if( m_teamID == TeamManager.TeamID.Player )
            {
                TeamManager.ActiveTeamChanged -= HandleActiveTeamChanged;
                if( m_activeTeam != null ) {
                    m_activeTeam.TeamNameChanged -= HandleActiveTeamNameChanged;
                    m_activeTeam.TeamBadgeChanged -= HandleActiveTeamBadgeChanged;
                }
            }
            else if ( TeamManager.PassiveTeam != null ) 
            {
                TeamManager.PassiveTeam.TeamNameChanged -= HandlePassiveTeamNameChanged;
                TeamManager.PassiveTeam.TeamBadgeChanged -= HandlePassiveTeamBadgeChanged;
            }            
        }
    }

    public void Init( Team t ) {
        // StartCoroutine does not run on an inactive object, so Init does nothing while hidden,
        // and nothing without a team.
        if( t != null && gameObject.activeInHierarchy ) {
            StartCoroutine(ProcessInit(t));
        }
    }

    IEnumerator ProcessInit(Team t) {
        SetTeamName(t.Name);
        if( MonoSingleton<LadderManager>.IsInitialized ) {
            // Stars are only updated when LadderManager is initialized, with the ladder index
            // taken from the team's reputation.
            SetStars(MonoSingleton<LadderManager>.Instance.GetLadderIndexByRepThreshold(t.Reputation));
        }
        yield return new WaitForSeconds(0.1f);
        SetBadge(t.TeamBadge);
    }

    public void SetTeamName(string name)
    {
        m_teamName.text = name;
    }

    public void SetStars( int ladderIndex ) {
        // The first star's size is cached once, the first time it is nonzero, and later
        // enlargements are computed from it, so they never accumulate.
        if ( m_originalStarSize == Vector2.zero && m_stars.Length > 0 && m_stars[0] != null ) {
            m_originalStarSize = m_stars[0].localSize;
        }

        string cupColour = string.Empty;
        // Spread out the stars evenly
        for ( int i = 0; i < m_stars.Length; i++ ) {
            // Stars sit on a circle of radius starSpreadDistance in the container's space, evenly
            // spaced clockwise from the top. E.g. with 12 stars, each step is 30 degrees: star 0
            // sits at 30 degrees and star 11 at 360, straight up.
            float angle = ( i + 1 ) * ( 360.0f / m_stars.Length );
            Vector3 starPos = new Vector3(
                Mathf.Sin(angle * Mathf.Deg2Rad),
                Mathf.Cos(angle * Mathf.Deg2Rad),
                0.0f);
            m_stars[i].cachedTransform.position   = m_starContainerTrans.TransformPoint(starPos * starSpreadDistance);

            // Stars up to and including ladderIndex are white and 2 pixels larger than the cached
            // size, while the others are black; e.g. ladderIndex 4 lights stars 0 to 4.
            m_stars[i].color = (i <= ladderIndex) ? Color.white : Color.black;


            // The tier depends only on ladderIndex, so all stars share one sprite: 3 to 5 Bronze,
            // 6 to 8 Silver, 9 to 10 Gold, the last star index Diamond, and anything else Steel.
            // E.g. with 12 stars, index 11 gives DiamondStar, and 0 to 2 give SteelStar.
            if ( ladderIndex >= 3 && ladderIndex < 6 ) {
                cupColour = "Bronze";
            } else if ( ladderIndex >= 6 && ladderIndex < 9 ) {
                cupColour = "Silver";
            } else if ( ladderIndex >= 9 && ladderIndex < 11 ) {
                cupColour = "Gold";
            } else if ( ladderIndex == m_stars.Length - 1 ) {
                cupColour = "Diamond";
            } else {
                cupColour = "Steel";
            }
            m_stars[i].spriteName = cupColour + "Star";

            if ( i <= ladderIndex ) {
                m_stars[i].SetDimensions((int)m_originalStarSize.x + 2, (int)m_originalStarSize.y + 2);
            }

            NGUITools.SetActiveSelf(m_stars[i].cachedGameObject,true);
        }
    }

    void HandleActiveTeamNameChanged(string name)
    {
        // Each handler re-checks m_teamID before applying a change.
        if ( m_teamID == TeamManager.TeamID.Player )
        {
            SetTeamName(name);
        }
    }
    void HandlePassiveTeamNameChanged(string name)
    {
        if ( m_teamID == TeamManager.TeamID.Passive )
        {
            SetTeamName(name);
        }
    }

    public void SetBadge(Team.Badge badge)
    {
        // The badge size is cached once, and every resize below is based on it.
        if ( m_originalBadgeSize == Vector2.zero ) {
            m_originalBadgeSize = m_badge.localSize;
        }

        m_badge.spriteName = badge.m_id;
        m_badge.color = badge.m_color;
        // Alpha is forced back to full after the colour is applied.
        if ( m_badge.alpha != 1.0f ) {
            m_badge.alpha = 1.0f;
        }

        // Handle swap to flag spritename
        bool isBadgeFlag = ( badge.m_type == Team.BadgeType.Flag );
        if (m_originalBadgeSize != Vector2.zero) {
            // Flags are drawn at 87.5% of the width and 60% of the height, truncated; e.g. a 128
            // by 128 badge becomes 112 by 76. Other badge types get the cached size back.
            int x = (int)(isBadgeFlag ? m_originalBadgeSize.x * 0.875f : m_originalBadgeSize.x);
            int y = (int)(isBadgeFlag ? m_originalBadgeSize.y * 0.6f   : m_originalBadgeSize.y);
            m_badge.SetDimensions(x,y);
        } 
    }

    void HandleActiveTeamBadgeChanged(Team.Badge badge)
    {
        if ( m_teamID == TeamManager.TeamID.Player )
        {
            SetBadge(badge);
        }
    }
    void HandlePassiveTeamBadgeChanged(Team.Badge badge)
    {
        if ( m_teamID == TeamManager.TeamID.Passive )
        {
            SetBadge(badge);
        }
    }

    void HandleActiveTeamChanged()
    {
        // This moves from the old active team to the new one so only its name and badge changes
        // reach this view.
        if ( m_teamID == TeamManager.TeamID.Player ) {
            m_activeTeam.TeamNameChanged -= HandleActiveTeamNameChanged;
            m_activeTeam.TeamBadgeChanged -= HandleActiveTeamBadgeChanged;
            m_activeTeam = TeamManager.ActiveTeam;
            TeamManager.ActiveTeam.TeamNameChanged += HandleActiveTeamNameChanged;
            TeamManager.ActiveTeam.TeamBadgeChanged += HandleActiveTeamBadgeChanged;
        }
    }
}
