using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// This class is used to define when a ScheduledTask or ScheduledStep should be run when a schedule
	/// option is set to Weekly.
	/// </summary>
	public class ScheduleEntry : IComparable, MFISerialize
	{
		private DayOfWeek weekDay;
		private TimeSpan startTime;

		public ScheduleEntry(DayOfWeek WeekDay, TimeSpan StartTime)
		{
			this.weekDay = WeekDay;
			this.startTime = StartTime;
		}

		/// <summary>
		/// Returns the DayOfWeek that specifies fthe day of the scheduled task to run
		/// </summary>
		public DayOfWeek WeekDay
		{
			get { return weekDay; }
		}

		/// <summary>
		/// Converts the DayOfWeek and StartTime for this SchedulEntry to a timespan measured
		/// from the beginning of the week
		/// </summary>
		/// <returns>Timespan that is clipped to beginning of week for this schedule entry</returns>
		public TimeSpan ToWeeklyTimeSpan()
		{
			return new TimeSpan((int)this.weekDay, startTime.Hours, startTime.Minutes, 0);
		}

		/// <summary>
		/// Converts the DayOfWeek and StartTime for this ScheduleEntry to a date within the
		/// current week, which starts on sunday.  The return date may be either greater or
		/// less than the current date.
		/// </summary>
		/// <returns>DateTime that is clipped to the current week for this schedule entry</returns>
		public DateTime ToWeeklyDate()
		{
			return this.ToWeeklyDate(null);
		}

		/// <summary>
		/// Converts the DayOfWeek and StartTime for this ScheduleEntry to a date that refers to the current (if
		/// WeekDate is null) or specified week.
		/// </summary>
		public DateTime ToWeeklyDate(DateTime? WeekDate)
		{
			DateTime startOfWeek = DateTime.Today;

			// Both null and Utility.NullDate fall back to today.
			if (WeekDate != null && WeekDate != Utility.NullDate)
				startOfWeek = WeekDate.Value.Date;

			//clip back to the sunday on or before the week date, since the week date
			//may be any day of the week
			startOfWeek = startOfWeek.AddDays((int)startOfWeek.DayOfWeek * -1);

			return startOfWeek.Add(this.ToWeeklyTimeSpan());
		}

		/// <summary>
		/// Returns the entry in the week of StartingDate, or now when it is null. If that moment
		/// has already passed, the same slot in the following week is returned. The comparison uses
		/// the full time of StartingDate, so a slot earlier on the same day rolls forward a week.
		/// </summary>
		public DateTime ToRollingWeeklyDate(DateTime? StartingDate)
		{
			//do the weekly date thing...get the date for this week sunday
			DateTime retDate = this.ToWeeklyDate(StartingDate);

			//if StartingDate is null we use now
			if (StartingDate == null)
				StartingDate = DateTime.Now;

			//if retDate is less than now then we have passed it and the schedule should
			//be considered for next week
			if (retDate < StartingDate)
				return retDate.AddDays(7);

			//normal situation...specified date time is for this week
			return retDate;
		}

		/// <summary>
		/// Compares this ScheduleEntry to a passed object, which must be a ScheduleEntry
		/// by cast.
		/// </summary>
		/// <param name="obj">Object which is a ScheduleEntry</param>
		/// <returns>Less than, equal to or greater than zero if this is less than, equal to or greater than the passed ScheduleEntry</returns>
		public int CompareTo(object obj)
		{
			ScheduleEntry oEntry = (ScheduleEntry)obj;

			TimeSpan thisSpan = ToWeeklyTimeSpan();
			TimeSpan thatSpan = oEntry.ToWeeklyTimeSpan();
			
			return thisSpan.CompareTo(thatSpan);
		}

		/// <summary>
		/// Gets the time of day that the scheduled task should be run
		/// </summary>
		public TimeSpan StartTime { get { return this.startTime; } }

		/// <summary>
		/// Returns a clone of this schedule entry
		/// </summary>
		/// <returns>Clone</returns>
		public ScheduleEntry Clone()
		{
			// Clones by serializing the entry and reading it back, so every field in the stream is
			// copied.
			return MFSerializer.Deserialize<ScheduleEntry>(MFSerializer.Serialize(this));
		}

		/// <summary>
		/// MFISerialize interface implementation
		/// </summary>
		/// <param name="Serializer">Serializer to save contents to</param>
		public void Serialize(MFSerializer Serializer)
		{
			// Stream version 2. All five parts of the start time are written, so the seconds
			// survive even though the weekly calculations ignore them.
			Serializer.PushByte(2);
			Serializer.PushByte((byte)this.weekDay);
			Serializer.PushInt32(this.startTime.Days);
			Serializer.PushInt32(this.startTime.Hours);
			Serializer.PushInt32(this.startTime.Minutes);
			Serializer.PushInt32(this.startTime.Seconds);
			Serializer.PushInt32(this.startTime.Milliseconds);
		}

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		public ScheduleEntry(MFSerializer Serializer)
		{
			Serializer.GetByte(); //currently ignored!
			this.weekDay = (DayOfWeek)Serializer.GetByte();
			this.startTime = new TimeSpan(Serializer.GetInt32(), Serializer.GetInt32(), Serializer.GetInt32(), Serializer.GetInt32(), Serializer.GetInt32());
		}
	}
}
