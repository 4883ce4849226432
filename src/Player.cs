using System;

/// <summary>
/// A squad member of a team: identity, skill, fitness, injury and ban. Teams keep their players in
/// squad order, and TeamIndex is the player's place in that order (0 the keeper, 0-10 the
/// match-day eleven).
/// </summary>
public class Player
{
	// Ascending: views cast the state to int (FitnessView) and map exactly these five values.
	public enum FitnessState
	{
		ExtremelyTired,
		Tired,
		OK,
		Fit,
		InForm
	}

	// Formation line i (defenders, midfielders, forwards) is the value 2 - i.
	public enum PlayerPosition
	{
		Attack,
		Midfield,
		Defence,
		Goalkeeper
	}

	public enum InjurySeverity
	{
		Light,
		Medium,
		Heavy
	}

	public class Injury
	{
		public Injury(string name, InjurySeverity severity, int matchesTillRecovery, DateTime timeTillRecovery)
		{
			Name = name;
			CurrentInjurySeverity = severity;
			MatchesTillRecovery = matchesTillRecovery;
			TimeTillRecovery = timeTillRecovery;
		}

		public string Name { get; private set; }
		public InjurySeverity CurrentInjurySeverity { get; private set; }
		public int MatchesTillRecovery { get; private set; }
		/// <summary>
		/// The player is fit again after MatchesTillRecovery matches or at this time, whichever comes first.
		/// </summary>
		public DateTime TimeTillRecovery { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}

	// Injury given by Injure, per severity: its name and the matches it lasts (a day per match).
	static readonly string[] s_injuryNames = { "Knock", "Pulled Hamstring", "Broken Leg" };
	static readonly int[] s_injuryMatches = { 1, 3, 6 };

	public event Action<string> NameChanged;
	public event Action<int> PriceChanged;
	public event Action<FitnessState> CurrentFitnessStateChanged;

	string m_name;
	int m_price;
	FitnessState m_fitnessState = FitnessState.Fit;

	public string Name
	{
		get { return m_name; }
		set
		{
			m_name = value;
			if (NameChanged != null)
			{
				NameChanged(value);
			}
		}
	}

	public int Price
	{
		get { return m_price; }
		set
		{
			m_price = value;
			if (PriceChanged != null)
			{
				PriceChanged(value);
			}
		}
	}

	/// <summary>
	/// Setting the state always raises CurrentFitnessStateChanged, so listeners recheck the team.
	/// </summary>
	public FitnessState CurrentFitnessState
	{
		get { return m_fitnessState; }
		set
		{
			m_fitnessState = value;
			if (CurrentFitnessStateChanged != null)
			{
				CurrentFitnessStateChanged(value);
			}
		}
	}

	public string Country { get; set; }
	public int Age { get; set; }
	/// <summary>The player's best position.</summary>
	public PlayerPosition Position { get; set; }
	/// <summary>0 to 100.</summary>
	public int Skill { get; set; }
	public int Potential { get; set; }
	public string PlayerModelID { get; set; }
	public int TeamIndex { get; set; }

	public Injury CurrentInjury { get; set; }
	public bool IsInjured { get { return CurrentInjury != null; } }

	public int MatchesBanned { get; set; }
	public bool IsBanned { get { return MatchesBanned > 0; } }

	/// <summary>Yellow cards in the current match.</summary>
	public int Bookings { get; private set; }

	public bool IsFullyFit { get { return m_fitnessState >= FitnessState.Fit; } }

	/// <summary>
	/// Books the player. A second booking sends him off, which bans him for the next match.
	/// </summary>
	public void Book()
	{
		Bookings++;
		if (Bookings == 2)
		{
			MatchesBanned = 1;
		}
	}

	public void Injure(InjurySeverity severity)
	{
		int matches = s_injuryMatches[(int)severity];
		CurrentInjury = new Injury(s_injuryNames[(int)severity], severity, matches, DateTime.UtcNow.Date.AddDays(matches));
	}
}
