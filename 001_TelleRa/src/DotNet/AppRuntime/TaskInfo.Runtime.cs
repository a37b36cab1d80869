using System.Collections.Generic;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// What the app runtime reads of a deployed app besides its steps' names and types.
	/// </summary>
	public partial class TaskInfo
	{
		internal DBConnection connection;
		internal long scheduledTaskID;

		public long ScheduledTaskID { get { return scheduledTaskID; } }

		/// <summary>
		/// The step rows (ID, REPORTCOLUMNNAME, INPUTTYPE, INPUTMECHANISM, ATTRIBUTES) in order.
		/// </summary>
		internal List<MFRecord> StepRecords { get { return steps; } }
	}
}
