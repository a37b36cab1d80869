using System;
using System.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;


namespace TelleRa.DotNet.Authoring
{    
	/// <summary>
	/// A user assigned to a scheduled project
	/// </summary>
	public class ScheduledProjectUser : MFISerialize, IDisposable
	{
		/// <summary>
		/// The DBConnection
		/// </summary>
		private DBConnection dbConnection;
		/// <summary>
		/// Database ID of the assignment
		/// </summary>
		private long id;
		/// <summary>
		/// Assigned user ID
		/// </summary>
		private long assignedUserID;
		/// <summary>
		/// Who deleted this assignment, -1 if not
		/// </summary>
		private long deletedBy;
		/// <summary>
		/// The parent collection
		/// </summary>
		private ScheduledProjectUserCollection parent;
		/// <summary>
		/// Cached user item
		/// </summary>
		private ItemEntry item;
		/// <summary>
		/// Name of the assigned user
		/// </summary>
		private string userName;
		/// <summary>
		/// Dynamic data ID or -1
		/// </summary>
		private long dynDataID;
		/// <summary>
		/// Cached collection key
		/// </summary>
		private string key;

		/// <param name="ParentScheduledProjectUserCollection"></param>
		/// <param name="ID"></param>
		/// <param name="AssignedUserID"></param>
		/// <param name = "DeletedBy" ></param>
		/// <param name = "UserName" ></param>
		/// <param name="DynDataID"></param>
		internal ScheduledProjectUser(ScheduledProjectUserCollection ParentScheduledProjectUserCollection, long ID, long AssignedUserID, string UserName,  long DeletedBy, long DynDataID)
		{
			parent = ParentScheduledProjectUserCollection;
			// The collection must be non-null; the connection is taken from it, so a null parent
			// throws here.
			dbConnection = parent.dbConnection;

			// Negative user IDs are rejected because -1 is the marker for an unsaved or absent
			// record.
			if (AssignedUserID < 0)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}

			id = ID;
			assignedUserID = AssignedUserID;
			userName = UserName;
			deletedBy = DeletedBy;
			dynDataID = DynDataID;
		}

        public ItemEntry GetItem()
        {
            if(item == null)
            {
                item = new ItemEntry(dbConnection, "MF_USER", assignedUserID);
            }

            return item;
        }

        public long ID
		{
			get
			{
				return id;
			}
		}

        public long DeletedBy
		{
			get
			{
				return deletedBy;
			}
		}

        public long AssignedUserID
		{
			get
			{
				return assignedUserID;
			}

			set
			{
				if(value < 0)
				{
					throw new MFException(MFErrors.InvalidOperationOnNewItem);
				}

				assignedUserID = value;
				// Clearing the cached key and item forces them to rebuild from the new user ID.
				key = null;
				item = null;

                try
                {
                    // Any lookup failure leaves an empty name rather than failing the assignment.
                    userName = new ItemEntry(dbConnection, "MF_USER", assignedUserID).Name;
                }
                catch
                {
                    userName = "";
                }
			}
		}


		public string UserName
		{
			get
			{
				return userName;
			}
		}

		public bool IsNew
		{
			get
			{
				return id < 0;
			}
		}

		/// <summary>
		/// Makes this assigned user new in the collection
		/// </summary>
		public void MakeNew()
		{
			id = -1;
		}

        public bool IsDeleted
		{
			get
			{
				// Any non-negative user ID means deleted; -1 means not deleted.
				return deletedBy >= 0;
			}
		}


        public long DynDataID
		{
			get { return dynDataID; }
			// The key includes the dynamic data ID, so it must be rebuilt after a change.
			set { dynDataID = value; key = null;}
		}

		/// <summary>
		/// Gets the key of the assignment in the collection
		/// </summary>
		internal string Key
		{
			get
			{
				if (key == null)
				{
					// For example user 42 with no dynamic data gives the key "42:-1"; the pair
					// must be unique in the collection.
					key = assignedUserID.ToString() + ":" + dynDataID.ToString();
				}

				return key;
			}
		}


		/// <summary>
		/// Delete the user assignment from the database
		/// </summary>
		internal void Delete()
		{
			// An unsaved assignment has no row, so there is nothing to delete.
			if(IsNew)
			{
				return;
			};

            dbConnection.Delete("MF_SCHEDULED_PROJECT_ASSIGN", id);
		}

		/// <summary>
		/// Save the user assignment
		/// </summary>
		/// <param name = "ValidateRecord" ></param>
		internal void Save(bool ValidateRecord)
		{
			if(IsDeleted)
			{
				Delete();
				return;
			}

			MFDBValues values = new MFDBValues();
			values.AddInt64(assignedUserID, "ASSIGNEDUSER");
			values.AddInt64(parent.Parent.ID, "PROJECTID");
			values.AddInt64(dynDataID, "DYNDATAID");
            

			// Despite its name, "insert" true means update; false means insert a new row.
			bool insert = true;

			if(IsNew)
			{
				insert = false;
			};

			// With validation, an existing ID is updated only if its row is really there;
			// otherwise it is inserted keeping that ID.
			if(ValidateRecord && !IsNew)
			{
				insert = dbConnection.IsRecordInDatabase("MF_SCHEDULED_PROJECT_ASSIGN", id);
			};
            
			if(!insert)
			{
				if(!IsNew)
				{
					values.AddInt64(id, "ID");
				};

				// The insert returns the new ID, which makes IsNew false afterwards.
				id = dbConnection.Insert("MF_SCHEDULED_PROJECT_ASSIGN", values);
			}
			else
			{
				dbConnection.Update("MF_SCHEDULED_PROJECT_ASSIGN", values, id);
			}

		}

		/// <summary>
		/// Marks the user as deleted
		/// </summary>
		public void MarkAsDeleted()
		{
			if (IsNew)
			{
				// If not saved in the database, just delete into existance
				parent.RemoveUser(this);
				// The parent is dropped after removal, so this object must not be saved again.
				parent = null;
				return;
			}

            deletedBy = dbConnection.UserID;
		}

		/// <summary>
		/// Marks the user as not deleted
		/// </summary>
		public void UnMarkAsDeleted()
		{
            deletedBy = -1;
		}



		/// <summary>Converts this object to its string representation.</summary>
		/// <returns>A string representation.</returns>
		public override string ToString()
		{
			// Returns the user name.
			return userName;
		}

		/// <summary>
		/// Clean up the object
		/// </summary>
		public void Dispose()
		{
			if (item != null)
			{
				item.Dispose();
			}

			item = null;
            dbConnection = null;
            parent = null;
		}


		/// <summary>
		/// Serialize the object
		/// </summary>
		/// <param name="Serializer">Serializer</param>
		public void Serialize(MFSerializer Serializer)
		{
            // Format version 3; the reader below still accepts versions 1 and 2.
            Serializer.PushInt32(3);
			Serializer.PushInt64(id);
			Serializer.PushInt64(assignedUserID);
			Serializer.PushInt64(deletedBy);
			Serializer.PushString(userName);
            Serializer.PushInt64(dynDataID);
		}

		/// <summary>
		/// Create the object from a serializer
		/// </summary>
		/// <param name="Serializer">Serializer</param>
		public ScheduledProjectUser(MFSerializer Serializer)
		{
            int version = Serializer.GetInt32();

			// The collection must register this context before users are read, or the cast and the
			// next line fail.
			parent = (ScheduledProjectUserCollection)Serializer.GetContext("PARENTSCHEDULEDPROJECTUSERCOLLECTION");
			dbConnection = parent.dbConnection;

			id = Serializer.GetInt64();
			assignedUserID = Serializer.GetInt64();
			deletedBy = Serializer.GetInt64();

            if (version < 3)
            {
                // Versions before 3 stored an extra integer after deletedBy, read and discarded to
                // keep the stream aligned.
                Serializer.GetInt32();  // Unused user access amount
            }

			userName = Serializer.GetString();
            
			if(version > 1)
			{
				dynDataID = Serializer.GetInt64();
			}
			else
			{
                // Version 1 had no dynamic data ID, so -1 means none.
                dynDataID = -1;
			}
		}
	}
}
