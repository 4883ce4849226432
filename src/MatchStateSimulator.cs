/*
 * Estimates scores by replaying every chance card once per requested match and counting a goal
 * when a roll from 0 to 100 falls below that card's chance value. The totals are then averaged per
 * match and shown in MatchStateSimView.
 */
using UnityEngine;

public class MatchStateSimulator : MonoSingleton<MatchStateSimulator> {
    [SerializeField]
    private MatchStateSimView m_matchStateSimView;
    private int m_activeTeamScore;
    private int m_passiveTeamScore;

    public int ActiveTeamScore {
        get { return m_activeTeamScore; }
    }

    public int PassiveTeamScore {
        get { return m_passiveTeamScore; }
    }

    public int NumOfInitChances {
        get { return m_matchStateSimView.NumOfInitChances; }
    }

    private void Awake() {
        // Assigns this component as the singleton's Instance.
        Instance = this;
    }

    public void SimulateScore(MatchStateManager.MatchChanceCard[] chanceCards, Team activeTeam, Team passiveTeam) {
        m_activeTeamScore = 0;
        m_passiveTeamScore = 0;
        // The match count is re-parsed from the input at every loop check.
        for (int i = 0; i < m_matchStateSimView.NumOfMatchesToPlay; i++) {
            foreach (MatchStateManager.MatchChanceCard mcc in chanceCards) {
                float rand = Random.Range(0.0f, 100.0f);
                // The chance value is treated as a percentage, since the roll lies between 0 and
                // 100.
                if (rand < MonoSingleton<MatchChanceOrganizer>.Instance.GetNextChanceByDifficultyTier(mcc.DifficultyIndex, (mcc.CardType == MatchStateManager.MatchChanceCard.Type.ActiveChance ? MatchChanceOrganizer.ChanceTableType.ACTIVE_TEAM : MatchChanceOrganizer.ChanceTableType.PASSIVE_TEAM)).Value) {
                    if (mcc.CardType == MatchStateManager.MatchChanceCard.Type.ActiveChance) {
                        m_activeTeamScore++;
                    }
                    else if (mcc.CardType == MatchStateManager.MatchChanceCard.Type.PassiveChance) {
                        m_passiveTeamScore++;
                    }
                }
            }
        }
        // Integer division truncates; for example, 7 goals over 3 matches shows 2. A zero or
        // negative count skips the averaging and leaves both scores at 0.
        if (m_matchStateSimView.NumOfMatchesToPlay > 0) {
            m_activeTeamScore /= m_matchStateSimView.NumOfMatchesToPlay;
            m_passiveTeamScore /= m_matchStateSimView.NumOfMatchesToPlay;
        }

        m_matchStateSimView.Init(chanceCards, activeTeam, passiveTeam, m_activeTeamScore, m_passiveTeamScore);
    }

}
