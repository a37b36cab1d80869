using TelleRa.DotNet.BackwardCompatibility;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Request class used to get a WebAutoLoginToken from our server via the WebConnection class.
    /// </summary>
    public class WebAutoLoginTokenRequest : MFISerialize
    {
        /// <summary>
        /// The user login with which to log in.
        /// </summary>
        public string UserName;

        /// <summary>
        /// The password with which to log in.
        /// </summary>
        public string UserPassword;

        /// <summary>
        /// Constructor given a UserName and Password to log in with.
        /// </summary>
        public WebAutoLoginTokenRequest(string UserName, string UserPassword)
        {
            this.UserName = UserName;
            this.UserPassword = UserPassword;
        }

        #region Serialization
        /// <summary>
        /// IMFSerialize required, serialization method.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            // Version 2 writes both strings into a nested serializer and pushes its closed bytes
            // as one block; the deserializer reads that block back only when the version byte is
            // at least 2.
            Serializer.PushByte(2);
            MFSerializer localSerializer = new MFSerializer(true);
            localSerializer.PushString(UserName);
            localSerializer.PushString(UserPassword);
            Serializer.PushBytes(localSerializer.Close());
        }

        /// <summary>
        /// IMFSerialize required, deserialization constructor.
        /// </summary>
        public WebAutoLoginTokenRequest(MFSerializer Serializer)
        {
            // Versions below 2 store each string in the outer stream, passed through
            // OldMFEncryption.Decrypt on read.
            byte SerializerVersion = Serializer.GetByte();
            if (SerializerVersion < 2)
            {
                UserName = OldMFEncryption.Decrypt(Serializer.GetString());
                UserPassword = OldMFEncryption.Decrypt(Serializer.GetString());
            }
            else
            {
                MFSerializer localSerializer = null;
                try
                {
                    // The nested reader must pull UserName before UserPassword, the order
                    // Serialize pushed them.
                    localSerializer = new MFSerializer(Serializer.GetBytes(), true);
                    UserName = localSerializer.GetString();
                    UserPassword = localSerializer.GetString();
                }
                finally
                {
                    // If GetBytes or the nested constructor throws, localSerializer is still null
                    // when this line runs.
                    localSerializer.Close();
                }
            }
        }
        #endregion
    }

}
