/// <summary>
/// Keeps the in-game clock as a DateTime together with a separate day and year count, where a year
/// has 12 days. The DateTime is mirrored into continuousTimeString for serialization, and the Time
/// getter rebuilds it from that string when the cached value is still the default. The arithmetic
/// helpers never change the instance; they return a new WorldTime whose day wraps from 12 to 1 and
/// moves the year. Formatting uses Utils for the clock part and LocalizationManager for the date
/// part.
/// </summary>
[System.Serializable]
public class WorldTime
{
    public string continuousTimeString;
    public int day;
    public int year;

    /// <summary>
    /// A default DateTime here means the value has not been loaded yet, so the getter parses the
    /// string instead.
    /// </summary>
    private System.DateTime time;
    public System.DateTime Time
    {
        get
        {
            // Handle deserialization
            if (time == new System.DateTime())
            {
                time = Utils.GetDateTimeFromString(continuousTimeString);
            }
            
            return time;
        }
        // The setter also rewrites continuousTimeString so that saved data matches; assigning the
        // time field directly skips this.
        set
        {
            time = value;
            
            continuousTimeString = Utils.GetStringFromDateTime(time);
        }
    }

    public string FormattedTime
    {
        // Reads through the Time property, so a deserialized value shows the saved time.
        get { return Utils.GetTimeBasedOnUnitSystem(Time, GameSettingManager.AmPM, false); }
    }

    public int Hour
    {
        get { return Time.Hour; }
    }

    public int Day
    {
        get { return day; }
        set { day = value; }
    }

    public int Year
    {
        get { return year; }
        set { year = value; }
    }

    /// <summary>
    /// time is left at the default so the first read of Time parses continuousTimeString.
    /// </summary>
    public WorldTime() // Usually used during deserialization
    {
        this.time = new System.DateTime();
        this.continuousTimeString = "";
        this.day = 1;
        this.year = 1;
    }

    public WorldTime(System.DateTime dateTime, int year, int day)
    {
        this.time = dateTime;
        this.continuousTimeString = Utils.GetStringFromDateTime(dateTime);
        this.day = day;
        this.year = year;
    }

    // Below are helper methods that return a WorldTime as opposed to adjusting the current time

    public WorldTime Add(System.TimeSpan timeSpan)
    {
        // The day count moves by one step only when the resulting calendar date differs from the
        // current one; e.g. day 12 of year 3 plus a span that crosses midnight gives day 1 of year
        // 4.
        System.DateTime newDate = Time.Add(timeSpan);
        
        int newDay = day;
        int newYear = year;
        
        if (newDate.Date != Time.Date)
        {
            // The day is incrementing
            if (day == 12)
            {
                newDay = 1;
                newYear++;
            }
            else
            {
                newDay++;
            }
        }
        
        return new WorldTime(newDate, newYear, newDay);
    }

    public WorldTime Subtract(System.TimeSpan timeSpan)
    {
        System.DateTime newDate = Time.Subtract(timeSpan);
        
        int newDay = day;
        int newYear = year;
        
        // A backward step from day 1, or below, wraps to day 12 of the previous year.
        if (newDate.Date != Time.Date)
        {
            // The day is decrementing
            if (day <= 1)
            {
                newDay = 12;
                newYear--;
            }
            else
            {
                newDay--;
            }
        }
        
        return new WorldTime(newDate, newYear, newDay);
    }

    public WorldTime AddDays(int nbrOfDays)
    {
        int newDay = day;
        int newYear = year;
        // Whole years passed; e.g. from day 7, 5 days gives 0, 6 days gives 1.
        int dayRemainder = (day + nbrOfDays - 1) / 12;
        
        // From day 7 plus 6 days: 7 + 6 - 12 = day 1 of the next year.
        if (day + nbrOfDays > 12)
        {
            // Example from day 7 with 20 days: dayRemainder = 26 / 12 = 2, newDay = 27 - 24 = 3,
            // and the year grows by 2.
            newDay = day + nbrOfDays - (12 * dayRemainder);
            newYear += dayRemainder;
        }
        else
        {
            newDay = day + nbrOfDays;
        }
        
        // Time advances by the same number of days, and the day number is clamped to 1..12.
        return new WorldTime(Time.AddDays(nbrOfDays), newYear, Utils.Clamp(newDay, 1, 12));
    }

    public WorldTime SubtractDays(int nbrOfDays)
    {
        int newDay = day;
        int newYear = year;
        // Whole years to go back; e.g. day 3 minus 5 days gives (5 - 3 + 12) / 12 = 1, so newDay =
        // 3 - 5 + 12 = 10 and the year drops by 1.
        int dayRemainder = (nbrOfDays - day + 12) / 12;
        
        if (day - nbrOfDays <= 0)
        {
            newDay = day - nbrOfDays + (12 * dayRemainder);
            newYear -= dayRemainder;
        }
        else
        {
            newDay = day - nbrOfDays;
        }
        
        return new WorldTime(Time.AddDays(-nbrOfDays), newYear, newDay);
    }

    public WorldTime AddYears(int nbrOfYears)
    {
        // One year is treated as 12 days of Time, and the day number is kept.
        return new WorldTime(Time.AddDays(12 * nbrOfYears), year + nbrOfYears, day);
    }

    public WorldTime SubtractYears(int nbrOfYears)
    {
        return new WorldTime(Time.AddDays(-(12 * nbrOfYears)), year - nbrOfYears, day);
    }

    public string ToShortDateString()
    {
        // The day and year are passed as variables to the localized template.
        return LocalizationManager.GetLocalizedValueVariables("WorldTime.cs.key.2", new string[] { day.ToString(), year.ToString() });

    }

    public string ToLongDateTimeString(bool commaSeparate = false)
    {
        return FormattedTime + (commaSeparate ? ", " : " ") + ToShortDateString();
    }
}
