/*
 * Groups instance IDs by object name and writes them in this layout: version, the object-name
 * count, and then for each name its ID count followed by a flag and value for each ID. For
 * example, {"Orders": [5, "A1"]} is written as 1, 1, "Orders", 2, false, 5, true, "A1". The
 * MFSerializer constructor rebuilds the groups through Add.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Instance IDs of changed or deleted items, grouped by object name. An instance is an Int64 or
    /// a string, as in DbMonitorRequest.
    /// </summary>
    public class ItemReferences : MFISerialize
    {
        /// <summary>
        /// Object name to the IDs added under it, in the order they were added; duplicates are
        /// kept.
        /// </summary>
        private Dictionary<string, List<object>> items = new Dictionary<string, List<object>>();

        public ItemReferences()
        {
        }

        /// <summary>
        /// An empty ItemIDs list adds no entry for ObjectName at all.
        /// </summary>
        public ItemReferences(string ObjectName, List<object> ItemIDs)
        {
            foreach (object id in ItemIDs)
            {
                Add(ObjectName, id);
            }
        }

        /// <summary>
        /// The list is created on first use of a name, so every key holds at least one ID.
        /// </summary>
        public void Add(string ObjectName, object Instance)
        {
            if (!items.ContainsKey(ObjectName))
            {
                items.Add(ObjectName, new List<object>());
            }
            items[ObjectName].Add(Instance);
        }

        #region MFISerialize Members

        public ItemReferences(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            int count = Serializer.GetInt32();
            for (int i = 0; i < count; i++)
            {
                string objectName = Serializer.GetString();
                int idCount = Serializer.GetInt32();
                for (int j = 0; j < idCount; j++)
                {
                    // This flag mirrors the one Serialize writes: a string follows when it is
                    // true, and an Int64 follows when it is false.
                    if (Serializer.GetBoolean())
                    {
                        Add(objectName, Serializer.GetString());
                    }
                    else
                    {
                        Add(objectName, Serializer.GetInt64());
                    }
                }
            }
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushInt32(items.Count);
            // Names are written in the dictionary's enumeration order; the reader does not depend
            // on that order.
            foreach (string objectName in items.Keys)
            {
                Serializer.PushString(objectName);
                Serializer.PushInt32(items[objectName].Count);
                foreach (object id in items[objectName])
                {
                    // True means the ID is a string, false an Int64.
                    Serializer.PushBoolean(id is string);
                    if (id is string)
                    {
                        Serializer.PushString((string)id);
                    }
                    else
                    {
                        // Any ID that is not a string is widened with Convert.ToInt64, so an int 7
                        // comes back as the long 7 after a round trip.
                        Serializer.PushInt64(Convert.ToInt64(id));
                    }
                }
            }
        }

        #endregion
    }
}
