/*
 * Decides when a task runs: either every N minutes, or at a set of weekly day-and-time entries,
 * where an empty set means manual runs only. The frequency constructors clamp small values to one
 * minute and leave the entry list null, while the list constructor stores -1 and clones the given
 * entries. Count, the enumerators and ToString depend on which of these states the object is in.
 * IsItTimeToRun and NextRunTime branch on IsFrequency. Serialize and the stream constructor handle
 * a version byte, the frequency, a presence flag and the entries in a fixed order, which Clone and
 * the byte helpers reuse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// A schedule is either a fixed frequency (frequencyMinutes &gt; 0) or a set of weekly times
    /// (frequencyMinutes = -1). A weekly schedule with no times means on demand.
    /// </summary>
    public class Schedule : MFISerialize, System.Collections.Generic.IEnumerable<ScheduleEntry>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Positive for a fixed frequency in minutes, -1 for a weekly schedule.
        /// </summary>
        private double frequencyMinutes;
        /// <summary>
        /// Null for frequency schedules; for weekly schedules a list, empty when the schedule is on
        /// demand.
        /// </summary>
        private List<ScheduleEntry> specificSchedules;

        /// <summary>
        /// Values below 0.15, including zero and negatives, become 1 minute, so this overload never
        /// yields a weekly schedule. A value of 0.2 is kept as 0.2 minutes, which is 12 seconds.
        /// </summary>
        public Schedule(double FrequencyInMinutes)
        {
            if (FrequencyInMinutes < 0.15)
            {
                this.frequencyMinutes = 1;
                return;
            }

            this.frequencyMinutes = FrequencyInMinutes;
        }

        /// <summary>
        /// Values below 1 become 1; others are stored as doubles, so 5 becomes 5.0.
        /// </summary>
        public Schedule(int FrequencyInMinutes)
        {
            if (FrequencyInMinutes < 1)
            {
                this.frequencyMinutes = 1;
            }
            else
            {
                this.frequencyMinutes = Convert.ToDouble(FrequencyInMinutes);
            }
        }

        /// <summary>
        /// The list is new and each entry is stored as its Clone() result, so later adds to or
        /// removals from the caller's list have no effect here. A null list gives an empty,
        /// on-demand schedule.
        /// </summary>
        public Schedule(List<ScheduleEntry> SpecificTimes)
        {
            this.frequencyMinutes = -1;

            this.specificSchedules = new List<ScheduleEntry>();

            if (SpecificTimes != null)
            {
                foreach (ScheduleEntry ThisEntry in SpecificTimes)
                {
                    this.specificSchedules.Add(ThisEntry.Clone());
                }
            }
        }

        public bool IsFrequency
        {
            get
            {
                return (this.frequencyMinutes > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is an "On Demand" schedule, which requires manual execution (this is the case if it is 
        /// not a frequency, but has no scheduled run times).
        /// </summary>
        public bool IsOnDemand
        {
            get
            {
                // This would throw if specificSchedules were null, which the frequency
                // constructors leave it as. It is safe only when frequencyMinutes is not negative.
                return (this.frequencyMinutes < 0 && this.specificSchedules.Count == 0);
            }
        }

        /// <summary>
        /// Returns 0 for frequency schedules instead of touching the null list.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.specificSchedules == null)
                {
                    return 0;
                }

                return this.specificSchedules.Count;
            }
        }

        /// <summary>
        /// Only meaningful for weekly schedules; with a null list the access throws.
        /// </summary>
        public ScheduleEntry this[int Index]
        {
            get
            {
                return this.specificSchedules[Index];
            }
        }

        public double Frequency
        {
            get
            {
                return this.frequencyMinutes;
            }
        }

        /// <summary>
        /// Rounds up to a whole minute: 2.5 gives 2.5 - 0.5 = 2, plus 1 makes 3, while 3.0 stays 3.
        /// </summary>
        public int FrequencyInWholeMinutes
        {
            get
            {
                if ((this.frequencyMinutes % 1) > 0)
                {
                    return (Convert.ToInt32(this.frequencyMinutes - (this.frequencyMinutes % 1)) + 1);
                }

                return Convert.ToInt32(this.frequencyMinutes);
            }
        }

        /// <summary>
        /// Minutes times 60, rounded by Convert.ToInt32. For example, 0.15 minutes gives 9 seconds,
        /// and a weekly schedule's -1 gives -60.
        /// </summary>
        public int FrequencyInSeconds
        {
            get
            {
                return Convert.ToInt32(this.frequencyMinutes * 60);
            }
        }

        /// <summary>
        /// For a frequency, returns true when there is no last run or at least frequencyMinutes
        /// have passed since it. For a weekly schedule, Now is set to the last millisecond of the
        /// current minute. When both dates are known, any entry whose weekly time falls after the
        /// later of the two and no later than Now is due, so a time passed between checks is
        /// caught. Failing that, or when a date is missing, only an entry matching the current
        /// weekday, hour and minute is due.
        /// </summary>
        public bool IsItTimeToRun(DateTime? LastRunDate, DateTime? LastCheckDate)
        {
            if (this.IsFrequency)
            {
                if (LastRunDate.HasValue == false || LastRunDate.Value == Utility.NullDate)
                {
                    //Never ran, yes its time
                    return true;
                }

                TimeSpan Ts = DateTime.Now.Subtract(LastRunDate.Value);

                if (Ts.TotalMinutes >= this.frequencyMinutes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //Else, we are a specific time schedule
            DateTime Now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 59, 999);

            //First, determine if we are within the entry processing day
            DateTime Threshold;
            if (LastRunDate.HasValue && LastCheckDate.HasValue)
            {
                Threshold = LastRunDate.Value;

                if (LastCheckDate.Value > Threshold)
                {
                    Threshold = LastCheckDate.Value;
                }

                foreach (ScheduleEntry Entry in this.specificSchedules)
                {
                    DateTime WeeklyTime = Entry.ToWeeklyDate();

                    if ((WeeklyTime <= Now) && (WeeklyTime > Threshold))
                    {
                        return true;
                    }
                }

                //Look for buggy loop to prevent bogging down of server (default if hit is that process engine may run too many times in a minute if task takes longer then half a second)

                TimeSpan Ts = LastRunDate.Value.Subtract(LastCheckDate.Value);
                // Reached only when no entry fell inside the window. If the last run and last
                // check lie within a minute of each other in either direction, false is returned
                // before the exact-minute match below.
                if (Math.Abs(Ts.TotalMinutes) < 1)
                {
                    return false;
                }
            }

            foreach (ScheduleEntry Entry in this.specificSchedules)
            {
                if (Entry.WeekDay == Now.DayOfWeek && Entry.StartTime.Hours == Now.Hour && Entry.StartTime.Minutes == Now.Minute)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the next time after <code>Now</code> that this schedule should run.
        /// </summary>
        public DateTime NextRunTime(DateTime? LastRunDate)
        {
            // For a frequency, returns the last run plus frequencyMinutes (a run at 10:00 every 15
            // minutes gives 10:15), or now when there is no last run. For a weekly schedule,
            // returns the earliest ToRollingWeeklyDate result over the entries, using NullDate as
            // the not-yet-set marker. When there are no entries, or every result is NullDate, it
            // returns now.
            if (this.IsFrequency)
            {
                if (LastRunDate.HasValue == false || LastRunDate.Value == Utility.NullDate)
                {
                    //Never ran, yes its time
                    return DateTime.Now;
                }

                return LastRunDate.Value.AddMinutes(this.frequencyMinutes);
            }

            //Else, we are a specific time schedule

            List<DateTime> Results = new List<DateTime>();
            DateTime Closest = Utility.NullDate;
            DateTime Check;

            foreach (ScheduleEntry Entry in this.specificSchedules)
            {
                Check = Entry.ToRollingWeeklyDate(LastRunDate);

                if (Closest == Utility.NullDate || Check < Closest)
                {
                    Closest = Check;
                }
            }

            if (Closest == Utility.NullDate)
            {
                return DateTime.Now;
            }

            return Closest;
        }

        /// <summary>
        /// A copy made by serializing to bytes and reading them back, so the entries come from the
        /// stream rather than being shared with this instance.
        /// </summary>
        public Schedule Clone()
        {
            return MFSerializer.Deserialize<Schedule>(MFSerializer.Serialize(this));
        }

        /// <summary>
        /// A weekly schedule with one to five entries lists each as a day abbreviation and short
        /// time joined by ", ". The loop breaks after the last entry and the trailing separator is
        /// cut. Both formats follow the current culture, and six or more entries give "Multiple
        /// Times".
        /// </summary>
        public override string ToString()
        {
            if (this.IsFrequency)
            {
                return "Every " + UI.SecondsToText(this.FrequencyInSeconds, false);
            }

            if (this.specificSchedules.Count == 0)
            {
                return "On Demand (Manual Processing)";
            }

            if (this.specificSchedules.Count < 6)
            {
                string StrBuilder = "";

                for (int i = 0; i < 5; i++)
                {
                    DateTime Time = this.specificSchedules[i].ToWeeklyDate();

                    StrBuilder += Time.ToString("ddd") + " at " + Time.ToShortTimeString() + ", ";

                    if (i == this.specificSchedules.Count - 1)
                    {
                        break;
                    }
                }

                if (StrBuilder.Length > 0)
                {
                    StrBuilder = StrBuilder.Substring(0, StrBuilder.Length - 2);
                }

                return StrBuilder;
            }

            return "Multiple Times";
        }

        public byte[] GetAsBytes()
        {
            return (MFSerializer.Serialize(this));
        }

        public static Schedule LoadFromBytes(byte[] Bytes)
        {
            return (MFSerializer.Deserialize<Schedule>(Bytes));
        }

        #region IEnumerable Implementations

        /// <summary>
        /// Both enumerators refuse frequency schedules with an MFException, while Count reports 0
        /// for them.
        /// </summary>
        public IEnumerator<ScheduleEntry> GetEnumerator()
        {
            if (this.specificSchedules == null)
            {
                throw (new MFException(MFErrors.InvalidCollectionIndex, "This schedule is a constant frequency and has no specific entries."));
            }

            return this.specificSchedules.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (this.specificSchedules == null)
            {
                throw (new MFException(MFErrors.InvalidCollectionIndex, "This schedule is a constant frequency and has no specific entries."));
            }

            return this.specificSchedules.GetEnumerator();
        }
        #endregion

        #region MFISerialize Implementations

        /// <summary>
        /// Writes a version byte of 1, the frequency as a double, then a flag byte: 0 when there is
        /// no entry list, or 1 followed by the entries. The stream constructor reads the same
        /// fields in this order.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte((byte)0x01);

            Serializer.PushDouble(this.frequencyMinutes);

            if (this.specificSchedules == null)
            {
                Serializer.PushByte((byte)0x00);
            }
            else
            {
                Serializer.PushByte((byte)0x01);
                Serializer.PushListSequentially<ScheduleEntry>(this.specificSchedules);
            }
        }

        /// <summary>
        /// The version byte is read and ignored. The entry list is filled only when the flag byte
        /// is 1, so a frequency schedule comes back with a null list, as its constructors give it.
        /// </summary>
        public Schedule(MFSerializer Serializer)
        {
            Serializer.GetByte();

            this.frequencyMinutes = Serializer.GetDouble();

            if (Serializer.GetByte() == (byte)0x01)
            {
                this.specificSchedules = Serializer.GetListSequentially<ScheduleEntry>();
            }
        }

        #endregion
    }
}
