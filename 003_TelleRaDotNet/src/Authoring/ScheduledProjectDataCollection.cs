using System;
using System.Collections.Generic;

using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Respresents data from a static database.
	/// </summary>
	public class ScheduledProjectDataCollection : MFISerialize
	{

		/// <summary>
		/// Constructor that loads the data item list from the database.
		/// </summary>
		/// <param name="ParentScheduledParent">The scheduled project for this collection.</param>
		/// <param name="IncludeDynamicDataEntries">True to include dynamic data, false otherwise.</param>
		/// <param name="IncludeStaticDataEntries">True to include static data entries, false to exclude.</param>
		internal ScheduledProjectDataCollection(ScheduledProject ParentScheduledParent, bool IncludeDynamicDataEntries, bool IncludeStaticDataEntries) {

			// The user object info is requested with its result discarded, before any rows are
			// read.
			parent = ParentScheduledParent;
			listDataItems = new List<ScheduledProjectData>();
			dbConnection = parent.dbConnection;

			dbConnection.GetObjectInfo("MF_USER", true);

			//Load the known items if there is an associated scheduled project
			if(parent.ID>=0) {
				MFDBReader reader=null;	
				try {
					//Select based on the parameters.
					string where;

					MFDBValues dataValues = new MFDBValues();
					dataValues.AddInt64(parent.ID, "PROJECTID");

					// With dynamic entries only, nothing is loaded: the list stays empty and the
					// reader stays null, so the finally block does nothing.
					if(IncludeDynamicDataEntries && IncludeStaticDataEntries)
						where = "DELETED_BY<0 AND PROJECTID=?";
					else if(IncludeStaticDataEntries==true)
						where = "DELETED_BY<0 AND PROJECTID=? AND DYNDATAID<0";
					else return; //Just return nothing since static data entries were excluded.
					
					//Simple select one.
					reader = dbConnection.ExecuteReader("SELECT ID,DATATABLE,DATAENTITY,DATAENTITYGUID,USERID,DYNDATAID,DELETED_BY,INCLUDELEVELS,LAST_UPDATE FROM MF_SCHEDULED_PROJECT_DATA WHERE " + where, dataValues);
					while(reader.Read()) {

						//Get the user
						long user = -1;
						long dyn_data = -1;
						// A null user or dynamic data column means the -1 meaning all users or all
						// dynamic data.
						if(!reader.IsNull("userid"))
							user = reader.GetInt64Value("userid");
						if(!reader.IsNull("dyndataid"))
							dyn_data = reader.GetInt64Value("dyndataid");

						//Determine whether we are retrieving a string or a long integer.
						object dataEntity;
						if(reader.IsNull("DATAENTITYGUID"))
							dataEntity = reader.GetInt64Value("DATAENTITY");
						else {
							dataEntity = reader.GetStringValue("DATAENTITYGUID");
							// An empty GUID string falls back to the numeric column, so such a row
							// keys as a long instance rather than as an empty string.
							if(((String)dataEntity).Length==0) {
								//Cater for times when empty string stored, typically this happens where there is a failed sync at the client with object instance assignment as the struct gets populated without values.
								dataEntity = reader.GetInt64Value("DATAENTITY");
							}
						}
						
						//Grab the data and store it in the list.
						//Arguments =      Data Row ID   Data Table ID   Instance Id        Deleted By                  Include Levels  Last Update   User   Dynamic Data
						listDataItems.Add( new ScheduledProjectData(this, reader.GetInt64Value("id"), reader.GetInt32Value("DataTable"), dataEntity, reader.GetInt64Value("deleted_by"),  reader.GetInt32Value("IncludeLevels"), reader.GetDateTimeValue("last_update"), user, dyn_data)); 

					}
					//Reader is closed on return of function
				}
				finally {
					// The reader is closed on every path, including an exception while building an
					// entry.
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
		/// Gets a ScheduledProjectData object by its row number.
		/// </summary>
		public ScheduledProjectData this[int Index] {
			get {
				return listDataItems[Index];
			}
		}
	
		/// <summary>
		/// Searches for an existing scheduled project data entry in the collection and returns it, or null if not existant.
		/// </summary>
		/// <param name="ObjectID">The ID of the object in the database.</param>
		/// <param name="InstanceID">The instance id of the object in the database to add, either string or long.</param>
		/// <param name="UserID">If >=0 only sync for this user id.</param>
		/// <param name="DynamicDefinitionID">The dynamic data definition this data is now associated with or -1 to remove from an association. If >=0 this will filter on only dynamic data objects.</param>
		public ScheduledProjectData FindItem(long ObjectID, object InstanceID, long UserID, long DynamicDefinitionID) {

			//Prepare the ids.
			if(UserID<0)
				UserID = -1;
			// Values are normalized the same way as in the data constructor so that keys built
			// here match the ones built from stored items.
			if(DynamicDefinitionID<0)
				DynamicDefinitionID = -1;

			//Re-create the item hash if it is null (was changed).
			if(itemHash==null) {
				// The map is rebuilt lazily from the list; Add throws if two items share a key,
				// such as a duplicate row in the database.
				itemHash = new Dictionary<string, ScheduledProjectData>();
				foreach(ScheduledProjectData data in listDataItems) {
					// Key format: object, instance, user and dynamic definition joined by colons,
					// for example "12:345:-1:-1". A long 345 and the string "345" give the same
					// key.
					string hashItemSync = data.ObjectID.ToString() + ":" + data.InstanceID.ToString() + ":" + data.UserID.ToString() + ":" + data.DynamicDataDefinitionID.ToString();
					//Add the item to the hashtable.
					itemHash.Add(hashItemSync, data);
				}
			}

			//Look up the object.
			string itemSync = ObjectID.ToString() + ":" + InstanceID.ToString() + ":" + UserID.ToString() + ":" + DynamicDefinitionID.ToString();
			if(itemHash.ContainsKey(itemSync)) {
				return itemHash[itemSync];
			}

			return null;
		}

		/// <summary>
		/// Returns true if this item is in the collection.
		/// </summary>
		/// <param name="ObjectID">The ID of the object in the database.</param>
		/// <param name="InstanceID">The instance id of the object in the database to add, either string or long.</param>
		/// <param name="UserID">If >=0 only sync for this user id.</param>
		/// <param name="DynamicDefinitionID">The dynamic data definition this data is now associated with or -1 to remove from an association. If >=0 this will filter on only dynamic data objects.</param>
		public bool IsItemInCollection(long ObjectID, object InstanceID, long UserID, long DynamicDefinitionID) {

			// Without a map, FindItem builds it; any failure, such as duplicate keys, is reported
			// as not present rather than thrown.
			if(itemHash==null) {
				try {
					ScheduledProjectData data = FindItem(ObjectID, InstanceID, UserID, DynamicDefinitionID);
					return data!=null;
				}
				catch {
					return false;
				}
			}
			else {
				// This branch does not fold negative IDs to -1, so a user ID of -5 is not matched
				// against a stored -1.
				string itemSync = ObjectID.ToString() + ":" + InstanceID.ToString() + ":" + UserID.ToString() + ":" + DynamicDefinitionID.ToString();
				return itemHash.ContainsKey(itemSync);
			}
		}

		/// <summary>
		/// Adds a new scheduled data sync item to the list.  The new item may be added with an InstanceID of -1 in which case all objects in the database will be syned. Throws an exception if the item is already assigned to this scheduled project.
		/// </summary>
		/// <param name="Item">The items reference.  This item supports adding an item with an instance id of -1.</param>
		/// <param name="UserID">If >=0 only sync for this user id.</param>
		/// <param name="DynamicDataDefinitionID">The dynamic data definition this data is now associated with or -1 to remove from an association. If >=0 this will filter on only dynamic data objects.</param>
		public ScheduledProjectData Add(ItemEntryPointer Item, long UserID, long DynamicDataDefinitionID) {
			if(!dbConnection.HasObject(Item.ObjectName))
				throw new MFException(MFErrors.InvalidObject);

			//Get the object info to retrieve the ID and to ensure it is allowed to be synchronized.
			ObjectInfo info = dbConnection.GetObjectInfo(Item.ObjectName, false);

			if(!info.Synchronize) {
				throw new MFException(MFErrors.ObjectNotAllowedForSynchronization);
			}

			// This call also makes sure the map exists, which the Add into the map below relies
			// on.
			if(IsItemInCollection(info.ID, Item.InstanceID, UserID, DynamicDataDefinitionID)) {
				throw new Exception("This item is already assigned to this scheduled project.");
			}
			
			//Create the new project data object.
			ScheduledProjectData newSyncObj = new ScheduledProjectData(this, -1, info.ID, Item.InstanceID, -1, 0, Utility.NullDate, UserID, DynamicDataDefinitionID);
			
			string itemSync = info.ID.ToString() + ":" + Item.InstanceID.ToString() + ":" + UserID.ToString() + ":" + DynamicDataDefinitionID.ToString();
			// Map and list are updated together so the lookup stays consistent with the list
			// without rebuilding.
			itemHash.Add(itemSync, newSyncObj);
			
			//Add the new object to the list and return.
			listDataItems.Add(newSyncObj);
			return newSyncObj;
		}

		/// <summary>
		/// Adds a new scheduled data sync item to the list.  The new item may be added with an InstanceID of -1 in which case all objects in the database will be syned. Throws an exception if the item is already assigned to this scheduled project.
		/// </summary>
		/// <param name="Item">The item reference.  This object supports adding an item with an instance id of -1.</param>
		public ScheduledProjectData Add(ItemEntryPointer Item) {
			// -1 for both means no user filter and no dynamic data binding.
			return this.Add(Item, -1, -1);
		}

		/// <summary>
		/// Adds a new scheduled data sync item to the list.  Throws an exception if the item is already assigned to this scheduled project.
		/// </summary>
		/// <param name="Item">The item referece.</param>
		public ScheduledProjectData Add(ItemEntry Item) {
			return this.Add(new ItemEntryPointer(Item.ObjectInfo.ObjectName, Item.ID, Item.Name));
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
		/// Forcibly remove a data entry.
		/// </summary>
		/// <param name="data"></param>
		internal void RemoveData(ScheduledProjectData data) {
			try {
				// The key is built from the item's current values; if they changed since it was
				// added, the stored key is not found.
				string hashItemSync = data.ObjectID.ToString() + ":" + data.InstanceID.ToString() + ":" + data.UserID.ToString() + ":" + data.DynamicDataDefinitionID.ToString();
				if(listDataItems.Contains(data)) {
					try {
						itemHash.Remove(hashItemSync);
					}
					catch {}
					listDataItems.Remove(data);
				}
			}
			catch {
				// Any failure discards the map so the next lookup rebuilds it from the list.
				itemHash = null;
			}
		}

		/// <summary>
		/// Returns a scheduled project data object by its row ID.
		/// </summary>
		/// <param name="ItemAssignmentID">The row ID of the item to retrieve.</param>
		/// <returns>The ScheduledProjectData object.</returns>
		public ScheduledProjectData GetByID(long ItemAssignmentID) {
			foreach(ScheduledProjectData data in listDataItems) {
				if(data.ID==ItemAssignmentID) {
					return data;
				}
			}
			// A missing ID throws instead of returning null; new items all share ID -1, so the
			// first one is returned for -1.
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}
		
		/// <summary>
		/// Clears the collection, but does not delete.
		/// </summary>
		public void Clear() {
			// Dropping the map forces a rebuild on the next lookup so no removed item is still
			// found.
			itemHash = null;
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
			Serializer.PushInt32(SERIALIZERVERSION);
			//Push the item list
			Serializer.PushListSequentially<ScheduledProjectData>(listDataItems);
		}
		
		/// <summary>
		/// Recreates this object reference.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized object.</param>
		public ScheduledProjectDataCollection(MFSerializer Serializer) {
			int version = Serializer.GetInt32();
			
			parent = (ScheduledProject)Serializer.GetContext("PARENTPROJECT");
			dbConnection = parent.dbConnection;
			// Child items find this collection through this key while reading; it is removed
			// afterwards so later objects do not see it.
			Serializer.AddContext("PARENTSCHEDULEDPROJECTDATACOLLECTION", this);
			
			//Grab the items.
			if(version<2) {
				// Version 1 blobs used the older list layout.
				listDataItems = Serializer.OldGetArrayListDirect<ScheduledProjectData>();
			}
			else listDataItems = Serializer.GetListSequentially<ScheduledProjectData>();

			Serializer.RemoveContext("PARENTSCHEDULEDPROJECTDATACOLLECTION");
		}
		#endregion
		
		//List of the known project items.
		private List<ScheduledProjectData> listDataItems;
		private ScheduledProject parent;
		internal DBConnection dbConnection;
		/// <summary>
		/// Null means the lookup map must be rebuilt from the list before use.
		/// </summary>
		private Dictionary<string, ScheduledProjectData> itemHash = null;
	}
}
