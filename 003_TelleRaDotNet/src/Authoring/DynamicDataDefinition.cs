/*
 * Holds the settings of a dynamic data definition: an MFCriteria that selects records, a refresh
 * Schedule, an include depth, how users are assigned and some flags. It stores and restores them
 * through MFSerializer as a version-tagged byte stream. Serialize always writes the version 5
 * layout. The MFSerializer constructor reads that layout and older ones by checking the leading
 * version byte, so both must keep the same field order. Clone and LoadFromBytes round-trip through
 * the serializer and pass a DBConnection as "DBCONNECTION" context, which the reading constructor
 * uses only when it rebuilds legacy custom-SQL criteria.
 */
using System;

using System.Collections.Generic;

using TelleRa.Database;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Authoring
{
    public class DynamicDataDefinition : MFISerialize
    {
        MFCriteria objectCriteria;

        int includeLevels;
        UserAssignmentType userAssignment;
        /// <summary>
        /// Field initializers also run before the deserializing constructor, so a definition read
        /// without user fields keeps "==" here. Only pre-version-4 data can set it to null, and
        /// Serialize writes null back as "==".
        /// </summary>
        string userOperator = "==";
        List<long> userList;
        string userColumn;
        string userValue;
        bool automaticAddUsers = true;
        Schedule refreshSchedule = new Schedule(1440);
        bool reverseMatch;
        string description;
        bool processIncrementalChanges;

        public DynamicDataDefinition(MFCriteria Criteria)
        {
            objectCriteria = Criteria;
        }

        /// <summary>
        /// With DynamicUserAssignment set, builds criteria on MF_USER where MFROLE equals the
        /// numeric value of UserRoleType.MobileWorker, and user criteria id == {S:ID}. That is
        /// exactly the pattern IsDynamicUserAssignment checks for. Otherwise it targets the object
        /// returned by GetObjectByIndex(0, false).
        /// </summary>
        public DynamicDataDefinition(DBConnection DBConnection, bool DynamicUserAssignment)
        {
            if (DynamicUserAssignment)
            {
                this.objectCriteria = new MFCriteria(DBConnection, "MF_USER", "MFROLE", "==", Convert.ToInt32(UserRoleType.MobileWorker).ToString());
                this.refreshSchedule = new Schedule(60);

                userAssignment = UserAssignmentType.DynamicUserAssignment;
                SetDynamicUserCriteria("id", "==", "{S:ID}", false);

                description = "All Current Mobile Workers";

            }
            else
            {
                this.objectCriteria = new MFCriteria(DBConnection, DBConnection.GetObjectByIndex(0, false).ObjectName, false);
                this.refreshSchedule = new Schedule(1440);

                description = "New Dynamic Data Definition";
            }
        }
        
        /// <summary>
        /// True only when all five parts match the pattern set by the dynamic-user constructor.
        /// Column and value are compared after ToUpper, so "Id" and "{s:id}" also match, but the
        /// operator must be exactly "==".
        /// </summary>
        public bool IsDynamicUserAssignment
        {
            get
            {
                return objectCriteria.ObjectName == "MF_USER" && userAssignment == UserAssignmentType.DynamicUserAssignment && userColumn.ToUpper() == "ID" && userOperator=="==" && userValue.ToUpper() == "{S:ID}";
            }
        }

        public string ObjectName
        {
            get
            {
                return objectCriteria.ObjectName;
            }
        }

        public MFCriteria ObjectCriteria
        {
            get
            {
                return objectCriteria;
            }
            set
            {
                objectCriteria = value;
            }
        }

        public Schedule RefreshSchedule
        {
            get
            {
                return refreshSchedule;
            }
            set
            {
                if (value == null)
                    throw new MFException(MFErrors.InvalidValue, "The schedule cannot be null.");

                refreshSchedule = value;
            }
        }

        /// <summary>
        /// Clamps to the range 0 to 10 instead of rejecting input: setting -3 stores 0 and setting
        /// 12 stores 10.
        /// </summary>
        public int IncludeLevels
        {
            set
            {
                if (value < 0)
                    value = 0;

                if (value > 10)
                    value = 10;

                includeLevels = value;
            }
            get
            {
                return includeLevels;
            }
        }

        public UserAssignmentType UserAssignment
        {
            set
            {
                userAssignment = value;
            }
            get
            {
                return userAssignment;
            }
        }

        public List<long> UserList
        {
            get
            {
                return userList;
            }
            set
            {
                userList = value;
            }
        }

        /// <summary>
        /// UserColumn, UserOperator, UserValue and ReverseMatch are read-only and change together
        /// through SetDynamicUserCriteria.
        /// </summary>
        public string UserColumn
        {
            get
            {
                return userColumn;
            }
        }


        public string UserOperator
        {
            get
            {
                return userOperator;
            }
        }

        public string UserValue
        {
            get
            {
                return userValue;
            }
        }

        public bool ReverseMatch
        {
            get
            {
                return reverseMatch;
            }
        }

        /// <summary>
        /// Assigns all four values as given, with no checks.
        /// </summary>
        public void SetDynamicUserCriteria(string UserColumn, string UserOperator, string UserValue, bool ReverseMatch)
        {
            userColumn = UserColumn;
            userOperator = UserOperator;
            userValue = UserValue;
            reverseMatch = ReverseMatch;
        }

        /// <summary>
        /// Returns the criteria's CustomSQL, which the legacy reading path fills when old data
        /// carried a non-empty SQL string.
        /// </summary>
        public string SQL
        {
            get
            {
                return objectCriteria.CustomSQL;
            }
        }


        public string Description
        {
            set
            {
                description = value;
            }
            get
            {
                return description;
            }
        }

        public bool AutomaticallyAddUsers
        {
            set
            {
                automaticAddUsers = value;
            }
            get
            {
                return automaticAddUsers;
            }
        }

        public bool ProcessIncrementalChanges
        {
            get
            {
                return processIncrementalChanges;
            }
            set
            {
                processIncrementalChanges = value;
            }
        }

        /// <summary>
        /// Builds a per-entry setting key, e.g. an id of 42 gives "DynData42LastRun".
        /// </summary>
        public static string CreateLastRunSettingName(long DEDEntryId)
        {
            return "DynData" + DEDEntryId.ToString() + "LastRun";
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so this goes back that many days from today's local
        /// midnight. A Wednesday (3) gives the Sunday three days earlier, and a Sunday gives today.
        /// </summary>
        public static DateTime StartOfWeek()
        {
            DateTime thisWeek = DateTime.Today;

            return thisWeek.Subtract(new TimeSpan((int)thisWeek.DayOfWeek, 0, 0, 0));
        }

        /// <summary>
        /// Makes a deep copy by writing this object to bytes and reading it back. The given
        /// connection is placed in context so a legacy custom-SQL criteria can be rebuilt.
        /// </summary>
        public DynamicDataDefinition Clone(DBConnection DatabaseConnection)
        {
            var serializer1 = new MFSerializer(false);

            serializer1.PushObject<DynamicDataDefinition>(this);

            // Close yields the written bytes, so it must come after PushObject and before the
            // second serializer is built.
            byte[] bytes = serializer1.Close();

            var serializer2 = new MFSerializer(bytes, false);

            serializer2.AddContext("DBCONNECTION", DatabaseConnection);

            DynamicDataDefinition DED = serializer2.GetObject<DynamicDataDefinition>();

            serializer2.Close();

            return DED;
        }

        /// <summary>
        /// The connection is added to the context only when it is non-null. The finally block
        /// closes the serializer even if reading throws.
        /// </summary>
        public static DynamicDataDefinition LoadFromBytes(DBConnection DBConnection, byte[] DynamicDataDefinitionBytes)
        {
            var serializer = new MFSerializer(DynamicDataDefinitionBytes, false);

            try
            {
                if (DBConnection != null)
                    serializer.AddContext("DBCONNECTION", DBConnection);
                
                return serializer.GetObject<DynamicDataDefinition>();
            }
            finally
            {
                serializer.Close();
            }
        }

        /// <summary>
        /// Pushes fields in the exact order the MFSerializer constructor reads them for version 5.
        /// Any change here needs a new version number and a matching branch there.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(5);

            objectCriteria.Serialize(Serializer);

            refreshSchedule.Serialize(Serializer);

            Serializer.PushInt32(includeLevels);

            Serializer.PushInt32((int)userAssignment); // users

            // A 0/1 byte tells the reader whether a list follows, so a null list is read back as
            // null rather than as an empty list.
            if (userList == null)
            {
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                Serializer.PushListSequentially<long>(userList);
            }

            // The three user-criteria strings are written only for DynamicUserAssignment. For
            // other types, userColumn and userValue come back null after a round trip.
            if (userAssignment == UserAssignmentType.DynamicUserAssignment)
            {
                Serializer.PushString(userColumn);
                Serializer.PushString(userOperator == null ? "==" : userOperator);
                Serializer.PushString(userValue);
            }

            Serializer.PushString(description);

            Serializer.PushBoolean(automaticAddUsers);

            Serializer.PushBoolean(reverseMatch);

            Serializer.PushBoolean(processIncrementalChanges);
        }

        /// <summary>
        /// Reads the version byte first; every later branch depends on it.
        /// </summary>
        public DynamicDataDefinition(MFSerializer Serializer)
        {
            byte messageVersion = Serializer.GetByte();

            DBConnection connection = null;

            // The connection stays null unless a caller put it in the context.
            if (Serializer.HasContext("DBCONNECTION"))
                connection = (DBConnection)Serializer.GetContext("DBCONNECTION");

            if (messageVersion >= 4)
            {
                // From version 4 on, the criteria is stored as a whole.
                this.objectCriteria = new MFCriteria(Serializer);
            }
            else
            {
                //obsolete criteria
                string objectName = Serializer.GetString();

                MFCriteria criteria = null;

                if (Serializer.GetByte() == 1) //criteria
                {

                    Serializer.GetInt32(); //criteria type
                    criteria = new MFCriteria(Serializer);

                }

                string sql = Serializer.GetString();

                // A SQL string that is non-empty after trimming wins: a new custom-SQL criteria is
                // built and any criteria just read is dropped. Whitespace-only SQL counts as
                // empty.
                if (sql != null && sql.Trim().Length > 0)
                {
                    objectCriteria = new MFCriteria(connection, objectName, true);
                    objectCriteria.CustomSQL = sql;
                }
                else
                {
                    objectCriteria = criteria;
                }

            }

            // Before version 3 the schedule was a single Int32. The old schedule list read further
            // down may still replace it.
            if (messageVersion >= 3)
            {
                refreshSchedule = new Schedule(Serializer);
            }
            else
            {
                refreshSchedule = new Schedule(Serializer.GetInt32());
            }

            includeLevels = Serializer.GetInt32();

            userAssignment = (UserAssignmentType)Serializer.GetInt32();

            if (Serializer.GetByte() == 1)
            {
                userList = Serializer.GetListSequentially<long>();
            }

            // From version 4 on, the user strings exist only for dynamic assignment. Older data
            // always holds a column, an optional operator behind a flag byte, and a value.
            if (messageVersion >= 4)
            {
                if (userAssignment == UserAssignmentType.DynamicUserAssignment)
                {
                    userColumn = Serializer.GetString();
                    userOperator = Serializer.GetString();
                    userValue = Serializer.GetString();
                }

            }
            else
            {
                userColumn = Serializer.GetString();

                if (Serializer.GetByte() == 1)
                {
                    userOperator = Serializer.GetString();
                }
                else
                {
                    userOperator = null; // set to null to avoid repeated default value == being pushed back to client
                }
                userValue = Serializer.GetString();
            }

            description = Serializer.GetString();

            automaticAddUsers = Serializer.GetBoolean();

            // Versions below 3 carry a ScheduleEntry list after automaticAddUsers. An empty list
            // keeps the Int32-based schedule built earlier.
            if (messageVersion < 3)
            {
                List<ScheduleEntry> oldSchedules = Serializer.OldGetArrayListDirect<ScheduleEntry>();

                if (oldSchedules.Count > 0)
                {
                    refreshSchedule = new Schedule(oldSchedules);
                }
            }

            // reverseMatch was added in version 2, and older data defaults to false.
            if (messageVersion >= 2)
            {
                reverseMatch = Serializer.GetBoolean();
            }
            else
            {
                reverseMatch = false;
            }

            // processIncrementalChanges exists only from version 5, which is the version Serialize
            // writes.
            if (messageVersion >= 5)
            {
                this.processIncrementalChanges = Serializer.GetBoolean();
            }
            else
            {
                this.processIncrementalChanges = false;
            }
        }
    }
}
