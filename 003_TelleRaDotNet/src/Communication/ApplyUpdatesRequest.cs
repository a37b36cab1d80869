/*
 * Carries an account name, password and domain as a versioned message. The MFSerializer
 * constructor reads a version byte and then the three strings in the same order that Serialize
 * writes them.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// The machine account under which a server applies its downloaded system updates.
    /// </summary>
    public class ApplyUpdatesRequest : MFISerialize
    {
        public string User;
        public string Password;
        public string Domain;

        public ApplyUpdatesRequest(string User, string Password, string Domain)
        {
            this.User = User;
            this.Password = Password;
            this.Domain = Domain;
        }

        #region MFISerialize Members

        public ApplyUpdatesRequest(MFSerializer Serializer)
        {
            // The version byte has to be consumed first so the three strings that follow line up;
            // nothing here branches on its value.
            byte version = Serializer.GetByte();
            User = Serializer.GetString();
            Password = Serializer.GetString();
            Domain = Serializer.GetString();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version
            // A null field goes out as an empty string, so after a round trip null comes back as
            // "".
            Serializer.PushString(User == null ? "" : User);
            Serializer.PushString(Password == null ? "" : Password);
            Serializer.PushString(Domain == null ? "" : Domain);
        }

        #endregion
    }
}
