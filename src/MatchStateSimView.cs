/*
 * A debug panel that compares two teams. Init writes skill totals for each formation area, skill
 * differences, each side's chance difficulties and the simulated scores into labels, while the
 * button asks MatchStateManager to build its deck. The two numeric inputs are parsed again each
 * time their properties are read.
 */
using UnityEngine;

public class MatchStateSimView : MonoBehaviour {
    [SerializeField]
    private UILabel m_activeDefenceSkill;

    [SerializeField]
    private UILabel m_passiveDefenceSkill;

    [SerializeField]
    private UILabel m_activeMidfieldSkill;

    [SerializeField]
    private UILabel m_passiveMidfieldSkill;

    [SerializeField]
    private UILabel m_activeForwardSkill;

    [SerializeField]
    private UILabel m_passiveFowardSkill;

    [SerializeField]
    private UILabel m_midfieldDiff;

    [SerializeField]
    private UILabel m_activeAttackPassiveDefenceDiff;

    [SerializeField]
    private UILabel m_passiveAttackActiveDefenceDiff;

    [SerializeField]
    private UILabel m_activeChances;

    [SerializeField]
    private UILabel m_PassiveChances;

    [SerializeField]
    private UILabel m_activeTeamScore;

    [SerializeField]
    private UILabel m_passiveTeamScore;

    [SerializeField]
    private UIButton m_simulateMatchButton;

    [SerializeField]
    private UIInput m_numOfGamesToPlay;

    [SerializeField]
    private UIInput m_initChances;

    public int NumOfMatchesToPlay {
        // int.Parse throws on empty or non-numeric text.
        get { return int.Parse(m_numOfGamesToPlay.value); }
    }

    public int NumOfInitChances {
        get { return int.Parse(m_initChances.value); }
    }

    private void Start() {
        EventDelegate.Add(m_simulateMatchButton.onClick, HandleSimulateMatchButtonClicked);
    }

    private void OnDestroy() {
        EventDelegate.Remove(m_simulateMatchButton.onClick, HandleSimulateMatchButtonClicked);
    }

    private void HandleSimulateMatchButtonClicked() {
        MonoSingleton<MatchStateManager>.Instance.BuildDeck();
    }

    public void Init(MatchStateManager.MatchChanceCard[] cards, Team activeTeam, Team passiveTeam, int activeTeamScore, int passiveTeamScore) {
        m_activeDefenceSkill.text = "Defence Skill: " + activeTeam.TotalSkillInFormationArea(Team.FormationArea.Defence).ToString();
        m_passiveDefenceSkill.text = "Defence Skill: " + passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Defence).ToString();
        m_activeMidfieldSkill.text = "Midfield Skill: " + activeTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield).ToString();
        m_passiveMidfieldSkill.text = "Midfield Skill: " + passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield).ToString();
        m_activeForwardSkill.text = "Forward Skill: " + activeTeam.TotalSkillInFormationArea(Team.FormationArea.Forward).ToString();
        m_passiveFowardSkill.text = "Forward Skill: " + passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Forward).ToString();
        m_midfieldDiff.text = MonoSingleton<MatchStateManager>.Instance.MidfieldDifference.ToString();
        // Active forwards minus passive defence; for example, 320 - 280 shows 40. The next label
        // is active defence minus passive forwards.
        m_activeAttackPassiveDefenceDiff.text = (activeTeam.TotalSkillInFormationArea(Team.FormationArea.Forward) - passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Defence)).ToString();
        m_passiveAttackActiveDefenceDiff.text = (activeTeam.TotalSkillInFormationArea(Team.FormationArea.Defence) - passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Forward)).ToString();
        // Cleared first because the loop below appends to them.
        m_activeChances.text = string.Empty;
        m_PassiveChances.text = string.Empty;
        // Appends each chance's difficulty followed by a separator, giving text such as 1, 3, with
        // a trailing comma; other card types are skipped.
        foreach (MatchStateManager.MatchChanceCard mcc in cards) {
            if (mcc.CardType == MatchStateManager.MatchChanceCard.Type.ActiveChance) {
                m_activeChances.text += mcc.DifficultyIndex + ", ";
            }
            else if (mcc.CardType == MatchStateManager.MatchChanceCard.Type.PassiveChance) {
                m_PassiveChances.text += mcc.DifficultyIndex + ", ";
            }
        }

        m_activeTeamScore.text = activeTeamScore.ToString();
        m_passiveTeamScore.text = passiveTeamScore.ToString();
    }
}
