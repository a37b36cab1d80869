using System;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// A result set filled by the app runtime when it saves a session.
	/// </summary>
	public partial class Resultset
	{
		internal Resultset(string SessionID, long ScheduledTaskID, long ScheduledTaskVersion, long UserID, string MasterDBID)
		{
			sessionID = SessionID;
			scheduledTaskID = ScheduledTaskID;
			scheduledTaskVersion = ScheduledTaskVersion;
			userID = UserID;
			masterDBID = MasterDBID;
			saveDate = DateTime.Now;
		}

		internal void Add(string StepName, ResultValue Value)
		{
			stepNames.Add(StepName);
			values[StepName] = Value;
		}
	}
}
