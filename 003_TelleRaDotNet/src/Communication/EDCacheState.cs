/*
 * Holds two parallel lists: table names, and one item count per name at the same index. Serialize
 * refuses to write when the lengths differ. It then writes the name list followed by bare Int32
 * counts with no count prefix, so the reader relies on the name list's length to know how many
 * counts to read.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class EDCacheState : MFISerialize
    {
        public List<string> TableList = new List<string>();
        public List<int> TebleItemCount = new List<int>();

        public EDCacheState()
        {
        }

        #region MFISerialize Members

        public EDCacheState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            TableList = Serializer.GetListSequentially<string>();

            TebleItemCount = new List<int>(TableList.Count);
            for (int i = 0; i < TableList.Count; i++)
            {
                TebleItemCount.Add(Serializer.GetInt32());
            }
        }

        public void Serialize(MFSerializer Serializer)
        {
            if (TableList.Count != TebleItemCount.Count)
                throw new Exception("EDCacheState object is bad - mismatch between the table and item count lists.");

            Serializer.PushByte(1); // version

            Serializer.PushListSequentially<string>(TableList);

            foreach (int currIDcount in TebleItemCount)
            {
                Serializer.PushInt32(currIDcount);
            }
        }

        #endregion
    }
}
