using System;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// A client configuration given to the users whose column compares true against the match
    /// value, matched like UserCriteriaDistributionEntry. The match value is kept as text and
    /// compared as the column's data type.
    /// </summary>
    public class ClientConfigPreference : MFISerialize
    {
        string columnName;
        string matchSymbol;
        string matchValue;
        ClientConfig clientConfig;

        /// <summary>
        /// Copies the match and the client settings, so the copy can be edited on its own.
        /// </summary>
        public ClientConfigPreference(ClientConfigPreference Preference)
        {
            this.columnName = Preference.columnName;
            this.matchSymbol = Preference.matchSymbol;
            this.matchValue = Preference.matchValue;
            ClientConfig config = Preference.clientConfig;
            this.clientConfig = new ClientConfig(null, Utility.GetVersionAsDouble("6.0.0.0"), config.ClientMonitoringInterval, config.AutoLogoffInterval, config.IncludeGPS, config.DisabledCommands);
        }

        public ClientConfig ClientConfig
        {
            get
            {
                return clientConfig;
            }
        }

        public bool IsMatched(ItemEntry User)
        {
            try
            {
                if (User.ObjectInfo.HasColumn(this.columnName) == true)
                {
                    return MFOperandCompare.Compare(User[this.columnName].Value, this.matchValue, this.matchSymbol, User.ObjectInfo[this.columnName].DataType);
                }
                else
                {
                    return false;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);
            Serializer.PushString(columnName);
            Serializer.PushString(matchSymbol);
            Serializer.PushString(matchValue);
            clientConfig.Serialize(Serializer);
        }

        public ClientConfigPreference(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            this.columnName = Serializer.GetString();
            this.matchSymbol = Serializer.GetString();
            this.matchValue = Serializer.GetString();
            this.clientConfig = new ClientConfig(Serializer);
        }
    }
}
