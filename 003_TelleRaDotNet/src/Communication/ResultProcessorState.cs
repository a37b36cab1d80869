/*
 * Holds a chunk size, a session limit and the list of SendFileState entries being received. It
 * writes them through MFSerializer as a version byte, the list, then the two integers.
 */
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// The purpose of this class is for serializing the current state of the ResultProcessor object.
    /// </summary>
    public class ResultProcessorState : MFISerialize
    {
        public int ChunkSize;
        public int MaxAllowedSessions;
        public List<SendFileState> ReceivingFileList = new List<SendFileState>();

        public ResultProcessorState(int ChunkSize, int MaxAllowedSessions)
        {
            this.ChunkSize = ChunkSize;
            this.MaxAllowedSessions = MaxAllowedSessions;
        }

        #region MFISerialize Members

        private ResultProcessorState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            // Unlike ResponseProcessorState, the list comes before the integers here. The reader
            // and Serialize must keep this order, or the integers would be read from list data.
            ReceivingFileList = Serializer.GetListSequentially<SendFileState>();
            ChunkSize = Serializer.GetInt32();
            MaxAllowedSessions = Serializer.GetInt32();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushListSequentially<SendFileState>(ReceivingFileList);
            Serializer.PushInt32(ChunkSize);
            Serializer.PushInt32(MaxAllowedSessions);
        }

        #endregion
    }
}
