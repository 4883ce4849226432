/*
 * Init fills one player row: the player's name, the initial of their position, raw skill, skill
 * with modifiers coloured by fitness, and potential. Start hooks handlers onto the skill and
 * potential inputs, and OnDestroy removes them.
 */
using UnityEngine;
using System;

public class MatchStatePlayerView : MonoBehaviour {

    [SerializeField]
    private UILabel m_playerName;

    [SerializeField]
    private UILabel m_position;

    [SerializeField]
    private UILabel m_skillWithFitness;

    [SerializeField]
    private UIInput m_rawSkill;

    [SerializeField]
    private UIInput m_potential;

    private Player m_player;

    public Action SkillChanged;

    public UIInput RawSkill {
        get { return m_rawSkill; }
    }

    private void Start() {
        // Paired with the removals in OnDestroy, so the inputs don't keep calling a destroyed
        // view.
        EventDelegate.Add(m_rawSkill.onChange, HandleSkillChange);
        EventDelegate.Add(m_potential.onChange, HandlePotentialChange);
    }

    private void OnDestroy() {
        EventDelegate.Remove(m_rawSkill.onChange, HandleSkillChange);
        EventDelegate.Remove(m_potential.onChange, HandlePotentialChange);
    }

    private void HandlePotentialChange() {
    }

    private void HandleSkillChange() {
    }

    public void Init(Player p) {
        m_player = p;
        m_playerName.text = m_player.Name;
        // Shows only the first character of the position's enum name.
        m_position.text = m_player.Position.ToString().Substring(0, 1);
        m_rawSkill.label.text = m_player.Skill.ToString();
        // The modified skill is computed through TeamManager.ActiveTeam.
        m_skillWithFitness.text = TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(m_player).ToString();
        FormatSkillWithFitnessText(m_player.CurrentFitnessState);
        m_potential.label.text = m_player.Potential.ToString();
    }

    /// <summary>
    /// Maps a fitness state to a label colour; any state other than the five listed stays white.
    /// </summary>
    private void FormatSkillWithFitnessText(Player.FitnessState fitnessState) {
        Color col = Color.white;
        switch (fitnessState) {
            case Player.FitnessState.InForm:
                col = Color.green;
                break;
            case Player.FitnessState.Fit:
                col = new Color(0.5019608f, 1.0f, 0.0f);  //lime green
                break;
            case Player.FitnessState.OK:
                col = Color.yellow;
                break;
            case Player.FitnessState.Tired:
                col = new Color(1.0f, 0.2f, 0.0f);  //orange
                break;
            case Player.FitnessState.ExtremelyTired:
                col = Color.red;
                break;
        }

        m_skillWithFitness.color = col;
    }
}
