using System.Text;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Reply class that is used to download the software update requested by a given SoftwareUpdateRequest object.
    /// </summary>
    public class SoftwareUpdateReply : MFISerialize
    {
        private bool updatesAvailable;
        private byte[] nextChunk;
        private string downloadFileName = "";
        private int reportedCurrentLength = -1;
        private int fileSize;
        private string errorMessage;

        /// <summary>
        /// Constructor for non chunked messages (an error happened).
        /// </summary>
        public SoftwareUpdateReply(bool UpdatesAvailable)
        {
            updatesAvailable = UpdatesAvailable;
            nextChunk = null;
            downloadFileName = "";
            reportedCurrentLength = -1;
            // Replies made without a chunk carry no file name, an offset of -1 and a size of 0.
            fileSize = 0;
        }

        /// <summary>
        /// Copy constructor with an updated update.
        /// </summary>
        public SoftwareUpdateReply(string FileName, SoftwareUpdateRequest OriginalRequest, byte[] NextChunk, int TotalFileSize)
        {
            updatesAvailable = true;
            nextChunk = NextChunk;
            downloadFileName = FileName;
            // The reply repeats the offset the request asked for, so the client can match this
            // chunk to its position in the file.
            reportedCurrentLength = OriginalRequest.DownloadFileCurrentLength;
            fileSize = TotalFileSize;
        }

        /// <summary>
        /// Constructor that takes an error message.
        /// </summary>
        public SoftwareUpdateReply(string ErrorMessage)
        {
            updatesAvailable = false;
            nextChunk = null;
            downloadFileName = "";
            reportedCurrentLength = -1;
            fileSize = 0;
            errorMessage = ErrorMessage;
        }

        /// <summary>
        /// True if an update is available.
        /// </summary>
        public bool UpdatesAvailable { get { return updatesAvailable; } }
        /// <summary>
        /// Contains the next chunk of the file that is requested to be downloaded.  If null then no chunk is downloading.
        /// </summary>
        public byte[] NextChunk { get { return nextChunk; } }
        /// <summary>
        /// File with the chunk.
        /// </summary>
        public string FileName { get { return downloadFileName; } }
        /// <summary>
        /// Current length of the file being downloaded.
        /// </summary>
        public int ReportedCurrentLength { get { return reportedCurrentLength; } }
        /// <summary>
        /// Total length of the file being downloaded (Note: This may change from chunk to chunk since new software may be released).
        /// </summary>
        public int TotalFileSize { get { return fileSize; } }
        /// <summary>
        /// Will contain an error message if something went wrong while doing the update.
        /// </summary>
        public string ErrorMessage { get { return errorMessage; } }


        #region serialization
        /// <summary>
        /// IMFSerialize required, serialization method.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2);
            Serializer.PushBoolean(updatesAvailable);
            Serializer.PushInt32(reportedCurrentLength);
            Serializer.PushString(downloadFileName);
            Serializer.PushInt32(fileSize);
            // A flag byte tells the reader whether a chunk follows; 0 means NextChunk stays null.
            if (nextChunk == null)
                Serializer.PushByte(0);
            else
            {
                Serializer.PushByte(1);
                Serializer.PushBytes(nextChunk);
            }
            // Same flag scheme for the error message, so a null message is kept as null rather
            // than some other value.
            if (errorMessage == null)
                Serializer.PushByte((byte)0);
            else
            {
                Serializer.PushByte((byte)1);
                Serializer.PushString(errorMessage);
            }
        }

        /// <summary>
        /// IMFSerialize required, deserialization constructor.
        /// </summary>
        public SoftwareUpdateReply(MFSerializer Serializer)
        {
            byte serializerVersion = Serializer.GetByte();
            updatesAvailable = Serializer.GetBoolean();
            reportedCurrentLength = Serializer.GetInt32();
            downloadFileName = Serializer.GetString();
            fileSize = Serializer.GetInt32();
            // Only the value 1 reads a chunk; any other flag value leaves NextChunk null.
            int isChunked = Serializer.GetByte();
            if (isChunked == 1)
                nextChunk = Serializer.GetBytes();
            // Version 1 replies end after the chunk with no error field, so ErrorMessage is always
            // null for them.
            if (serializerVersion < 2)
                errorMessage = null;
            else
            {
                if (Serializer.GetByte() == 1)
                    errorMessage = Serializer.GetString();
                else
                    errorMessage = null;
            }
        }
        #endregion

    }

}
