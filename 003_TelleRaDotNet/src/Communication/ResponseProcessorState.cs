/*
 * Snapshot of a response processor's settings and queues: thread count, chunk size, session limit,
 * the SendFileState entries being received, and two string lists. Serialize and the private
 * MFSerializer constructor use the same field order, integers first and lists after.
 */
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class ResponseProcessorState : MFISerialize
    {
        public int ProcessingThreadCount;
        public int ChunkSize;
        public int MaxAllowedSessions;
        public List<SendFileState> ReceivingFileList = new List<SendFileState>();
        public List<string> ReadyFileList = new List<string>();
        public List<string> CurrentlyProcessingList = new List<string>();

        /// <summary>
        /// ProcessingThreadCount is not set here and stays 0 until assigned. The three lists start
        /// empty, not null.
        /// </summary>
        public ResponseProcessorState(int ChunkSize, int MaxAllowedSessions)
        {
            this.ChunkSize = ChunkSize;
            this.MaxAllowedSessions = MaxAllowedSessions;            
        }

        #region MFISerialize Members

        private ResponseProcessorState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            ProcessingThreadCount = Serializer.GetInt32();
            ChunkSize = Serializer.GetInt32();
            MaxAllowedSessions = Serializer.GetInt32();
            // Each entry is read as a SendFileState, which consumes its own version byte and
            // fields before the next entry starts.
            ReceivingFileList = Serializer.GetListSequentially<SendFileState>();
            ReadyFileList = Serializer.GetListSequentially<string>();
            CurrentlyProcessingList = Serializer.GetListSequentially<string>();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushInt32(ProcessingThreadCount);
            Serializer.PushInt32(ChunkSize);
            Serializer.PushInt32(MaxAllowedSessions);
            Serializer.PushListSequentially<SendFileState>(ReceivingFileList);
            Serializer.PushListSequentially<string>(ReadyFileList);
            Serializer.PushListSequentially<string>(CurrentlyProcessingList);
        }

        #endregion
    }
}
