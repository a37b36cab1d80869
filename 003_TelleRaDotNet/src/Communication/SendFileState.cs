using System;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// The purpose of this class is to keep track of the state of a send file request.
    /// </summary>
    public class SendFileState : MFISerialize
    {
        /// <summary>
        /// NumberOfBytes is an Int32, so a single transfer state can record at most about 2 GB.
        /// </summary>
        public string Identifier;
        public int NumberOfBytes;
        public DateTime LastUpdate;

        public SendFileState()
        {
        }

        #region MFISerialize Members

        /// <summary>
        /// Version 1 only. The version byte is read but not otherwise checked.
        /// </summary>
        public SendFileState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            Identifier = Serializer.GetString();
            NumberOfBytes = Serializer.GetInt32();
            LastUpdate = Serializer.GetDate();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushString(Identifier);
            Serializer.PushInt32(NumberOfBytes);
            Serializer.PushDate(LastUpdate);
        }

        #endregion
    }
}
