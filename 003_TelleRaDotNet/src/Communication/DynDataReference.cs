/*
 * Pairs a project ID with a dynamic data item ID and writes them as a version byte followed by two
 * Int64 values. The MFSerializer constructor reads them back in that order.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Names the dynamic data entry of a project that a server is asked to run.
    /// </summary>
    public class DynDataReference : MFISerialize
    {
        public long ProjectID;
        public long DynamicDataItemID;

        public DynDataReference(long ProjectID, long DynamicDataItemID)
        {
            this.ProjectID = ProjectID;
            this.DynamicDataItemID = DynamicDataItemID;
        }

        #region MFISerialize Members

        public DynDataReference(MFSerializer Serializer)
        {
            // The version byte is read only to move past it; the two IDs that follow must stay in
            // the order Serialize pushes them.
            byte version = Serializer.GetByte();
            ProjectID = Serializer.GetInt64();
            DynamicDataItemID = Serializer.GetInt64();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version
            Serializer.PushInt64(ProjectID);
            Serializer.PushInt64(DynamicDataItemID);
        }

        #endregion
    }
}
