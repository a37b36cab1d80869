using System.Drawing;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Class to encapsulate grid selection state parameters.
    /// </summary>
    public class GridState : MFISerialize
    {
        /// <summary>
        /// The current virtual location of the grid state.
        /// </summary>
        public Point VirtualLocation;

        /// <summary>
        /// The data revision number of the grid state.
        /// </summary>
        public int DataRevision;

        /// <summary>
        /// Stores grid state data.
        /// </summary>
        /// <param name="VirtualLocation">The virtual location of the grid at the time</param>
        /// <param name="DataRevision">The data revision number of the state</param>
        public GridState(Point VirtualLocation, int DataRevision)
        {
            this.VirtualLocation = VirtualLocation;
            this.DataRevision = DataRevision;
        }

        /// <summary>
        /// Serializes the GridState in a compact format.
        /// </summary>
        /// <param name="Serializer">The serializer to receive the current state</param>
        public void Serialize(MFSerializer Serializer)
        {
            // The leading byte is written first so the reader can consume it before the integers;
            // the field order here must match the deserializing constructor exactly.
            Serializer.PushByte((byte)1);
            Serializer.PushInt32(this.VirtualLocation.X);
            Serializer.PushInt32(this.VirtualLocation.Y);
            Serializer.PushInt32(this.DataRevision);
        }

        /// <summary>
        /// Deserializes the GridState from the internal array of the serializer.
        /// This suppose that a stream of serialized data managed by a GridState is
        /// available in the MFSerializer object.
        /// </summary>
        /// <param name="Serializer">The serializer to retrieve the stream</param>
        public GridState(MFSerializer Serializer) // Desrialize constructor
        {
            // The leading byte is read and discarded, which keeps the stream position aligned for
            // the three integers that follow.
            Serializer.GetByte();
            // C# evaluates arguments left to right, so X is read before Y, matching the write
            // order; swapping them would transpose the location.
            this.VirtualLocation = new Point(Serializer.GetInt32(), Serializer.GetInt32());
            // DataRevision is read last because it was written last; adding a field means changing
            // both methods in the same order.
            this.DataRevision = Serializer.GetInt32();
        }
    }
}
