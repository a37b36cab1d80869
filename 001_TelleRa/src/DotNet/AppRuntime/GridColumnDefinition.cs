using TelleRa.AppRuntime;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// One column of a grid step: its name, the type of its values, how they are put in, and the
	/// step that a list or link column takes its values from.
	/// </summary>
	public unsafe partial class GridColumnDefinition : MFISerialize
	{
		private string columnName;
		private ResultType dataType;
		private ResultInputMechanism inputMechanism;
		private string linkStepName;

		public GridColumnDefinition(string ColumnName, ResultType DataType, ResultInputMechanism InputMechanism, string LinkStepName)
		{
			columnName = ColumnName;
			dataType = DataType;
			inputMechanism = InputMechanism;
			linkStepName = LinkStepName;
		}

		public string ColumnName
		{
			get { return columnName; }
		}

		public ResultType DataType
		{
			get { return dataType; }
		}

		public ResultInputMechanism InputMechanism
		{
			get { return inputMechanism; }
		}

		public string LinkStepName
		{
			get { return linkStepName; }
			internal set { linkStepName = value; }
		}

		/// <summary>
		/// True when the column takes its values from a step.
		/// </summary>
		public bool HasLink()
		{
			return !string.IsNullOrEmpty(linkStepName);
		}

		internal GridColumnDefinition Clone()
		{
			return new GridColumnDefinition(columnName, dataType, inputMechanism, linkStepName);
		}

		internal bool SameAs(GridColumnDefinition Other)
		{
			return columnName == Other.columnName && dataType == Other.dataType && inputMechanism == Other.inputMechanism && linkStepName == Other.linkStepName;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushString(columnName);
			Serializer.PushInt32((int)dataType);
			Serializer.PushInt32((int)inputMechanism);
			// A column without a link step is written as an empty name.
			Serializer.PushString(linkStepName);
		}

		internal GridColumnDefinition(MFSerializer Serializer)
		{
			columnName = Serializer.GetString();
			dataType = (ResultType)Serializer.GetInt32();
			inputMechanism = (ResultInputMechanism)Serializer.GetInt32();
			linkStepName = Serializer.GetString();
			if (linkStepName.Length == 0)
				linkStepName = null;
		}
	}
}
