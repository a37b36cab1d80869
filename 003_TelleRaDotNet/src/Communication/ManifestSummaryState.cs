/*
 * Counts of synced, pending and pending-delete entries plus related totals for one login,
 * serialized as a version byte and fixed fields. The writer emits version 2, which appends
 * LastSync, and the reader also accepts version 1 streams.
 */
using System;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class ManifestSummaryState : MFISerialize
    {
        public string UserLogin;

        public int SyncedAlreadyCount;
        public int PendingSyncCount;
        public int PendingDeleteCount;

        public int SyncedprojectCount = 0;
        public int SyncedTableCount = 0;
        public int SyncedSysUpdateCount = 0;

        public DateTime LastSync;

        public ManifestSummaryState()
        {
        }

        #region MFISerialize Members

        public ManifestSummaryState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            UserLogin = Serializer.GetString();
            SyncedAlreadyCount = Serializer.GetInt32();
            PendingSyncCount = Serializer.GetInt32();
            PendingDeleteCount = Serializer.GetInt32();

            SyncedprojectCount = Serializer.GetInt32();
            SyncedTableCount = Serializer.GetInt32();
            SyncedSysUpdateCount = Serializer.GetInt32();

            // Version 1 streams end before LastSync, so it keeps default(DateTime), which is
            // DateTime.MinValue.
            if (version > 1)
                LastSync = Serializer.GetDate();
        }

        public void Serialize(MFSerializer Serializer)
        {
            // Raising this version needs a matching branch in the constructor above, which uses
            // the version to decide whether LastSync is present.
            Serializer.PushByte(2); // version

            Serializer.PushString(UserLogin);
            Serializer.PushInt32(SyncedAlreadyCount);
            Serializer.PushInt32(PendingSyncCount);
            Serializer.PushInt32(PendingDeleteCount);

            Serializer.PushInt32(SyncedprojectCount);
            Serializer.PushInt32(SyncedTableCount);
            Serializer.PushInt32(SyncedSysUpdateCount);

            Serializer.PushDate(LastSync);
        }

        #endregion
    }
}
