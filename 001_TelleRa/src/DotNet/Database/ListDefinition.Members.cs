using System;
using System.Collections.Generic;
using TelleRa.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// Where a list step takes its entries from: a list typed in (static), a table of the
	/// database (dynamic), a grid step, or a custom query.
	/// </summary>
	public partial class ListDefinition
	{
		private ListType listType;
		private string source = "";
		private string displayNameColumn = "";
		private string databaseValueColumn = "";
		private List<string> filterColumns = new List<string>();
		private List<string> filterOperations = new List<string>();
		private List<string> filterValues = new List<string>();
		private string sql = "";
		private List<string> displayNames = new List<string>();
		private List<string> databaseValues;

		/// <summary>
		/// A list from a custom query.
		/// </summary>
		public ListDefinition(string SQL)
		{
			listType = ListType.CustomQuery;
			sql = SQL;
		}

		/// <summary>
		/// A list from a table (or, with FromGrid, from a grid step), showing one column and
		/// returning another, for the rows that pass every filter.
		/// </summary>
		public ListDefinition(string TableOrGridStep, string DisplayNameColumn, string DatabaseValueColumn,
			List<string> FilterColumns, List<string> FilterOperations, List<string> FilterValues, bool FromGrid)
		{
			listType = FromGrid ? ListType.Grid : ListType.Dynamic;
			source = TableOrGridStep;
			displayNameColumn = DisplayNameColumn;
			databaseValueColumn = DatabaseValueColumn;
			if (FilterColumns != null)
			{
				filterColumns = new List<string>(FilterColumns);
				filterOperations = new List<string>(FilterOperations);
				filterValues = new List<string>(FilterValues);
			}
		}

		/// <summary>
		/// A static list; without DatabaseValues each entry returns its display name.
		/// </summary>
		public ListDefinition(List<string> DisplayNames, List<string> DatabaseValues)
		{
			listType = ListType.Static;
			displayNames = new List<string>(DisplayNames);
			databaseValues = DatabaseValues == null ? null : new List<string>(DatabaseValues);
		}

		public ListDefinition(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			listType = (ListType)Serializer.GetByte();
			source = Serializer.GetString();
			displayNameColumn = Serializer.GetString();
			databaseValueColumn = Serializer.GetString();
			filterColumns = Serializer.GetListSequentially<string>();
			filterOperations = Serializer.GetListSequentially<string>();
			filterValues = Serializer.GetListSequentially<string>();
			sql = Serializer.GetString();
			displayNames = Serializer.GetListSequentially<string>();
			if (Serializer.GetBoolean())
				databaseValues = Serializer.GetListSequentially<string>();
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	// version
			Serializer.PushByte((byte)listType);
			Serializer.PushString(source);
			Serializer.PushString(displayNameColumn);
			Serializer.PushString(databaseValueColumn);
			Serializer.PushListSequentially<string>(filterColumns);
			Serializer.PushListSequentially<string>(filterOperations);
			Serializer.PushListSequentially<string>(filterValues);
			Serializer.PushString(sql);
			Serializer.PushListSequentially<string>(displayNames);
			Serializer.PushBoolean(databaseValues != null);
			if (databaseValues != null)
				Serializer.PushListSequentially<string>(databaseValues);
		}

		public ListType ListType { get { return listType; } }
		public string TableName { get { return source; } }
		public string GridStepName { get { return source; } set { source = value; } }
		public string DisplayNameColumn { get { return displayNameColumn; } set { displayNameColumn = value; } }
		public string DatabaseValueColumn { get { return databaseValueColumn; } set { databaseValueColumn = value; } }
		public string SQL { get { return sql; } set { sql = value; } }

		public int FilterCount { get { return filterColumns.Count; } }
		public string GetFilterColumn(int Index) { return filterColumns[Index]; }
		public string GetFilterOperation(int Index) { return filterOperations[Index]; }
		public string GetFilterValue(int Index) { return filterValues[Index]; }
		public void SetFilterValue(int Index, string Value) { filterValues[Index] = Value; }

		/// <summary>
		/// The entries of a static list.
		/// </summary>
		public int Count { get { return displayNames.Count; } }
		public string GetDisplayName(int Index) { return displayNames[Index]; }
		public string GetDatabaseValue(int Index) { return databaseValues == null ? displayNames[Index] : databaseValues[Index]; }
		public bool HasCustomDatabaseValues { get { return databaseValues != null; } }

		/// <summary>
		/// The index of the static entry showing DisplayName, or -1.
		/// </summary>
		public int FindDisplayNameIndex(string DisplayName)
		{
			return displayNames.IndexOf(DisplayName);
		}

		/// <summary>
		/// The index of the static entry returning Value, or -1.
		/// </summary>
		public int FindIndexForValue(object Value)
		{
			string text = Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
			for (int i = 0; i < displayNames.Count; i++)
				if (GetDatabaseValue(i) == text)
					return i;
			return -1;
		}
	}
}
