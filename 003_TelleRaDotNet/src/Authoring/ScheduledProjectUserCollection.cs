using System;
using System.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Collection of the users assigned to a scheduled project
	/// </summary>
	public class ScheduledProjectUserCollection : MFISerialize, IDisposable
	{
		private MFSortedList<string, ScheduledProjectUser> listUserItems;
		private ScheduledProject parent;

		/// <summary>
		/// The DBConnection
		/// </summary>
		internal DBConnection dbConnection;

		/// <summary>
		/// Initializes a new instance of the ScheduledProjectUserCollection class. <see cref="TelleRa.DotNet.Authoring.ScheduledProjectUserCollection"/> class.
		/// </summary>
		/// <param name="ParentScheduledParent">Scheduled project the collection is owned by</param>
		/// <param name="IncludeDynamicDataEntries">Include dynamic data entries</param>
		public ScheduledProjectUserCollection(ScheduledProject ParentScheduledParent, bool IncludeDynamicDataEntries)
		{
			parent = ParentScheduledParent;
			listUserItems = new MFSortedList<string, ScheduledProjectUser>();
			dbConnection = parent.dbConnection;

			// Only load from the database if an item is actually in the system
			if (parent.ID >= 0)
			{
				// Load the entries from the database
				MFDBReader reader = null;

				try
				{
					// Get the assigned users

					string Query = "SELECT MF_SCHEDULED_PROJECT_ASSIGN.ID,ASSIGNEDUSER,NAME,MF_SCHEDULED_PROJECT_ASSIGN.DELETED_BY,DYNDATAID FROM MF_SCHEDULED_PROJECT_ASSIGN INNER JOIN MF_USER ON MF_SCHEDULED_PROJECT_ASSIGN.ASSIGNEDUSER=MF_USER.ID WHERE MF_SCHEDULED_PROJECT_ASSIGN.DELETED_BY<0 AND PROJECTID=?";

					if (!IncludeDynamicDataEntries)
					{
						// Without dynamic data entries only plain assignments, with DYNDATAID -1,
						// are loaded.
						Query+=" AND DYNDATAID=-1";
					}

					MFDBValues values = new MFDBValues();
					values.AddInt64(parent.ID, "PROJECTID");

					reader = dbConnection.ExecuteReader(Query, values);

                    // Duplicates are collected and removed only after the reader is closed, since
                    // the connection is still busy reading.
                    List<long> deleteMissing = new List<long>();

					while (reader.Read())
					{
						ScheduledProjectUser user1 = new ScheduledProjectUser(this, reader.GetInt64Value("id"),
                            reader.GetInt64Value("assigneduser"), reader.GetStringValue("name"), reader.GetInt64Value("deleted_by"),
                            reader.GetInt64Value("dyndataid"));

                        // The first row for a user and dynamic data pair wins; later rows with the
                        // same key are deleted from the database.
                        if (listUserItems.ContainsKey(user1.Key))
                        {
                            // Duplicate entry somehow in the database --- remove
                            deleteMissing.Add(reader.GetInt64Value("id"));
                            continue;
                        }

						listUserItems.Add(user1.Key, user1);
					};

					reader.Close();
					reader = null;

                    // Clean up the database
                    if (deleteMissing.Count>0)
                    {
                        foreach(long x in deleteMissing)
                        {
                            dbConnection.Delete("MF_SCHEDULED_PROJECT_ASSIGN", x);
                        }
                    }
                    
				}
				catch
				{
					// The reader is closed on failure so the connection is not left with an open
					// reader, then the error is passed on.
					if (reader != null)
					{
						reader.Close();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the number of users in the collection
		/// </summary>
		public int Count
		{
			get { return listUserItems.Count; }
		}

		/// <summary>
		/// Gets the user by index
		/// </summary>
		/// <param name="Index">Collection index</param>
		/// <returns>ScheduledProjectUser object</returns>
		public ScheduledProjectUser this[int Index]
		{
			get { return listUserItems.GetByIndex(Index); }
		}

		/// <summary>
		/// Add an existing user assignment to the collection
		/// </summary>
		/// <param name="ID">User assignment ID</param>
		/// <param name="AssignedUserID"></param>
		/// <param name="DynamicDataDefinitionID"></param>
		internal void Add(long ID, long AssignedUserID, long DynamicDataDefinitionID)
		{

			if (AssignedUserID < 0)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}

            // A failed user lookup leaves the name empty instead of stopping the add.
            string username = "";
            try
            {
                username = new ItemEntry(dbConnection, "MF_USER", AssignedUserID).Name;
            }
            catch
            {
            }

            // Any negative dynamic data ID is folded to -1 so keys like "42:-2" and "42:-1" cannot
            // both exist.
            if (DynamicDataDefinitionID < 0)
            {
                DynamicDataDefinitionID = -1;
            }

            ScheduledProjectUser user = new ScheduledProjectUser(this, ID, AssignedUserID, username, -1, DynamicDataDefinitionID);
			if (listUserItems.ContainsKey(user.Key))
			{
				// The rejected user is disposed so its cached item is released before throwing.
				user.Dispose();
				throw new MFException(MFErrors.DuplicateItem);
			}

			listUserItems.Add(user.Key, user);
		}

		/// <summary>
		/// Add a new user to the collection
		/// </summary>
		/// <param name="AssignedUserID">Assigned user (group)</param>
		/// <param name="DynamicDataDefinitionID">Dynamic data (or -1 for none)</param>
		public void Add(long AssignedUserID, long DynamicDataDefinitionID)
		{
			// ID -1 makes the assignment new, so the next save inserts it.
			Add(-1, AssignedUserID, DynamicDataDefinitionID);
		}

		/// <summary>
		/// Gets the collection's parent project
		/// </summary>
		public ScheduledProject Parent
		{
			get { return parent;  }
		}

		/// <summary>
		/// Remove a new user from the collection
		/// </summary>
		/// <param name="user">Scheduled Project User to be removed</param>
		internal void RemoveUser(ScheduledProjectUser user)
		{
			try
			{
				// Removing a key that is not present is ignored.
				listUserItems.Remove(user.Key);
			}
			catch
			{
			}
		}

        /// <summary>
        /// Gets a user by its user assignment ID
        /// </summary>
        /// <param name = "UserAssignmentID" > User assignment ID</param>
        /// <returns> ScheduledProjectUser</returns>
        public ScheduledProjectUser GetByID(long UserAssignmentID)
		{
            // This is a linear search by ID; new users all have ID -1, so the first of them is
            // returned.
            foreach (ScheduledProjectUser user in listUserItems.Values)
			{
				if (user.ID == UserAssignmentID)
				{
					return user;
				}
			}
			// An unknown ID throws rather than returning null.
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}

		/// <summary>
		/// Gets a user by assigned user and dynamic data ids
		/// </summary>
		/// <param name="AssignedUserID">Assigned user</param>
		/// <param name="DynamicDataDefinitionID">Dynamic data or -1</param>
		/// <returns>ScheduledProjectUser</returns>
		public ScheduledProjectUser GetByAssignedUserID(long AssignedUserID, long DynamicDataDefinitionID)
		{
			foreach (ScheduledProjectUser user in listUserItems.Values)
			{
				if (user.AssignedUserID == AssignedUserID && user.DynDataID == DynamicDataDefinitionID)
				{
					return user;
				}
			}
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}

		/// <summary>
		/// Tells if the collection has a record for the given assigned group and dynamic data IDs
		/// </summary>
		/// <param name="AssignedUserID">Assigned group</param>
		/// <param name="DynamicDataDefinitionID">Dynamic data ID or -1</param>
		/// <returns>True or false</returns>
		public bool HasAssignedUser(long AssignedUserID, long DynamicDataDefinitionID)
		{
			// Builds the same "user:dyndata" key as ScheduledProjectUser.Key; both formats must
			// stay in step.
			return listUserItems.ContainsKey(AssignedUserID.ToString() + ":" + DynamicDataDefinitionID.ToString());
		}

        /// <summary>
        /// Gets the number of users not marked as deleted
        /// </summary>
        public int NonDeletedCount
        {
            get
            {
                int count = 0;
                foreach (ScheduledProjectUser user in listUserItems.Values)
                {
                    if (!user.IsDeleted)
                    {
                        count += 1;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Cleans up the objects in the collection
        /// </summary>

        public void Dispose()
		{
			foreach (ScheduledProjectUser user in listUserItems.Values)
			{
				user.Dispose();
			}

			listUserItems.Dispose();
			listUserItems = null;
            dbConnection = null;
            parent = null;
		}

		/// <summary>
		/// Serialize the object
		/// </summary>
		/// <param name="Serializer">Serializer</param>
		public void Serialize(MFSerializer Serializer)
		{
            // Version 2 writes a count followed by each user; version 1 used the older array list
            // format.
            Serializer.PushInt32(2);
			Serializer.PushInt32(listUserItems.Count);
		    
			foreach(ScheduledProjectUser user in listUserItems.Values)
			{
				user.Serialize(Serializer);
			}
		}

		/// <summary>
		/// Create the object from a serializer
		/// </summary>
		/// <param name="Serializer">Serializer</param>
		public ScheduledProjectUserCollection(MFSerializer Serializer)
		{
			int version = Serializer.GetInt32();
			// The owning project must be in the context before this collection is read.
			parent = (ScheduledProject)Serializer.GetContext("PARENTPROJECT");
			dbConnection = parent.dbConnection;

			// Users read next look up this context to find their parent, so it must be added first
			// and removed after.
			Serializer.AddContext("PARENTSCHEDULEDPROJECTUSERCOLLECTION", this);

			listUserItems = new MFSortedList<string, ScheduledProjectUser>();

            if (version < 2)
            {
                List<ScheduledProjectUser> temp = Serializer.OldGetArrayListDirect<ScheduledProjectUser>();
                foreach (ScheduledProjectUser user in temp)
                {
                    // Old streams could hold duplicate keys; only the first one is kept.
                    if (!listUserItems.ContainsKey(user.Key))
                    {
                        listUserItems.Add(user.Key, user);
                    }
                }
            }
            else
            {
                int count = Serializer.GetInt32();
                for (int i = 0; i < count; i++)
                {
                    ScheduledProjectUser user = new ScheduledProjectUser(Serializer);
                    // Here a duplicate key is not filtered out, so the add will throw on a
                    // repeated pair.
                    listUserItems.Add(user.Key, user);
                }
            }

			Serializer.RemoveContext("PARENTSCHEDULEDPROJECTUSERCOLLECTION");
		}
	}
}
