/*
 * Flags and sync details for a single item, written through MFSerializer as a version byte
 * followed by the fields in a fixed order. The reader pulls them back in exactly that order, so
 * any added field must go at the same position in both methods.
 */
using System;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet;

namespace TelleRa.DotNet.Communication
{
    public class EDItemState : MFISerialize
    {
        public bool Cached;
        public bool FromDED;
        public DateTime SyncDate = Utility.NullDate;
        public bool SyncPending;
        public long ProjectId = -1;
        public bool UserSessionActive;

        public EDItemState()
        {
        }

        #region MFISerialize Members

        public EDItemState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            Cached = Serializer.GetBoolean();
            FromDED = Serializer.GetBoolean();
            SyncDate = Serializer.GetDate();
            SyncPending = Serializer.GetBoolean();
            // In the stream, UserSessionActive comes before ProjectId, which differs from their
            // declaration order.
            UserSessionActive = Serializer.GetBoolean();
            ProjectId = Serializer.GetInt64();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushBoolean(Cached);
            Serializer.PushBoolean(FromDED);
            Serializer.PushDate(SyncDate);
            Serializer.PushBoolean(SyncPending);
            Serializer.PushBoolean(UserSessionActive);
            Serializer.PushInt64(ProjectId);

        }

        #endregion
    }
}
