namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// One entry of a step's list while an app runs: the text shown and the value kept.
	/// </summary>
	public partial class RunningListEntry
	{
		private string displayName;
		private object value;

		public RunningListEntry(string DisplayName, object Value)
		{
			displayName = DisplayName;
			value = Value;
		}

		public string DisplayName { get { return displayName; } }
		public object Value { get { return value; } }

		public override string ToString()
		{
			return displayName;
		}

		private unsafe void DeleteObject()
		{
			if (entry != null)
			{
				NativeHeap.Delete(entry);
				entry = null;
			}
		}
	}
}
