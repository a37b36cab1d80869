/*
 * Holds the settings for the Check For Database Changes workflow function: an optional list of
 * table or object names, whether to wait for the check to finish, and how many minutes to wait.
 * GetConfig turns stored parameter bytes into an instance, and SaveToBytes writes one back.
 * Serialize and the constructor taking an MFSerializer define the byte layout. That layout starts
 * with a version byte, so data written before the wait settings existed still loads.
 */
using System;
using System.Data;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Data;
using TelleRa.DotNet.Serialization;
using System.Windows.Forms;

namespace TelleRa.DotNet.Workflow
{
    public class CheckForChangesConfig : MFISerialize
    {
        /// <summary>
        /// Null and empty both mean no names were given; Serialize writes both as a 0 flag, so an
        /// empty string reads back as null.
        /// </summary>
        public string TableNames;
        private bool waitUntilFinished;
        /// <summary>
        /// The initial 15 applies to configs built from empty parameters, and the version 1 branch
        /// of the reading constructor sets the same value.
        /// </summary>
        private int waitTimeoutMinutes = 15;

        private CheckForChangesConfig()
        {
        }

        public bool WaitUntilFinished
        {
            get
            {
                return waitUntilFinished;
            }
            set
            {
                waitUntilFinished = value;
            }
        }

        public int WaitTimeoutMinutes
        {
            get
            {
                return waitTimeoutMinutes;
            }
            // Out-of-range values are clamped rather than rejected: setting 0 stores 1, setting
            // 1000 stores 480, and setting 30 stores 30.
            set
            {
                waitTimeoutMinutes = value;
                if (waitTimeoutMinutes < 1)
                {
                    waitTimeoutMinutes = 1;
                }
                if (waitTimeoutMinutes > 480)
                {
                    waitTimeoutMinutes = 480;
                }
            }
        }

        /// <summary>
        /// Null or zero-length parameters give a fresh default instance with no names, no waiting
        /// and 15 minutes.
        /// </summary>
        public static CheckForChangesConfig GetConfig(byte[] Parameters)
        {
            CheckForChangesConfig config;
            if (Parameters == null || Parameters.Length == 0)
            {
                config = new CheckForChangesConfig();
            }
            else
            {
                config = MFSerializer.Deserialize<CheckForChangesConfig>(Parameters);
            }

            return config;
        }

        public byte[] SaveToBytes()
        {
            return MFSerializer.Serialize(this);
        }

        /// <summary>
        /// Layout is version byte 2, then a presence byte (0 none, 1 names follow), then the names
        /// string only when present, then the wait flag and the timeout as Int32; the reading
        /// constructor must consume them in exactly this order.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(Convert.ToByte(2));       // Version
            if (TableNames == null || TableNames.Length == 0)
            {
                Serializer.PushByte(Convert.ToByte(0));
            }
            else
            {
                Serializer.PushByte(Convert.ToByte(1));
                Serializer.PushString(TableNames);
            }

            Serializer.PushBoolean(waitUntilFinished);
            Serializer.PushInt32(waitTimeoutMinutes);
        }

        /// <summary>
        /// Version 1 data ends after the names, so the wait fields fall back to false and 15, while
        /// version 2 and later read them. The timeout goes straight into the field, so the setter's
        /// 1 to 480 clamp is not applied to stored values.
        /// </summary>
        public CheckForChangesConfig(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            // Any presence byte other than 1 leaves the names null and reads no string.
            if (Serializer.GetByte() == 1)
            {
                TableNames = Serializer.GetString();
            }
            else
            {
                TableNames = null;
            }

            if (version >= 2)
            {
                waitUntilFinished = Serializer.GetBoolean();
                waitTimeoutMinutes = Serializer.GetInt32();
            }
            else
            {
                waitUntilFinished = false;
                waitTimeoutMinutes = 15;
            }
        }
    }
}
