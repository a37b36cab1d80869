/*
 * Carries a map from table name to a number of days to keep items, built up through the
 * constructors and Add. It is sent through MFSerializer as a version byte, a count and name-value
 * pairs. Reading refuses any stream whose version byte is below 2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class DBCleanupRequest : MFISerialize
    {
        private Dictionary<string, int> itemsToClean;

        public DBCleanupRequest(Dictionary<string, int> ItemsToClean)
        {
            // The caller's dictionary is stored by reference, so later changes to it show up here.
            itemsToClean = ItemsToClean;
        }

        public DBCleanupRequest(string TableName, int DaystoKeepItems)
        {
            itemsToClean = new Dictionary<string, int>();
            itemsToClean.Add(TableName, DaystoKeepItems);
        }

        public void Add(string TableName, int DaystoKeepItems)
        {
            if( null == itemsToClean)
                itemsToClean = new Dictionary<string,int>();

            // A table added twice keeps only the last value instead of throwing as Dictionary.Add
            // would.
            if (itemsToClean.ContainsKey(TableName))
                itemsToClean[TableName] = DaystoKeepItems;
            else
                itemsToClean.Add(TableName, DaystoKeepItems);
        }

        public Dictionary<string, int> ItemsToClean
        {
            get { return itemsToClean; }
        }

        #region MFISerialize Members

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2); // version
            
            Serializer.PushInt32(itemsToClean.Count);
            foreach (string table in itemsToClean.Keys)
            {
                Serializer.PushString(table);
                Serializer.PushInt32(itemsToClean[table]);
            }
        }

        public DBCleanupRequest(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            if (version < 2)
                throw new Exception("The cleanup information is for an old version of TelleRa.  Please unregister the server and re-register it.");
            int count = Serializer.GetInt32();
            itemsToClean = new Dictionary<string, int>();
            for (int i = 0; i < count; i++)
            {
                // The name is read before the value because C# evaluates arguments left to right,
                // matching the order Serialize pushed them. A repeated name in the stream makes
                // Dictionary.Add throw.
                itemsToClean.Add(Serializer.GetString(), Serializer.GetInt32());
            }
        }

        #endregion
    }
}
