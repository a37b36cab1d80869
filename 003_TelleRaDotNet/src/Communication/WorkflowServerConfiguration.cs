/*
 * Records whether a workflow server handles background jobs, results or both, and writes or reads
 * that choice through MFSerializer as two bytes: a leading 1, then the type. The reading
 * constructor must take bytes in the order Serialize pushes them.
 */
using TelleRa.DotNet.Serialization;
using System.ComponentModel;

namespace TelleRa.DotNet.Communication
{
	public class WorkflowServerConfiguration : MFISerialize
	{
		public enum WorkflowProcessingType : byte
		{
			[Description("Both")]
			Both = 0,
			[Description("Background Jobs Only")]
			BackgroundJobsOnly = 1,
			[Description("Results Only")]
			ResultsOnly = 2,
		}

		public WorkflowProcessingType ProcessingType;
		
		public WorkflowServerConfiguration()
		{
			ProcessingType = WorkflowProcessingType.Both;
		}

		public bool DoesProcessBackgroundJobs
		{
			// Both counts for each flag, so the default sets both properties true.
			get { return (ProcessingType == WorkflowProcessingType.Both) || (ProcessingType == WorkflowProcessingType.BackgroundJobsOnly); }
		}

		public bool DoesProcessResults
		{
			get { return (ProcessingType == WorkflowProcessingType.Both) || (ProcessingType == WorkflowProcessingType.ResultsOnly); }
		}

		#region Serialization
		
		public void Serialize(MFSerializer Serializer)
		{
			// The reading constructor reads and ignores this leading byte.
			Serializer.PushByte(1);

			Serializer.PushByte((byte)ProcessingType);
		}

		public WorkflowServerConfiguration(MFSerializer Serializer)
		{
			Serializer.GetByte();

			// The cast does not check the range, so a byte above 2 makes both properties false.
			ProcessingType = (WorkflowProcessingType)Serializer.GetByte();
		}
		#endregion

	}
}
