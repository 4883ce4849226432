/*
 * Fills one row of the match-result list from a Parse match-result object. The row shows both team
 * badges, the scores, a WIN, LOSE or DRAW status seen from the active team with matching
 * background tints, the local date and time the result was created, and the competition name.
 */
using UnityEngine;
using System;
using System.Globalization;
using Parse;

public class MatchResultEntryView : MonoBehaviour
{
    #region Inspector variables.

    [SerializeField] TeamIDView	m_homeTeamIDView;
	[SerializeField] TeamIDView	m_awayTeamIDView;
	[SerializeField] UILabel	m_homeScore;
	[SerializeField] UILabel	m_awayScore;
	[SerializeField] UILabel	m_dateMatchPlayed;
	[SerializeField] UILabel	m_timeMatchPlayed;
	[SerializeField] UILabel	m_competitionName;
	[SerializeField] UILabel	m_resultStatus;

	[SerializeField] UISprite[] m_tintedBackgrounds;
	[SerializeField] UISprite[] m_competitionNameBackgrounds;

	[SerializeField] Color		m_winColor = Color.white;
	[SerializeField] Color		m_loseColor = Color.white;

	#endregion

	/// <summary>
	/// Assumes the active team is either the home team or the away team; any other team ends up on
	/// the away side.
	/// </summary>
	public void Init(ParseObject matchResult)
	{
		// Team Badges.

		bool leftTeamIsCurrentTeam = TeamManager.ActiveTeam.HasSameId(matchResult.Get<Team>("homeTeam"));

		// When the active team is the home team, its own object fills the home badge and the
		// stored away team fills the other; otherwise the two sides are swapped.
		m_homeTeamIDView.Init(leftTeamIsCurrentTeam ? TeamManager.ActiveTeam : matchResult.Get<Team>("homeTeam"));
		m_awayTeamIDView.Init(leftTeamIsCurrentTeam ? matchResult.Get<Team>("awayTeam") : TeamManager.ActiveTeam);

		// Scores.

		int homeScore = ParseManager.GetParseObjectData<int>(matchResult , "homeTeamScore" , 0);
		int awayScore = ParseManager.GetParseObjectData<int>(matchResult , "awayTeamScore" , 0);

		m_homeScore.text = homeScore.ToString();
		m_awayScore.text = awayScore.ToString();

		// The status is given from the active team's side; for example, a 2–1 home win reads LOSE
		// when the active team is the away team.
		if (homeScore > awayScore)
		{
			m_resultStatus.text = leftTeamIsCurrentTeam ? "WIN" : "LOSE";
			SetTintedBackgroundColor(leftTeamIsCurrentTeam ? m_winColor : m_loseColor);
		}
		else if (homeScore == awayScore)
		{
			m_resultStatus.text = "DRAW";

			foreach (UISprite competitionNameBackground in m_competitionNameBackgrounds)
			{
				// Only a draw recolours the competition-name backgrounds, to a dark grey; win and
				// loss rows leave them unchanged.
				competitionNameBackground.color = new Color(0.14f , 0.14f , 0.14f);
			}

			SetTintedBackgroundColor(Color.black);
		}
		else
		{
			m_resultStatus.text = leftTeamIsCurrentTeam ? "LOSE" : "WIN";
			SetTintedBackgroundColor(leftTeamIsCurrentTeam ? m_loseColor : m_winColor);
		}

		// Dates and times.

		// The server keeps universal time; the player reads his own.
		DateTime parsedDateTime = matchResult.CreatedAt.Value.ToLocalTime();
		// Day, month and two-digit year, separated by " / ", followed by a 24-hour time.
		m_dateMatchPlayed.text = parsedDateTime.ToString("dd / MM / yy",
			CultureInfo.CurrentCulture.DateTimeFormat);
		m_timeMatchPlayed.text = parsedDateTime.ToString("HH:mm",
			CultureInfo.CurrentCulture.DateTimeFormat);

		// Competition.

		if (matchResult.ContainsKey("competition") == true)
		{
			m_competitionName.text = matchResult.Get<ParseObject>("competition").Get<string>("name");
		}
		else
		{
			// Results that have no competition key are labelled "Ladder".
			m_competitionName.text = "Ladder";
		}
	}

	/// <summary>
	/// Applies one colour to every tinted background sprite in the row.
	/// </summary>
	private void SetTintedBackgroundColor(Color c)
	{
		foreach (UISprite tintedBackground in m_tintedBackgrounds)
		{
			tintedBackground.color = c;
		}
	}
}
