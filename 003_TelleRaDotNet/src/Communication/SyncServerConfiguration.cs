/*
 * Holds four integer limits on channels and database connections, and writes them to or reads them
 * from an MFSerializer stream after a leading version byte. The serializer constructor must
 * consume exactly what the writer produced, in the same order.
 */
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class SyncServerConfiguration : MFISerialize
    {
        public int MaxChannelsGetChanges = 25;
        public int MaxChannelsReceiveResults = 25;
        public int MaxDBConnectionsGetChanges = 10;
        public int MaxDBConnectionsSendResults = 5;

        public SyncServerConfiguration()
        {
        }

        public void Serialize(MFSerializer Serializer)
        {
            // Version byte 2 tells the constructor to read four integers. A lower value selects
            // the older layout in the else branch.
            Serializer.PushByte(2);
            Serializer.PushInt32(this.MaxChannelsGetChanges);
            Serializer.PushInt32(this.MaxChannelsReceiveResults);
            Serializer.PushInt32(this.MaxDBConnectionsGetChanges);
            Serializer.PushInt32(this.MaxDBConnectionsSendResults);
        }

        public SyncServerConfiguration(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            // Versions below 2 hold a boolean and three integers. Only the first integer is kept;
            // the rest are read so the stream stays aligned for whatever follows.
            if (version >= 2)
            {
                this.MaxChannelsGetChanges = Serializer.GetInt32();
                this.MaxChannelsReceiveResults = Serializer.GetInt32();
                this.MaxDBConnectionsGetChanges = Serializer.GetInt32();
                this.MaxDBConnectionsSendResults = Serializer.GetInt32();
            }
            else
            {
                // Backward compatibility - previous serializer information
                Serializer.GetBoolean();
                this.MaxChannelsGetChanges = Serializer.GetInt32();
                // Old streams had one shared value, so it seeds both the channel limit and the
                // database connection limit for GetChanges. The two ReceiveResults/SendResults
                // limits keep their field defaults of 25 and 5.
                this.MaxDBConnectionsGetChanges = this.MaxChannelsGetChanges;
                Serializer.GetInt32();
                Serializer.GetInt32();
            }
        }
    }
}
