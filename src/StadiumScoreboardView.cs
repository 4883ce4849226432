/*
 * Shows the two teams' names on 3D text at start and rewrites the score text on each GoalScored
 * match event. It subscribes only when MatchStateController is initialized and unsubscribes under
 * the same check.
 */
using UnityEngine;

public class StadiumScoreboardView : MonoBehaviour {

	[SerializeField] private TextMesh m_activeTeamName;
	[SerializeField] private TextMesh m_passiveTeamName;
	[SerializeField] private TextMesh m_score;

	void Start() {
		if (MonoSingleton<MatchStateController>.IsInitialized) {
			MatchStateController.MatchEventOccured += HandleMatchEventOccured;
		}

		if (m_activeTeamName != null && TeamManager.ActiveTeam != null) {
			m_activeTeamName.text = TeamManager.ActiveTeam.Name;
		}

		if ( m_passiveTeamName != null && TeamManager.PassiveTeam != null ) {
			m_passiveTeamName.text = TeamManager.PassiveTeam.Name;
		}
	}

	void OnDestroy() {
		if (MonoSingleton<MatchStateController>.IsInitialized) {
			MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
		}
	}

	void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, object[] args) {
		if (matchEvent == MatchStateController.MatchEvent.GoalScored) {
			// The event's third and fourth arguments are shown as the score; e.g. 2 and 1 give "2
			// - 1".
			if (m_score != null && args[2] != null && args[3] != null) {
				m_score.text = args[2] + " - " + args[3];
			}
		}
	}

}
