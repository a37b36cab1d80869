using System;
using System.Collections.Generic;

using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Authoring
{

	/// <summary>
	/// Respresents dynamic data from a static database.
	/// </summary>
	public class ScheduledProjectDynDataCollection : MFISerialize
	{

		/// <summary>
		/// Constructor that loads the data item list from the database.  This constructor includes only dynamic data items.
		/// </summary>
		internal ScheduledProjectDynDataCollection(ScheduledProject ParentScheduledParent) {

			parent = ParentScheduledParent;
			listDataItems = new List<ScheduledProjectDynData>();
			dbConnection = parent.dbConnection;

			//Load the known items if there is an associated scheduled project
			if(parent.ID>=0) {
				MFDBReader reader=null;	
				try {
					MFDBValues dataValues = new MFDBValues();
					dataValues.AddInt64(parent.ID, "PROJECTID");
					//Simple select one.
					reader = dbConnection.ExecuteReader("SELECT ID,DATA,NAME,OBJECTID,DELETED_BY,LAST_UPDATE FROM MF_SCHEDULED_PROJECT_DYNDATA WHERE DELETED_BY<0 AND PROJECTID=? ORDER BY ID", dataValues);
					while(reader.Read()) {
						// A row that fails to load is skipped so one bad definition does not stop
						// the project from loading.
						try {
							//Arguments=    Data Row ID   Data         Dynamic Data Definition      Object ID                   Deleted By                 Last update
							listDataItems.Add( new ScheduledProjectDynData(this, reader.GetInt64Value("id"), reader.GetByteArrayValue("Data"), reader.GetStringValue("name"), 
							reader.GetInt64Value("ObjectID"), reader.GetInt64Value("deleted_by"),  reader.GetDateTimeValue("last_update")));
						}
						catch {
							//Make sure a missing table definition doesn't cause a DNNR for mobile users.
						}
					}
				}
				finally {
					if(reader!=null)
						reader.Close();
				}
				
			}
		}
		
		/// <summary>
		/// The number of data items known in this collection.
		/// </summary>
		public int Count {
			get {
				return listDataItems.Count;
			}
		}

		/// <summary>
		/// Gets a enterprise data item by its index.
		/// </summary>
		public ScheduledProjectDynData this[int Index] {
			get {
				return listDataItems[Index];
			}
		}
	

		/// <summary>
		/// Adds a new scheduled dynamic enterprise data item to the list.
		/// </summary>
		/// <param name="ID">The dynamic enterprise data definition ID (data definition ID).</param>
		/// <param name="Definition">The enterprise data values for the data.</param>
		private void Add(long ID, DynamicDataDefinition Definition) {

			//Simply verify the definition is not null.
			if(Definition==null)
				throw new MFException(MFErrors.InvalidValue, "A null dynamic enterprise data definition cannot be added to the project.");

			//Add to the collection
			listDataItems.Add(new ScheduledProjectDynData(this, ID, MFSerializer.Serialize(Definition),
				Definition.Description, dbConnection.GetObjectInfo(Definition.ObjectName, false).ID, -1, Utility.NullDate));
		}

		/// <summary>
		/// Adds a dynamic enterprise data definition to the collection.
		/// </summary>
		/// <param name="Definition"></param>
		public void Add(DynamicDataDefinition Definition) {
			// -1 marks the definition as new, so its first save inserts it and takes the generated
			// ID.
			this.Add(-1, Definition);
		}

		/// <summary>
		/// Returns the scheduled project this data is associated with.
		/// </summary>
		public ScheduledProject Parent {
			get {
				return parent;
			}
		}
	
		/// <summary>
		/// Returns a scheduled project data object by its row ID.
		/// </summary>
		/// <param name="DynamicDataID">The row ID of the item to retrieve.</param>
		/// <returns>The ScheduledProjectDynData object.</returns>
		public ScheduledProjectDynData GetByID(long DynamicDataID) {
			foreach(ScheduledProjectDynData data in listDataItems) {
				if(data.ID==DynamicDataID) {
					return data;
				}
			}
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}

		/// <summary>
		/// Forcibly remove a data entry.
		/// </summary>
		/// <param name="data"></param>
		internal void RemoveData(ScheduledProjectDynData data) {
			try {
				// Unlike the static data collection there is no lookup map, so only the list needs
				// updating.
				listDataItems.Remove(data);
			}
			catch {}
		}
		
		/// <summary>
		/// Clears the collection, but does not delete.
		/// </summary>
		public void Clear() {
			listDataItems.Clear();
		}

		#region MFI Serialization Support
		private const int SERIALIZERVERSION = 2;

		/// <summary>
		/// Returns a blob from a serializer.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized AP profile.</param>
		public void Serialize(MFSerializer Serializer) {
			//Push data items
			Serializer.PushByte(SERIALIZERVERSION); //Version
			//Push the item list
			Serializer.PushListSequentially<ScheduledProjectDynData>(listDataItems);
		}
		
		/// <summary>
		/// Recreates this object reference.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized object.</param>
		public ScheduledProjectDynDataCollection(MFSerializer Serializer) {
			byte version = Serializer.GetByte();
			
			parent = (ScheduledProject)Serializer.GetContext("PARENTPROJECT");
			dbConnection = parent.dbConnection;
			// Child items read their parent from this key; it is removed once the list has been
			// read.
			Serializer.AddContext("PARENTSCHEDULEDPROJECTDYNDATACOLLECTION", this);
			
			//Grab the items.
			if(version<2) {
				listDataItems = Serializer.OldGetArrayListDirect<ScheduledProjectDynData>();
			}
			else listDataItems = Serializer.GetListSequentially<ScheduledProjectDynData>();

			Serializer.RemoveContext("PARENTSCHEDULEDPROJECTDYNDATACOLLECTION");
		}
		#endregion

		//List of the known project items.
		private List<ScheduledProjectDynData> listDataItems;
		private ScheduledProject parent;
		internal DBConnection dbConnection;
	}
}
