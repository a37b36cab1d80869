using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public class ObjectInfo : IDisposable
	{
		private unsafe TelleRa.Database.ObjectInfo* objectInfo;
		private System.Drawing.Bitmap largeImage;
		private System.Drawing.Bitmap smallImage;
		private Int64 nativeMemoryUsed;

		private long id;
		private string objectName;
		private List<ColumnInfo> columns;

		/// <summary>
		/// A table of the database with the columns read from it.
		/// </summary>
		internal ObjectInfo(DBConnection Connection, long ID, string ObjectName)
		{
			id = ID;
			objectName = ObjectName;
			columns = new List<ColumnInfo>();
			// For a table with columns ID and NAME this yields two rows, and so two ColumnInfo
			// entries, in the order table_info returns them.
			MFRecords records = Connection.ExecuteReader("PRAGMA table_info(" + ObjectName + ")").GetAsRecords();
			for (int i = 0; i < records.RecordCount; i++)
				columns.Add(new ColumnInfo(records[i].GetString("name"), records[i].GetString("type"), this));
		}

		public long ID
		{
			get { return id; }
		}

		public string ObjectName
		{
			get { return objectName; }
		}

		public string DisplayName
		{
			get { return objectName; }
		}

		public string Description
		{
			get { return ""; }
		}

		/// <summary>
		/// The column that names an item: NAME where the table has one, else ID.
		/// </summary>
		public string ItemNameAttributeName
		{
			// HasColumn ignores case, so a column stored as "name" still yields "NAME".
			get { return HasColumn("NAME") ? "NAME" : "ID"; }
		}

		public bool Synchronize
		{
			get { return true; }
		}

		public bool UsesGUIDPrimaryKey
		{
			get { return false; }
		}

		public int ColumnCount
		{
			get { return columns.Count; }
		}

		public ColumnInfo this[int Index]
		{
			// A position outside the list throws from the list indexer.
			get { return columns[Index]; }
		}

		public ColumnInfo this[string ColumnName]
		{
			get
			{
				// A linear, case-insensitive scan: among names that differ only in case the first
				// listed wins, and a missing name throws IndexOutOfRangeException naming both the
				// object and the column.
				foreach (ColumnInfo column in columns)
					if (string.Compare(column.ColumnName, ColumnName, true) == 0)
						return column;
				throw new IndexOutOfRangeException("The object \"" + objectName + "\" has no column \"" + ColumnName + "\".");
			}
		}

		public bool HasColumn(string ColumnName)
		{
			foreach (ColumnInfo column in columns)
				if (string.Compare(column.ColumnName, ColumnName, true) == 0)
					return true;
			return false;
		}

		public override string ToString()
		{
			return DisplayName;
		}

		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (objectInfo != (TelleRa.Database.ObjectInfo*)0)
			{
				TelleRa.Database.ObjectInfo* tmp;
				tmp = objectInfo;
				NativeMethods.ObjectInfo_delete(tmp);
				NativeMethods.Delete(tmp);
				objectInfo = (TelleRa.Database.ObjectInfo*)0;
				// Pressure is removed only when positive and then zeroed, and the images are
				// dropped only inside this branch, that is, only when a native object was held.
				if (nativeMemoryUsed > 0)
				{
					GC.RemoveMemoryPressure(nativeMemoryUsed);
					nativeMemoryUsed = 0;
				}
				if (largeImage != null)
				{
					largeImage = null;
				}
				if (smallImage != null)
				{
					smallImage = null;
				}
			}
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
