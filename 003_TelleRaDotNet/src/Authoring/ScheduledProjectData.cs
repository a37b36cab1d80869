using System;
using System.Resources;

using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Represents data from a static database item that is attached to a scheduled project.
	/// </summary>
	public class ScheduledProjectData : MFISerialize {

		/// <summary>
		/// Scheduled project data constructor.
		/// </summary>
		/// <param name="ParentScheduledProjectDataCollection">The parent collection.</param>
		/// <param name="ID">The unique ID (in the current database) for this entry.</param>
		/// <param name="ObjectID">The ID of the object this item is stored in.</param>
		/// <param name="InstanceID">The unique instance ID of the database object.</param>
		/// <param name="DeletedBy">The ID of the user who deleted this item or -1 if not deleted.</param>
		/// <param name="IncludeLevels">The child associations to include.  Must be between 0 and 10.</param>
		/// <param name="LastUpdate">When this setting was last updated.</param>
		/// <param name="UserID">The ID of the user to filter this entry on or -1 for all users.</param>
		/// <param name="DynamicDataDefinitionID">The ID of the dynamic data collection this entry is bound to or -1 for all dynamic data.</param>
		internal ScheduledProjectData(ScheduledProjectDataCollection ParentScheduledProjectDataCollection, long ID, long ObjectID, object InstanceID, long DeletedBy, int IncludeLevels, DateTime LastUpdate, long UserID, long DynamicDataDefinitionID){

			// The parent must be set first because the connection is taken from it; a null parent
			// fails here before any field is set.
			parent = ParentScheduledProjectDataCollection;
			dbConnection = parent.dbConnection;

			//Simply verify the object exists.
			lock(dbConnection) {
				// The returned name is discarded; the call only serves to throw if the object ID
				// is unknown, so no entry is built for a missing object.
				dbConnection.GetObjectName(ObjectID);
			}

			//Verify instance id is either an string or long integer.
			if(!(InstanceID is long) && !(InstanceID is string))
				throw new MFException(MFErrors.InvalidItemInstance, "Instance id must be an Int64 or string");

			id = ID;
			objectID = ObjectID;
			instanceID = InstanceID;
			deletedBy = DeletedBy;
			includeLevels = IncludeLevels;
			lastUpdate = LastUpdate;

			// Snapshot of the loaded values; IsDirty compares against these, so a freshly loaded
			// row is clean unless its ID is negative.
			originalIncludeLevels = includeLevels;
			originalDeletedBy = deletedBy;


			// Any negative user ID is folded to -1, so -5 and -1 both mean all users and produce
			// the same lookup key in the collection.
			if(UserID<0)
				UserID = -1;

			if(DynamicDataDefinitionID<0)
				DynamicDataDefinitionID = -1;

			userID = UserID;
			originalUserID = UserID;
			
			dynDataID = DynamicDataDefinitionID;
			originalDynDataID = DynamicDataDefinitionID;
		}

		/// <summary>
		/// Returns the ID of this data row.
		/// </summary>
		public long ID {
			get {
				return id;
			}
		}

		/// <summary>
		/// Returns the name of the data object.
		/// </summary>
		public string ObjectName {
			get {
				return dbConnection.GetObjectName(objectID);
			}
		}

		/// <summary>
		/// Returns the ID of the data object.
		/// </summary>
		public long ObjectID {
			get {
				return objectID;
			}
		}

		/// <summary>
		/// Returns the ID of the data instance.
		/// </summary>
		public object InstanceID {
			get {
				return instanceID;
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
		/// Get or set the number of child associations to include for this item on sync. This amount does not effect dynamic data. This value must be between 0 and 10.
		/// </summary>
		public int IncludeLevels {
			get {
				return includeLevels;
			}
			set {
				// The range is inclusive: 0 and 10 are accepted, 11 and -1 throw and leave the old
				// value in place.
				if(value>10 || value<0)
					throw new MFException(MFErrors.InvalidValue, "The include level must be between 0 and 10");
				includeLevels = value;
			}
		}

		/// <summary>
		/// Return the ID of the user to filter this data entry on or -1 if for all users.
		/// </summary>
		public long UserID {
			get {
				return userID;
			}
			set {
				userID = value;
				if(userID<0)
					userID = -1;
			}
		}

		/// <summary>
		/// Return or set the ID of the dynamic data definition to filter this data entry on or -1 if for all dynamic data.
		/// </summary>
		public long DynamicDataDefinitionID {
			get {
				return dynDataID;
			}
			set {
				dynDataID = value;
				// Clearing the dynamic data binding also clears the user filter, so setting -3
				// leaves both fields at -1.
				if(dynDataID<0) {
					userID = -1;
					dynDataID = -1;
				}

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
				// Zero counts as deleted; only negative values mean the row is live.
				return deletedBy>=0;
			}
		}

		/// <summary>
		/// Sets the ID to -1 so when this item is saved it will be re-inserted as a new row.
		/// </summary>
		public void MakeNew() {
			id = -1;
		}

		/// <summary>
		/// Forcibly deletes this fitem from the database.
		/// </summary>
		internal void Delete() {
			if(IsNew)
				return;
			// Only rows that were saved before have a database row to remove; new rows return
			// above without a database call.
			dbConnection.Delete("MF_SCHEDULED_PROJECT_DATA", id);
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
				// A deleted item is removed rather than written, and the original values are not
				// reset afterwards, so it stays dirty.
				Delete();
				return;
			}

			//Prepare the data items.
			MFDBValues dataValues = new MFDBValues();
			dataValues.AddInt64(objectID, "DATATABLE");
			//Save based on type - long int or string
			if(instanceID is string) {
				// Exactly one of the two instance columns is filled and the other is written as
				// null; the loader reads the string column first.
				dataValues.AddString(instanceID.ToString(), "DATAENTITYGUID");
				dataValues.AddNull(ColumnDataType.MF_Integer, "DATAENTITY");
			}
			else if(instanceID is long) {
				dataValues.AddInt64(Convert.ToInt64(instanceID), "DATAENTITY");
				dataValues.AddNull(ColumnDataType.MF_String, "DATAENTITYGUID");
			}
			else throw new Exception("Instance is is not a valid Int64 or string.");
			
			dataValues.AddInt64(parent.Parent.ID, "PROJECTID");
			dataValues.AddInt32(includeLevels, "INCLUDELEVELS");
			dataValues.AddInt64(userID, "USERID");
			dataValues.AddInt64(dynDataID, "DYNDATAID");

			bool UpdaterecordInDatabase;

			if(IsNew)
				UpdaterecordInDatabase = false;
			else
				UpdaterecordInDatabase = true;

			if(ValidateRecord && !IsNew) {
				// Checking the database lets an item with an ID that no longer exists be inserted
				// again under the same ID instead of updating nothing.
				UpdaterecordInDatabase = dbConnection.IsRecordInDatabase("MF_SCHEDULED_PROJECT_DATA", id);
			}

			if(!UpdaterecordInDatabase) {
				//If inserting then include the ID field if set
				if(!IsNew)
					dataValues.AddInt64(id, "ID"); //Send the ID with this INSERT
				id = dbConnection.Insert("MF_SCHEDULED_PROJECT_DATA", dataValues);
			
			}		
			else {
				dbConnection.Update("MF_SCHEDULED_PROJECT_DATA", dataValues, id);
			}

			// The deleted snapshot is not reset here, so only the other fields return to clean
			// after a save.
			originalIncludeLevels = includeLevels;
			originalUserID = userID;
			originalDynDataID = dynDataID;
			
		}

		/// <summary>
		/// Marks this item for deletion.  It will be deleted on save.
		/// </summary>
		public void MarkAsDeleted() {
			if(IsNew) {
				// An unsaved item has no row to delete, so it is just dropped from the collection
				// and detached; using it afterwards has no parent.
				parent.RemoveData(this);
				parent=null;
			}
			else deletedBy = dbConnection.UserID;
		}

		/// <summary>
		/// Returns true if any properties have changed since last create or save.
		/// </summary>
		public bool IsDirty {
			get {
				return id<0 || 
						includeLevels!=originalIncludeLevels || 
						deletedBy != originalDeletedBy ||
						userID!=originalUserID ||
						dynDataID!=originalDynDataID;
			}
		}

		/// <summary>
		/// Resets the dirty state.
		/// </summary>
		internal void ResetDirty() {
			originalIncludeLevels = includeLevels;
			originalDeletedBy = deletedBy;
			originalUserID = userID;
			originalDynDataID = dynDataID;
		}

		/// <summary>
		/// Retrieves the item reference to which this data relates.
		/// </summary>
		/// <returns>The data item relates to or null if there is no appropriate instance.</returns>
		public ItemEntry GetItem() {
			if(item==null) {
				// The item is built once and cached; later changes to the instance do not rebuild
				// it.
				item = new ItemEntry(dbConnection, ObjectName, instanceID);
			}
			return item;
		}

		#region MFI Serialization Support
		internal const int SERIALIZERVERSION = 4;

		/// <summary>
		/// Returns a blob from a serializer.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized AP profile.</param>
		public void Serialize(MFSerializer Serializer) {
			//Push data items
			Serializer.PushInt32(SERIALIZERVERSION);
			// The field order here must match the reading constructor exactly; the version number
			// lets older blobs still be read.
			Serializer.PushInt64(id);
			Serializer.PushInt64(objectID);
			//Serialize based on data type
			if(instanceID is long) {
				// Type marker: 0 is followed by an Int64 instance ID, 1 by a string, as read back
				// for version 4 and later.
				Serializer.PushByte((Byte)0);
				Serializer.PushInt64(Convert.ToInt64(instanceID));
			}
			else {
				Serializer.PushByte((Byte)1);
				Serializer.PushString(instanceID.ToString());
			}
			Serializer.PushInt64(deletedBy);
			Serializer.PushInt32(includeLevels);
			Serializer.PushInt64(userID);
			Serializer.PushInt64(dynDataID);
		}
		
		/// <summary>
		/// Recreates this object reference.
		/// </summary>
		/// <param name="Serializer">The blob that contains the serialized object.</param>
		public ScheduledProjectData(MFSerializer Serializer) {
			int version = Serializer.GetInt32();

			// The collection registers itself under this context key before reading its items, so
			// the parent is present only while it deserializes.
			parent = (ScheduledProjectDataCollection)Serializer.GetContext("PARENTSCHEDULEDPROJECTDATACOLLECTION");
			dbConnection = parent.dbConnection;

			id = Serializer.GetInt64();
			objectID = Serializer.GetInt64();
			// Blobs before version 4 only held numeric instance IDs, so no type marker is read.
			if(version<4)
				instanceID = Serializer.GetInt64();
			else {
				//If datatype is 1 then a string
				if(Serializer.GetByte()==1)
					instanceID = Serializer.GetString();
				else instanceID = Serializer.GetInt64(); //If 0 then a long int.
			}
			deletedBy = Serializer.GetInt64();
			includeLevels = Serializer.GetInt32();
			if(version<2)
				Serializer.GetString(); //Used to be the name of the item.
			// Setting the snapshot to -1, outside the 0..10 range, makes every deserialized item
			// dirty, so it is always written on the next save.
			originalIncludeLevels = -1;

			//New in version 3
			if(version>=3) {
				userID = Serializer.GetInt64();
				dynDataID = Serializer.GetInt64();
			}
			else {
				userID = -1;
				dynDataID = -1;
			}

			//Always reset the dirty original state.
			originalUserID = userID;
			originalDynDataID = dynDataID;
		}
		#endregion

		
		private DBConnection dbConnection;
		//ID of this record.
		private long id;
		private long objectID;
		private object instanceID;
		private long deletedBy;
		private long originalDeletedBy;
		private int includeLevels;
		private int originalIncludeLevels;
		private long userID;
		private long originalUserID;
		private long dynDataID;
		private long originalDynDataID;
		private DateTime lastUpdate;
		private ScheduledProjectDataCollection parent;
		private ItemEntry item;
	}

}
