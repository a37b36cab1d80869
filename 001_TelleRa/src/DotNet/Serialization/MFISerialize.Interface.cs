namespace TelleRa.DotNet.Serialization
{
    /// <summary>
    /// Interface for objects that can serialize themselves
    /// </summary>
    public interface MFISerialize
    {
        /// <summary>
        /// Serialize or deserialize this object with the given serializer
        /// </summary>
        /// <param name="Serializer">serializer to use</param>
        void Serialize(MFSerializer Serializer);
    }
}
