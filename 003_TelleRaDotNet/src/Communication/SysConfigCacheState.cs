/*
 * Holds a map from a long id to a last-sync date and a separate list of long ids. They are
 * serialized as a version byte, the map's count and id-date pairs, then the list's count and ids.
 * The reader rebuilds both collections in the same order, and a repeated id in the map section
 * makes Dictionary.Add throw.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet;

namespace TelleRa.DotNet.Communication
{
    public class SysConfigCacheState : MFISerialize
    {
        public Dictionary<long, DateTime> ConfigItems = new Dictionary<long, DateTime>();
        public List<long> UsersWithRemoteAction = new List<long>();

        public SysConfigCacheState()
        {
        }

        #region MFISerialize Members

        public SysConfigCacheState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            int itemCount = Serializer.GetInt32();
            for (int i = 0; i < itemCount; i++)
            {
                long userId = Serializer.GetInt64();
                DateTime LastSync = Serializer.GetDate();
                ConfigItems.Add(userId, LastSync);
            }

            itemCount = Serializer.GetInt32();
            // The list is read back as it was written, so duplicate ids and their order are
            // preserved.
            for (int i = 0; i < itemCount; i++)
                UsersWithRemoteAction.Add( Serializer.GetInt64() );
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);  // version

            Serializer.PushInt32(ConfigItems.Count);
            foreach (long userId in ConfigItems.Keys)
            {
                Serializer.PushInt64(userId);
                Serializer.PushDate(ConfigItems[userId]);

            }

            Serializer.PushInt32(UsersWithRemoteAction.Count);
            foreach (long userId in UsersWithRemoteAction)
                Serializer.PushInt64(userId);

        }

        #endregion
    }
}
