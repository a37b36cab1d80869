/*
 * Holds a last-used date and a map from long ids to Int32 values, serialized as a version byte,
 * the date, a count and id-value pairs.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class SysUpdateCacheState : MFISerialize
    {
        public DateTime LastUsed;
        public Dictionary<long, int> Updates = new Dictionary<long, int>();
        
        public SysUpdateCacheState()
        {
        }

        #region MFISerialize Members

        public SysUpdateCacheState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            LastUsed = Serializer.GetDate();            

            int itemCount = Serializer.GetInt32();
            for (int i = 0; i < itemCount; i++)
                Updates.Add(Serializer.GetInt64(), Serializer.GetInt32());
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushDate(LastUsed);

            Serializer.PushInt32(Updates.Count);
            foreach(long itemId in Updates.Keys)
            {
                Serializer.PushInt64(itemId);
                Serializer.PushInt32(Updates[itemId]);
            }
        }

        #endregion

    }
}
