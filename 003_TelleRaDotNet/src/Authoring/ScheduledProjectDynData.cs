using System;
using System.Collections.Generic;

using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Represents dynamic data within a scheduled project.
	/// </summary>
	public class ScheduledProjectDynData : MFISerialize {

		/// <summary>
		/// Constructor to create this object from existing information.
		/// </summary>
		/// <param name="ParentScheduledProjectDynDataCollection">The parent collection.</param>
		/// <param name="ID">The ID in the current database or -1 if this item is new and has never been saved.</param>
		/// <param name="Data">The dynamic data definition.</param>
		/// <param name="Description">The description of the dynamic data.</param>
		/// <param name="ObjectID">The ID of the object stored one with this collection.</param>
		/// <param name="DeletedBy">The user that deleted this row.</param>
		/// <param name="LastUpdate">The time this row was last updated.</param>
		internal ScheduledProjectDynData(ScheduledProjectDynDataCollection ParentScheduledProjectDynDataCollection, long ID, byte[] Data, string Description, long ObjectID, long DeletedBy, DateTime LastUpdate){

			parent = ParentScheduledProjectDynDataCollection;
			dbConnection = parent.dbConnection;

			//Simply verify the object exists.
			dbConnection.GetObjectName(ObjectID);

			id = ID;
			objectID = ObjectID;
			data = Data;
			// The header must be stripped before the data is stored so later parsing sees the
			// plain definition format.
			VerifyData(); //(verify the data and remove dynamic data different header MFS1.0).
			description = Description;
			deletedBy = DeletedBy;
			lastUpdate = LastUpdate;
		}

		/// <summary>
		/// Ensures that the data is compatible with a regular dynamic data object (not a Mobile File Set dynamic data object, which is slightly different).
		/// </summary>
		private void VerifyData() {
			//Check if this data has the  header MFS1.0.
			if(data.Length>11 && data[0]==6 && data[1]=='M' && data[2]=='F' && data[3]=='S' && data[4]=='1' && data[5]=='.' && data[6]=='0') {
				//Remove the 11 bytes MFS1.0. header.
				byte[] newData = new byte[data.Length-11];
				// Example: a 111-byte array becomes the 100 bytes starting at offset 11.
				Array.Copy(data, 11, newData, 0, data.Length-11);
				data = newData;
			}
		}

		/// <summary>
		/// Returns the ID of this data definition.
		/// </summary>
		public long ID {
			get {
				return id;
			}
		}
	
		/// <summary>
		/// Sets the ID to -1 so when this item is saved it will be re-inserted as a new row.
		/// </summary>
		public void MakeNew() {
			id = -1;
		}

		/// <summary>
		/// Retrieves the dynamic data definition object.
		/// </summary>
		public DynamicDataDefinition DynamicDataDefinition {
			get {
				if(definition==null) {
					// Parsed on first use and cached; the cached definition is not refreshed if
					// the stored bytes change.
					definition = DynamicDataDefinition.LoadFromBytes(parent.dbConnection, data);
				}
				return definition;
			}
			set {
				definition = value;
				// Bytes, description and object ID are all derived from the new definition so a
				// save writes a consistent row.
				data = MFSerializer.Serialize(definition);

				//Update the information.
				if(definition.Description!=description)
					description = definition.Description;
				//Update the object ID here.
				long newObjID = dbConnection.GetObjectInfo(definition.ObjectName, false).ID;
				if(objectID != newObjID) {
					objectID = newObjID;
				}
				// Changing the definition does not otherwise touch the ID, so without this flag a
				// saved item would not be written again.
				dirty = true; //Make sure the object is save because the definition changed.
			}
		}

		/// <summary>
		/// Returns the name of the object this dynamic data collection is saved with.
		/// </summary>
		public string ObjectName {
			get {
				return dbConnection.GetObjectName(objectID);
			}
		}

		/// <summary>
		/// Returns the ID of object this dynamic data collection definition set is saved with.
		/// </summary>
		public long ObjectID {
			get {
				return objectID;
			}
		}

		/// <summary>
		/// Returns the ID of the user who deleted this record or -1 if not deleted.
		/// </summary>
		public long DeletedBy {
			get {
				return deletedBy;
			}
		}

		/// <summary>
		/// Returns the last time this record was updated.
		/// </summary>
		public DateTime LastUpdate {
			get {
				return lastUpdate;
			}
		}

		/// <summary>
		/// Returns this dynamic data definition set's description.
		/// </summary>
		public string Description {
			get {
				return description;
			}
		}

		/// <summary>
		/// Returns true if this item has not been saved to the database yet.  Its ID will be -1.
		/// </summary>
		public bool IsNew {
			get {
				return (id<0);
			}
		}

		/// <summary>
		/// Returns true if this item is marked as being deleted.  The item will be deleted when it is saved.
		/// </summary>
		public bool IsDeleted {
			get {
				return deletedBy>=0;
			}
		}

		/// <summary>
		/// Forcibly deletes this fitem from the database.
		/// </summary>
		internal void Delete() {
			if(IsNew)
				return;
			dbConnection.Delete("MF_SCHEDULED_PROJECT_DYNDATA", id);
			// On the server, static entries bound to this definition are marked deleted by the
			// current user with a fresh update time, so they are no longer live.
			if(!dbConnection.IsClientDatabase) {
				//Update static data's modified time because it too is modified (it's dyndataid changes).
				MFDBValues dataValues = new MFDBValues();
				dataValues.AddInt64(dbConnection.UserID, "USERID");
				dataValues.AddInt64(ID, "DYNDATAID");
				dbConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT_DATA SET LAST_UPDATE=" + DBUtility.GetCurrentDateSyntax(dbConnection.DatabaseType, true) + ", DELETED_BY=? WHERE DYNDATAID=?", dataValues, false);
			}
		}

		/// <summary>
		/// Saves this data item.
		/// </summary>
		/// <param name="ValidateRecord">True to check the database for the actual record instead of using the IsNew flag.</param>
		internal void Save(bool ValidateRecord) {
			//Only do if dirty
			if(!IsDirty)
				return;

			//Check for deleted items
			if(IsDeleted) {
				Delete();
				return;
			}

			//Prepare the data items.
			MFDBValues dataValues = new MFDBValues();
			dataValues.AddByteArray(data, "DATA");
			dataValues.AddString(description, "NAME");
			dataValues.AddInt64(parent.Parent.ID, "PROJECTID");
			dataValues.AddInt64(objectID, "OBJECTID");
			
			// Without validation a positive ID is trusted to exist and updated; validation inserts
			// it again when the row is missing.
			bool UpdaterecordInDatabase = (!IsNew);
			if(ValidateRecord && !IsNew) {
				UpdaterecordInDatabase = dbConnection.IsRecordInDatabase("MF_SCHEDULED_PROJECT_DYNDATA", id);
			}

			if(!UpdaterecordInDatabase) {
				//If inserting then include the ID field if set
				if(!IsNew)
					dataValues.AddInt64(id, "ID"); //Send the ID with this INSERT
				id = dbConnection.Insert("MF_SCHEDULED_PROJECT_DYNDATA", dataValues);
			}		
			else {
				dbConnection.Update("MF_SCHEDULED_PROJECT_DYNDATA", dataValues, id);
			}

			// Static entries bound to this definition but stored under a different object are
			// marked deleted, since the definition now covers another object.
			if(!dbConnection.IsClientDatabase) {
				//Update static data's modified time because it too is modified (it's dyndataid changes).
				MFDBValues dataValues2 = new MFDBValues();
				dataValues2.AddInt64(dbConnection.UserID, "USERID");
				dataValues2.AddInt64(ID, "DYNDATAID");
				dataValues2.AddInt64(objectID, "OBJECTID");
				dbConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT_DATA SET LAST_UPDATE=" + DBUtility.GetCurrentDateSyntax(dbConnection.DatabaseType, true) + ", deleted_by=? where dyndataid=? and datatable!=?", dataValues2, true);
			}
		}

		/// <summary>
		/// Marks this item for deletion.  It will be deleted on save.
		/// </summary>
		public void MarkAsDeleted() {
			if(IsNew) {
				//Just remove it from the collection.
				parent.RemoveData(this);
				parent=null;
			}
			else {
				//Mark for deletion.
				deletedBy = dbConnection.UserID;
				// Without this flag a saved item would not be seen as dirty and the delete would
				// never reach the database.
				dirty = true;
			}
		}

		/// <summary>
		/// Returns true if any properties have changed since last create or save.
		/// </summary>
		public bool IsDirty {
			get {
				// The flag is never cleared in the code shown, so a saved item stays dirty and is
				// written on every save.
				return (id<0) || dirty;
			}
		}

		/// <summary>
		/// Retrieves the name of the dynamic datas entry in the scheduled project dyndata table.
		/// </summary>
		/// <returns></returns>
		public static string GetDynamicDataName(DBConnection Connection, long DynamicDataID) {
			// Names are cached per master database ID, so two connections to the same database
			// share one cache.
			string databaseID = Connection.MasterDBID;
			//First ensure that all cache's are in the dync data colleciton table.
			lock(dynDataNamesCache) {
				if(dynDataNamesCache.ContainsKey(databaseID)) {
					//If key exists then the cache exists for this database ID.
					if(dynDataNamesCache[databaseID].ContainsKey(DynamicDataID)) {
						//if this database ID has the cache then does it have the id in the list, if so quickly return.
						return dynDataNamesCache[databaseID][DynamicDataID];
					}
				}
				else {
					// The per-database map is created under the lock, but the query below runs
					// outside it, so two threads may both query the same ID.
					dynDataNamesCache.Add(databaseID, new Dictionary<long, string>());
				}
			}
			
			MFDBReader reader = null; string name = null;
			try {
				//Get the name of the dynamic data entry - if not found then don't cache the entry inn case user syncs later.
				MFDBValues dataValues = new MFDBValues();
				dataValues.AddInt64(DynamicDataID, "ID");
				lock(Connection) {
					reader = Connection.ExecuteReader("SELECT NAME,DELETED_BY FROM MF_SCHEDULED_PROJECT_DYNDATA WHERE ID=?", dataValues);
				}
				if(reader.Read()) {
					// A non-negative DELETED_BY marks the name with a deleted suffix, for example
					// "Orders (Deleted)".
					name = reader.GetStringValue(0) + (reader.GetInt64Value(1)<0?"":" (Deleted)");
				}
			}
			catch {}
			finally {
				if(reader!=null)
					reader.Close();
				reader=null;
			}
			if(name==null) {
				// Lookup failures and missing rows are not cached, so a definition added later is
				// found on the next call.
				return "Unknown dynamic data entry with id " + DynamicDataID.ToString();
			}

			//At this stage the dynamic data id was found in the database, cache it.
			lock(dynDataNamesCache) {
				dynDataNamesCache[databaseID][DynamicDataID] = name;
			}

			return name;
		}

		/// <summary>
		/// Notifies the system that the name of a dyanmic data definition may have changed.
		/// </summary>
		/// <param name="DynamicDataIDs">A list of IDs that may want to be retired from the cache.</param>
		public static void NotifyDynamicDataChange(DBConnection Connection, List<long> DynamicDataIDs) {
			string databaseID = Connection.MasterDBID;
			try {
				lock(dynDataNamesCache) {
					if(dynDataNamesCache.ContainsKey(databaseID)) {
						//Retrieve the cache for this database.
						Dictionary<long, string> cache = dynDataNamesCache[databaseID];

						// A null or empty list clears the whole cache for this database.
						if(DynamicDataIDs==null || DynamicDataIDs.Count==0) {
							//Simply remove all the dynamic data name cache entries to clear it.
							cache.Clear();
						}
						else {
							//Remove the individual keys.
							foreach(long id in DynamicDataIDs) {
								if(cache.ContainsKey(id))
									cache.Remove(id);
							}
						}
					}
				}
			}
			catch {
				// If anything fails, the whole cache for every database is discarded so stale
				// names cannot remain.
				dynDataNamesCache = new Dictionary<string, Dictionary<long, string>>();
			}
		}
		private static Dictionary<string, Dictionary<long,string>> dynDataNamesCache = new Dictionary<string, Dictionary<long, string>>();

		/// <summary>
		/// Returns a blob from a serializer.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized AP profile.</param>
		public void Serialize(MFSerializer Serializer) {
			//Push data items
			Serializer.PushByte(1); //Version
			Serializer.PushInt64(id);
			Serializer.PushInt64(objectID);
			Serializer.PushInt64(deletedBy);
			// Field order must match the reading constructor; the version byte is written but not
			// checked when reading.
			Serializer.PushBytes(data);
			Serializer.PushString(description);
		}
		
		/// <summary>
		/// Recreates this object reference.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized object.</param>
		public ScheduledProjectDynData(MFSerializer Serializer) {
			//Version
			Serializer.GetByte();

			parent = (ScheduledProjectDynDataCollection)Serializer.GetContext("PARENTSCHEDULEDPROJECTDYNDATACOLLECTION");
			dbConnection = parent.dbConnection;

			id = Serializer.GetInt64();
			objectID = Serializer.GetInt64();
			deletedBy = Serializer.GetInt64();
			data = Serializer.GetBytes();
			// Older blobs may still carry the header, so it is stripped again after reading.
			VerifyData(); //(verify the data and remove dynamic data different header MFS1.0).
			description = Serializer.GetString();
		}

		//ID of this record.
		private long id;
		private byte[] data;
		private string description;
		
		private long objectID;
		private DateTime lastUpdate;
		private long deletedBy;
		private DBConnection dbConnection;

		//Cached definition or null if we haven't loaded from the data id and the definition is not already loaded.
		private DynamicDataDefinition definition;

		//Parent collection this item is directly part of.
		private ScheduledProjectDynDataCollection parent;

		//Is this item dirty?
		private bool dirty;

	}

}
