/*
 * Wraps a Parse "Fixture" object. It exposes the home and away teams, the start and finish times,
 * and the competition. From the competition's data it derives the round label and name. It reports
 * two-legged aggregate scores through a "firstLeg" pointer, and checks whether the current time
 * falls inside the play window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

[ParseClassName("Fixture")]
public class Fixture : ParseObject
{
    [ParseFieldName("home")]
    public Team Home
    {
        // GetProperty takes the C# property name, which the ParseFieldName attribute maps to the
        // stored lowercase key.
        get { return GetProperty<Team>("Home"); }
    }

    [ParseFieldName("away")]
    public Team Away
    {
        get { return GetProperty<Team>("Away"); }
    }

    [ParseFieldName("start")]
    public DateTime Start
    {
        get { return GetProperty<DateTime>("Start"); }
    }

    [ParseFieldName("finish")]
    public DateTime Finish
    {
        get { return GetProperty<DateTime>("Finish"); }
    }

    [ParseFieldName("competition")]
    public ParseObject Competition
    {
        get { return GetProperty<ParseObject>("Competition"); }
    }

    public string CompetitionName
    {
        get {
            // Returns an empty string when the competition has no "type" or the type has no
            // "name", because TryGetValue does not throw.
            ParseObject type = null;
            string name = string.Empty;
            //data could be dodgy and not have all this information, ensure we don't break code
            if (Competition.TryGetValue<ParseObject>("type", out type) )
            {
                type.TryGetValue<string>("name", out name);
            }

            return name; 
        }
    }

    public string CurrentRoundFormatted
    {
        get
        {
            string s;
            // Counts rounds remaining. With 5 rounds and a stored currentRound of 2, CurrentRound
            // is 3 and the difference is 2, giving "Quarter Final"; a stored 4 gives "Final".
            // Without a "rounds" key the difference is negative, so the generic label is used.
            int numberSinceFinish = NumberOfRounds - CurrentRound;
            if(numberSinceFinish == 2)
            {
                s = "Quarter Final";
            }
            else if(numberSinceFinish == 1)
            {
                s = "Semi-Final";
            }
            else if(numberSinceFinish == 0)
            {
                s = "Final";
            }
            else
            {
                s = "Round " + CurrentRound;
            }
            return s;
        }
    }

    public int CurrentRound
    {
        // The stored round is zero-based; adding 1 makes it one-based, and a missing key gives 0.
        get { return Competition.ContainsKey("currentRound") ? Competition.Get<int>("currentRound") + 1 : 0; }
    }

    public int NumberOfRounds
    {
        get { return Competition.ContainsKey("rounds") ? Competition.Get<IList>("rounds").Count : 0; }
    }

    public TimeSpan Duration
    {
        get { return Finish.Subtract(Start); }
    }

    public bool IsFirstLeg
    {
        // A second leg points at its first leg, so a fixture without "firstLeg" counts as a first
        // leg.
        get { return !(this.ContainsKey("firstLeg")); }
    }

    public bool FirstLegHasResult
    {
        get { return !IsFirstLeg ? this.Get<Fixture>("firstLeg").ContainsKey("result") : false; }
    }

    public int HomeAggregateScore
    {
        // Precondition: FirstLegHasResult should be true, since this reads the result of the first
        // leg without checking.
        get{ return this.Get<Fixture>("firstLeg").Get<ParseObject>("result").Get<int>("homeTeamScore");}
    }
    public int AwayAggregateScore
    {
        get{ return this.Get<Fixture>("firstLeg").Get<ParseObject>("result").Get<int>("awayTeamScore");}
    }

    public bool IsPlayable(DateTime currentTime)
    {
        // Both bounds are exclusive: a time exactly at Start or Finish is not playable.
        return currentTime > Start && currentTime < Finish;
    }

    public TimeSpan TimeToPlay(DateTime currentTime)
    {
        // While playable, this is the time left until Finish; otherwise it is the time until
        // Start. After Finish the result is negative, for example 13:00 against a 10:00 start
        // gives -3 hours.
        return IsPlayable(currentTime) ? Finish.Subtract(currentTime) : Start.Subtract(currentTime);
    }
}
